/*
 * Full-screen fader that tweens the alpha of its "UIFader" image up to 0.9 on Show and back to 0
 * on Hide, each over SHOW_TWEEN_TIME. It subscribes to OnHidePurchaseFaderEvent in Awake and
 * unsubscribes in OnDestroy, so raising that event closes it. _isHiding stays true while either
 * tween runs. Show ends with OnShowed, while Hide ends by deactivating the object, clearing Active
 * and calling OnHided.
 */
using LineX.EventController;
using UnityEngine;
using UnityEngine.UI;

public class PurchaseFaderUIController : BaseUIController
{

    #region Unity events
    protected override void Awake()
    {
        base.Awake();
        EventManager.OnHidePurchaseFaderEvent += OnHideEvent;

        // Only non-Dynamic instances are deactivated at start.
        if (!Dynamic)
            gameObject.SetActive(false);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        EventManager.OnHidePurchaseFaderEvent -= OnHideEvent;
    }
    #endregion

    #region Public methods
    public override bool OpenForm(EventData e)
    {
        return true;
    }

    public override void Show()
    {

        _isHiding = true;
        // Zero offsets make the rect fill its anchors before the fade starts.
        transform.GetComponent<RectTransform>().offsetMax = Vector2.zero;
        transform.GetComponent<RectTransform>().offsetMin = Vector2.zero;

        Reset();

        Transform faderTransform = transform.Find("UIFader");
        Image faderImage = faderTransform.GetComponent<Image>();
        LeanTween.value(this.gameObject, 0, 0.9f, UIConsts.SHOW_TWEEN_TIME).setOnUpdate(
        (float val) =>
        {
            // Only the alpha is tweened; the image keeps its red, green and blue values.
            faderImage.color = new Color(faderImage.color.r, faderImage.color.g, faderImage.color.b, val);
        }
    ).setOnComplete(
            () =>
            {
                _isHiding = false;
                OnShowed();
            }
        );
    }

    #endregion

    #region Event methods

    void OnHideEvent(EventData eData)
    {
        Hide();
    }

    #endregion


    #region Private methods
    public override void Hide()
    {
        _isHiding = true;

        // The OnHideWindowEvent for this form is sent as the fade-out starts, not when it ends.
        EventData e = new EventData("OnHideWindowEvent");
        e.Data["form"] = FormID;
        Singleton<GameManager>.Instance.EventManager.CallOnHideWindowEvent(e);

        Transform faderTransform = transform.Find("UIFader");
        Image faderImage = faderTransform.GetComponent<Image>();
        LeanTween.value(this.gameObject, 0.9f, 0f, UIConsts.SHOW_TWEEN_TIME).setOnUpdate(
        (float val) =>
        {
            faderImage.color = new Color(faderImage.color.r, faderImage.color.g, faderImage.color.b, val);
        }
    ).setOnComplete(
            () =>
            {
                gameObject.SetActive(false);
                Active = false;
                _isHiding = false;
                OnHided();
            }
        );
    }
    #endregion


}
