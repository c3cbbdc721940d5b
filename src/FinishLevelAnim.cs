/*
 * Plays the celebration sequence for the "goal achieved" popup and then reveals the finish button.
 * Awake subscribes to the popup event and OnDestroy unsubscribes it. The handler picks one of
 * three paths from the event's keys: fade out and disable the button, show it at once, or run the
 * full coroutine. In the coroutine, the popup slides to the centre and fades in, then stays for
 * three seconds. Its background and text then fade while the check mark flies to the button,
 * shrinks away, and the button pops in. Start hides the button first so that none of these paths
 * finds it already visible.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class FinishLevelAnim : MonoBehaviour
{
    private const float MOVE_SPEED = 0.5f;

    public GameObject Popup;
    public CanvasGroup PopupCanvasGroup;
    public GameObject PopupCheck;
    public GameObject PopupBackAndText;
    public GameObject FinishButton;

    void Awake()
    {
        EventManager.OnShowGoalAchievedPopup += OnShowGoalAchievedPopup;
    }

    void OnDestroy()
    {
        EventManager.OnShowGoalAchievedPopup -= OnShowGoalAchievedPopup;
    }

    /// <summary>
    /// The "HideButton" key wins over the others. The button is made non-interactable before its
    /// 0.2 s fade so it cannot be clicked while fading, and the method returns without playing any
    /// animation.
    /// </summary>
    private void OnShowGoalAchievedPopup(EventData e)
    {
        if (e.Data.ContainsKey("HideButton"))
        {
            var button = FinishButton.GetComponent<Button>();
            button.interactable = false;

            MatchHelperTools.FadeOutCanvasGroup(button.GetComponent<CanvasGroup>(), 0.2f);

            return;
        }

        if (e.Data.ContainsKey("ShowButtonWothoutAnim"))
        {
            ShowButtonWithoutAnimation();
        }
        else
        {
            StartCoroutine(StartFinishLevelAnimationCoroutine());
        }

    }

    // Use this for initialization
    void Start()
    {
        FinishButton.SetActive(false);
        var rectTransform = GetComponent<RectTransform>();
        // Zero offsets on both corners make this rect cover its anchor area exactly, which
        // stretches it over its parent when the anchors span it.
        rectTransform.offsetMax = Vector2.zero;
        rectTransform.offsetMin = Vector2.zero;
    }

    private void FinishButtonOnClick()
    {
        // Invoke looks the method up by its string name after 0.1 s, so renaming ShowFinishWindow
        // would silently stop the window from opening.
        Invoke("ShowFinishWindow", 0.1f);
    }

    private void ShowFinishWindow()
    {
        var data = new EventData("OnOpenFormNeededEvent");
        data.Data["form"] = UIConsts.FORM_ID.FINISHLEVEL_WINDOW;
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(data);
    }

    IEnumerator StartFinishLevelAnimationCoroutine()
    {
        RectTransform popupRect = Popup.GetComponent<RectTransform>();

        LeanTween.value(Popup, popupRect.anchoredPosition3D, Vector3.zero, MOVE_SPEED)
                .setOnUpdate((Vector3 pos) => {
                    popupRect.anchoredPosition3D = pos;
                })
                .setEase(LeanTweenType.easeOutBack);

        LeanTween.value(gameObject, 0f, 1f, 0.25f)
                .setOnUpdate((val) => {
                    PopupCanvasGroup.alpha = val;
                });

        // Timeline: the slide (0.5 s) and fade-in (0.25 s) start at t=0. At t=3 the fade-out and
        // the check-mark flight run for 1 s each. At t=4 the check shrinks, at t=4.3 the button
        // grows in and the popup is deactivated.
        yield return new WaitForSeconds(3);

        var popupBackAndTextCanvasGroup = PopupBackAndText.GetComponent<CanvasGroup>();

        LeanTween.value(Popup, 1f, 0f, 1f)
            .setOnUpdate((val) =>
            {
                popupBackAndTextCanvasGroup.alpha = val;
            });

        LeanTween.moveLocal(PopupCheck, FinishButton.transform.localPosition, 1f).setEase(LeanTweenType.easeInOutBack);

        yield return new WaitForSeconds(1f);

        LeanTween.scale(PopupCheck, Vector3.zero, 0.5f).setEase(LeanTweenType.easeInBack);

        yield return new WaitForSeconds(0.3f);
        
        // The scale is zeroed before activation so the button never shows a frame at full size
        // before its grow tween starts.
        FinishButton.transform.localScale = Vector3.zero;
        FinishButton.SetActive(true);

        LeanTween.scale(FinishButton, Vector3.one, 0.5f)
            .setEase(LeanTweenType.easeOutBack);

        Popup.SetActive(false);
    }

    private void ShowButtonWithoutAnimation()
    {
        PopupCanvasGroup.alpha = 1f;
        FinishButton.SetActive(true);
        FinishButton.transform.localScale = Vector3.one;
    }
}
