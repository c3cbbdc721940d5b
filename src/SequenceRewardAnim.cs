/*
 * Shows a floating "+amount" reward icon, credits the player with that resource and announces it,
 * then fades out and destroys itself. ShowAnim must be called first, because it finds the Icon and
 * Text children that the coroutine then animates.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DragonBones;
using TMPro;
using UnityEngine.UI;

public class SequenceRewardAnim : MonoBehaviour
{
    public List<Sprite> IconsSprites;

    public Image Icon { get; set; }
    public TextMeshProUGUI Text { get; set; }

    public void ShowAnim(int prizeType, int prizeAmount)
    {
        Icon = transform.Find("Icon").GetComponent<Image>();
        Text = Icon.transform.Find("Text").GetComponent<TextMeshProUGUI>();

        // prizeType indexes IconsSprites and is also cast to ResourceType, so the sprite list must
        // follow the resource order.
        Icon.sprite = IconsSprites[prizeType];
        Text.text = "+" + prizeAmount;

        StartCoroutine(AnimationCoroutine(prizeType, prizeAmount));
    }

    /// <summary>
    /// Fades and scales in over 0.25 s, then credits the resource as the icon starts a 3.3 s rise
    /// of 100 units. After 2.5 s more it fades out over 0.5 s, and the object is destroyed about
    /// 3.25 s after the start.
    /// </summary>
    protected IEnumerator AnimationCoroutine(int prizeType, int prizeAmount)
    {
        CanvasGroup group = transform.transform.GetComponent<CanvasGroup>();
        group.alpha = 0;
        transform.localScale = new Vector3(0, 0, 1);
        StartCoroutine(Helpers.FadeInCanvasGroup(group, 0.25f));

        LeanTween.scale(gameObject, new Vector3(1, 1, 1), 0.25f);
        yield return new WaitForSeconds(0.25f);

        LeanTween.moveLocalY(Icon.gameObject, Icon.transform.localPosition.y + 100, 3.3f);

         Singleton<GameManager>.Instance.Player.Resources[(ResourceType)prizeType] += prizeAmount;
        EventData resourceCollectedEvent = new EventData("OnResourceCollectedEvent");
        resourceCollectedEvent.Data["type"] = prizeType;
        // The reported amount is the level's collected count plus the player's new total of that
        // resource.
        resourceCollectedEvent.Data["amount"] = (int)Singleton<GameManager>.Instance.Player.SavedActiveLevelData.BoardData.CollectedResources[(ResourceType)prizeType] +
                                                    (int)Singleton<GameManager>.Instance.Player.Resources[(ResourceType)prizeType];
        Singleton<GameManager>.Instance.EventManager.CallOnResourceCollectedEvent(resourceCollectedEvent);

        yield return new WaitForSeconds(2.5f);

        StartCoroutine(Helpers.FadeOutCanvasGroup(group, 0.5f));

        Destroy(gameObject, 0.5f);
    }
}
