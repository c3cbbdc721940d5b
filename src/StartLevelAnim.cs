/*
 * Shows the level intro banner. The level title and, from level four on, the bonus goal slide in
 * from the right, stay about three seconds or until a tap, then slide out to the left. Start
 * places the texts off screen and starts the coroutine. HideAnim runs once, from either the
 * coroutine or Update. It schedules UnlockPowerUps, which sends the events that start play and may
 * open a tutorial or the refill window.
 */
using System;
using TMPro;
using UnityEngine;
using Spine.Unity;
using System.Collections;

public class StartLevelAnim : MonoBehaviour
{
    public TextMeshProUGUI LevelNameText;
    public TextMeshProUGUI LevelGoal;
    public Transform BonusGoalContainer;
    private MatchManager match;

    public CanvasGroup CanvasGroup;
    public GameObject TextsContainer;

    private const float MOVE_SPEED = 0.5f;

    /// <summary>
    /// _couldSkip allows taps only after the slide-in ends; _skipped makes sure HideAnim runs once.
    /// </summary>
    private bool _couldSkip;
    private bool _skipped;
    private float _moveDelta;

    private void Start() {
        _skipped = false;
        // An offset of 1.2 design widths puts the texts past the screen edge on either side.
        _moveDelta = UIConsts.DESIGN_RESOLUTION.x * 1.2f;
        CanvasGroup.alpha = 0;
        TextsContainer.GetComponent<RectTransform>().anchoredPosition = new Vector3(_moveDelta, 0, 0);

        int levelNumber = Singleton<GameManager>.Instance.Player.CurrentLevelNumber;
        LevelNameText.text = string.Format("{0} {1}", Localer.GetText("level"), levelNumber);
  
        StartCoroutine("StartShowingSequence");
    }

    private IEnumerator StartShowingSequence() {
        _couldSkip = false;
        if (Singleton<GameManager>.Instance.Player.CurrentLevelNumber >= Consts.FOUR)
        {
            // The board and its goal text may not exist yet, so this polls once per frame. It
            // keeps waiting until MatchManager, its board and a non-empty BonusGoalText are all
            // present.
            while(match == null || match.GetGameBoard() == null || String.IsNullOrEmpty(match.GetGameBoard().BonusGoalText))
            {
                yield return null;
                match = GameObject.FindObjectOfType<MatchManager>();
            }
            LevelGoal.text = Localer.GetText("BonusGoal") + ": " + match.GetGameBoard().BonusGoalText;
        } else
        {
            BonusGoalContainer.gameObject.SetActive(false);
            LevelGoal.text = "";
        }

        MusicManager.playSound("level_start_text_fly_in_out");

        // Slides in over 0.5 s with a slight overshoot while alpha rises over 0.25 s.
        LeanTween.moveLocal(TextsContainer, new Vector3(0, 0, 0), MOVE_SPEED).setEase(LeanTweenType.easeOutBack);

        LeanTween.value(gameObject, 0, 1, 0.25f).setOnUpdate(delegate (float val) {
            CanvasGroup.alpha = val;
        });

        yield return new WaitForSeconds(MOVE_SPEED);

        _couldSkip = true;

        // Hides the banner three seconds after the slide-in, unless a tap has already hidden it.
        yield return new WaitForSeconds(3f);
        if(!_skipped) {
            HideAnim();
        }
    }


    private void Update() {
        // GetMouseButton is true on every frame the button is held; _skipped limits this to one
        // HideAnim call.
        if(Input.GetMouseButton(0) && _couldSkip && !_skipped) {
            HideAnim();
        }
    }

