/*
 * Introduces the slot machine with an overlay that fades in its main group and then its speech
 * bubble. Hiding it raises the tutorial event, fades out, marks the tutorial as shown and destroys
 * the overlay.
 */
using UnityEngine;
using UnityEngine.Events;

public class SlotMachineIntroduceWindow : BaseUIController
{
    [SerializeField]
    private CanvasGroup _mainCanvasGroup;
    [SerializeField]
    private CanvasGroup _bubbleCanvasGroup;

    public override void Show()
    {
        TryRescale();

        // Both groups start transparent before activation, so nothing shows until the tweens run.
        _mainCanvasGroup.alpha = 0f;
        _bubbleCanvasGroup.alpha = 0f;
        gameObject.SetActive(true);

        // The main group starts fading in after 1 second. The bubble starts only when that fade
        // completes, after a further SHOW_TWEEN_TIME delay, so it is fully visible at 1 + 3 ×
        // SHOW_TWEEN_TIME seconds.
        LeanTween.value(_mainCanvasGroup.gameObject, 0f, 1f, UIConsts.SHOW_TWEEN_TIME)
                 .setDelay(1f)
                 .setOnUpdate<float>((val) =>
                 {
                     _mainCanvasGroup.alpha = val;
                 }).setOnComplete(() =>
                 {
                     LeanTween.value(_bubbleCanvasGroup.gameObject, 0f, 1f, UIConsts.SHOW_TWEEN_TIME)
                              .setDelay(UIConsts.SHOW_TWEEN_TIME)
                              .setOnUpdate<float>((val) =>
                                    {
                                        _bubbleCanvasGroup.alpha = val;
                                    });
                 });
    }

    public override void Hide()
    {
        // The tutorial event fires immediately, while the tutorial is marked as shown only once
        // the fade-out completes.
        EventData eventData = new EventData("OnCustomTutorialShown");
        eventData.Data["slotTutorialHided"] = true;
        Singleton<GameManager>.Instance.EventManager.CallOnCustomTutorialShown(eventData);

        LeanTween.value(_mainCanvasGroup.gameObject, 1f, 0f, UIConsts.SHOW_TWEEN_TIME)
                 .setOnUpdate<float>((val) =>
                 {
                     _mainCanvasGroup.alpha = val;
                 })
                 .setOnComplete(() =>
                 {
                     Singleton<GameManager>.Instance.Player.SetTutorialShowed(TutorialConsts.TUTORIAL_SLOTMACHINE_UNLOCK);
                     Destroy(gameObject);
                 });

        // The slot machine button is shown only if a GemsDock exists in the scene.
        FindObjectOfType<GemsDock>()?.ShowSlotMachineButton();
    }

    public void RaycastBlockerOnClick()
    {
        Hide();
    }
}
