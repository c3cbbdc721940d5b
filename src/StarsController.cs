/*
 * Animates the earned result stars and labels their score popups. Start hides the three stars.
 * PlayStars reads the three star thresholds, finds the sibling bubbles, labels the popups and
 * schedules PlayStar for each earned star. Each star's landing triggers CreateEffect, which adds a
 * burst, a bounce and a sound.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class StarsController : MonoBehaviour {
    /// <summary>
    /// Each star flies in over 0.35 s, and the next one starts 0.3 s after that.
    /// </summary>
    private const float STAR_ANIM_ALL_TIME = 0.35f;
    private const float STAR_ANIM_EXTRA_DELAY = 0.3f;
    private const float STAR_ANIM_SCALE_PART = 1f;
    private const float STAR_ANIM_OPACITY_PART = 0.3f;

    public List<GameObject> Stars;
    public List<GameObject> StarsPopups;

    private List<int> _pointsForStars;
    private List<GameObject> _targetScorePopups;

    public GameObject EffectPrefab;

    private void Start() {
        for(int i = 0; i < 3; i++) {
            Stars[i].SetActive(false);
        }
    }

    public void PlayStars(int starsCount) {
        _pointsForStars = new List<int>();
        for (int i = 0; i < 3; i++)
        {
            // Points needed for each of the three stars, read in order.
            _pointsForStars.Add(Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPointsNeeded[i]);
        }

        _targetScorePopups = new List<GameObject>();
        for (int i = 1; i < 4; i++)
        {
            var target = transform.parent.Find("PlayWindowBubble_" + i).gameObject;
            _targetScorePopups.Add(target);
        }

        UpdateStarsPopups(starsCount);

        float delay = 0.5f;

        for (int i = 0; i < starsCount; i++) {
            int ii = i;
            // Copying i into ii gives each callback its own index. The stars start at 0.5 s, 1.15
            // s and 1.8 s.
            LeanTween.delayedCall(delay, () => { PlayStar(ii); });
            delay += STAR_ANIM_ALL_TIME + STAR_ANIM_EXTRA_DELAY;
        }
    }

    private void PlayStar(int starNumber) {
        GameObject starObj = Stars[starNumber];
        if(starObj == null) {
            return;
        }
        starObj.SetActive(true);

        CanvasGroup canvasGroup = starObj.GetComponent<CanvasGroup>();
        canvasGroup.alpha = 0;
        // The fade takes 0.35 * 0.3 = 0.105 s, so the star is opaque long before it lands.
        float opacityTime = STAR_ANIM_ALL_TIME * STAR_ANIM_OPACITY_PART;
        Helpers.FadeInCanvasGroup(starObj, canvasGroup, opacityTime, ignoreTimeScale: true);

        Vector3 finalScale = starObj.transform.localScale;
        // The star starts ten times larger and 1200 units above its resting place. Star 0 also
        // comes from 800 to the left, star 2 from 800 to the right, and star 1 drops straight
        // down; scale and move both take 0.35 s.
        starObj.transform.localScale = new Vector3(finalScale.x * 10, finalScale.y * 10, 1);
        float scaleTime = STAR_ANIM_ALL_TIME;
        LeanTween.scale(starObj, finalScale, scaleTime).setOnComplete(() => { CreateEffect(starNumber); });

        Vector3 finalPos = starObj.transform.localPosition;
        Vector3 startPos = finalPos;
        startPos.y += 1200;
        if (starNumber == 0) {
            startPos.x -= 800;
        }
        else if (starNumber == 2) {
            startPos.x += 800;
        }
        starObj.transform.localPosition = startPos;
        LeanTween.moveLocal(starObj, finalPos, scaleTime);
    }

    private void UpdateStarsPopups(int starsCount) {
        int i = 0;

        for(i = 0; i < starsCount; i++) {
            // The two loops together label all three popups with the points each star needs, e.g.
            // "1500 pts", whatever starsCount is.
            StarsPopups[i].GetComponent<PopupTrigger>().SetText(_pointsForStars[i] + " " + Localer.GetText("pts"));
        }
        for (int j = i; j < 3; j++) {
            StarsPopups[j].GetComponent<PopupTrigger>().SetText(_pointsForStars[j] + " " + Localer.GetText("pts"));
        }

        // All three bubbles are hidden either way; only with three stars are the popup triggers
        // enabled.
        if (starsCount >= 3)
        {
            for (int i3 = 0; i3 < _targetScorePopups.Count; i3++)
            {
                _targetScorePopups[i3].SetActive(false);
                StarsPopups[i3].GetComponent<PopupTrigger>().enabled = true;
            }
        }
        else
        {
            for (int i2 = 0; i2 < _targetScorePopups.Count; i2++)
            {
                _targetScorePopups[i2].SetActive(false);
            }
        }
    }

    /// <summary>
    /// The effect is parented to the star at 3x scale and destroyed after 4 s. The star pulses to
    /// 1.2 and back twice, then plays "star1" to "star3".
    /// </summary>
    private void CreateEffect(int starNumber) {
        GameObject effect = GameObject.Instantiate(EffectPrefab, new Vector3(0, 0, 0), Quaternion.identity);
        effect.transform.SetParent(Stars[starNumber].transform);
        effect.transform.localScale = new Vector3(3, 3, 1);
        effect.transform.localPosition = new Vector3(0, 0, 0);

        Destroy(effect, 4f);

        LeanTween.scale(Stars[starNumber], new Vector3(1.2f, 1.2f, 1), 0.1f).setLoopPingPong().setLoopCount(2).setEase(LeanTweenType.easeInOutSine);

        MusicManager.playSound("star" + (starNumber + 1));
    }
}