    /// <summary>
    /// Runs 0.6 s after HideAnim starts. On level four, if tutorial 17 was not shown, it points at
    /// the locked button of the first obstacle entry enumerated.
    /// </summary>
    private void UnlockPowerUps() {
        EventData powerUpChangedEvent = new EventData("OnPowerUpChangedEvent");
        powerUpChangedEvent.Data["ShowUnlockAnim"] = true;
        Singleton<GameManager>.Instance.EventManager.CallOnPowerUpChangedEvent(powerUpChangedEvent);

        EventData startLevelAnimationFinishedEvent = new EventData("OnStartLevelAnimationFinishedEvent");
        Singleton<GameManager>.Instance.EventManager.CallOnStartLevelAnimationFinishedEvent(startLevelAnimationFinishedEvent);

        if(Singleton<GameManager>.Instance.Player.CurrentLevelNumber == Consts.FOUR && !Singleton<GameManager>.Instance.Player.IsTutorialShowed(TutorialConsts.TUTORIAL_17)) {
            EventData tutorialEventData = new EventData("OnTutorialNeededEvent");
            tutorialEventData.Data["id"] = TutorialConsts.TUTORIAL_17;
            foreach(var keyValue in Singleton<GameManager>.Instance.Player.MatchBoardData.ObstaclesData) {
                ObstacleUnlockingData obstacleData = keyValue.Value;
                tutorialEventData.Data["obj"] = obstacleData.LockedButton;
                break;
            }
            tutorialEventData.Data["offset"] = new Vector2(0, -120);
            Singleton<GameManager>.Instance.EventManager.CallOnTutorialNeededEvent(tutorialEventData);
        }

        // The refill window opens at most once, from level five on, and only when
        // CheckActiveBonuses found no running bonus to restore.
        if (!CheckActiveBonuses() && Singleton<GameManager>.Instance.Player.CurrentLevelNumber > 4 && !Singleton<GameManager>.Instance.Player.MatchBoardData.doubleResouceTimerData.WindowShowed)
        {
            EventData openFormLevel = new EventData("OnOpenFormNeededEvent");
            openFormLevel.Data["form"] = UIConsts.FORM_ID.POWER_UP_REFILL_WINDOW;
            Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(openFormLevel);
            Singleton<GameManager>.Instance.Player.MatchBoardData.doubleResouceTimerData.WindowShowed = true;
        }
    }

    /// <summary>
    /// If either the refill timer or the frozen timer is set, sends one restore event and returns
    /// true; otherwise returns false.
    /// </summary>
    private bool CheckActiveBonuses()
    {
        bool flag = false;

        if (Singleton<GameManager>.Instance.Player.MatchBoardData.doubleResouceTimerData.isPowerUpRefillTimer)
        {
            EventData eventData = new EventData("OnDoubleResourceEvent");
            eventData.Data["restore"] = true;
            Singleton<GameManager>.Instance.EventManager.CallOnDoubleResourceEvent(eventData);
            flag = true;
        }
        else if (Singleton<GameManager>.Instance.Player.MatchBoardData.doubleResouceTimerData.timeFreezed)
        {
            EventData eventData = new EventData("OnDoubleResourceEvent");
            eventData.Data["restore"] = true;
            Singleton<GameManager>.Instance.EventManager.CallOnDoubleResourceEvent(eventData);
            flag = true;
        }

        return flag;
    }

    private void HideAnim() {
        // Timeline: the fade-out runs from 0.25 s to 0.5 s, and the slide-out ends at 0.5 s, then
        // zooms the camera and clears TimeStop. UnlockPowerUps runs at 0.6 s, and the object is
        // destroyed at 1.05 s, after all of these.
        Invoke("UnlockPowerUps", 0.6f);
        MusicManager.playSound("level_start_text_fly_in_out");
        LeanTween.value(gameObject, 1, 0, 0.25f).setOnUpdate(delegate (float val) { CanvasGroup.alpha = val; }).setDelay(0.25f);
        LeanTween.moveLocal(TextsContainer, new Vector3(-_moveDelta, 0, 0), MOVE_SPEED).setEase(LeanTweenType.easeInBack).setOnComplete(() => {
            EventData zoomEvent = new EventData("OnZoomCamera");
            Singleton<GameManager>.Instance.EventManager.CallOnZoomCamera(zoomEvent);
            Singleton<GameManager>.Instance.Player.TimeStop = false;
        });

        _couldSkip = false;
        _skipped = true;
        Destroy(gameObject, MOVE_SPEED + 0.55f);
    }
}
