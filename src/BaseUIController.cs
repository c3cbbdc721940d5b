/*
 * The base of every form (window) of the UI. A form is a full-screen object under the scene's
 * UICanvas named UIConsts.FORM_NAMES[id]; GameFlow opens it through OpenForm and Show. Show slides
 * it in from UIConsts.START_POSITION to STOP_POSITION with UIConsts' timings; Hide raises
 * OnHideWindowEvent with Data["form"] = FormID, slides it back out and deactivates it. Buttons
 * reach the form's `<button name>OnClick` methods through UIButton.
 */
using System;
using UnityEngine;

public class BaseUIController : MonoBehaviour
{
    /// <summary>
    /// Set for a form made when it is first needed rather than with its scene; a scene's own forms
    /// hide themselves in Start.
    /// </summary>
    public bool Dynamic;

    protected bool _isHiding;
    private bool _needRescale;

    public bool Active { get; set; }
    public bool ClickOutside { get; set; }

    public bool NeedRescale
    {
        set { _needRescale = value; }
    }

    public UIConsts.FORM_ID FormID
    {
        get { return (UIConsts.FORM_ID)Array.IndexOf(UIConsts.CLASS_NAMES, GetType()); }
    }

    protected RectTransform myRect
    {
        get { return transform as RectTransform; }
    }

    protected virtual void Awake()
    {
    }

    protected virtual void OnDestroy()
    {
        LeanTween.cancel(gameObject);
    }

    /// <summary>
    /// Prepares the form from the event's data; false keeps it from showing.
    /// </summary>
    public virtual bool OpenForm(EventData e)
    {
        return true;
    }

    public virtual void ReInit()
    {
        _isHiding = false;
    }

    public virtual void Reset()
    {
    }

    public virtual void Show()
    {
        LeanTween.cancel(gameObject);
        gameObject.SetActive(true);
        _isHiding = false;
        Active = true;
        myRect.anchoredPosition3D = UIConsts.START_POSITION;

        EventData e = new EventData("OnShowWindowEvent");
        e.Data["form"] = FormID;
        Singleton<GameManager>.Instance.EventManager.CallOnShowWindowEvent(e);

        LeanTween.move(myRect, UIConsts.STOP_POSITION, UIConsts.SHOW_TWEEN_TIME)
            .setDelay(UIConsts.SHOW_DELAY_TIME)
            .setEase(UIConsts.SHOW_EASE)
            .setIgnoreTimeScale(true)
            .setOnComplete(OnShowed);
    }

    public virtual void Hide()
    {
        if (_isHiding)
            return;
        _isHiding = true;

        EventData e = new EventData("OnHideWindowEvent");
        e.Data["form"] = FormID;
        Singleton<GameManager>.Instance.EventManager.CallOnHideWindowEvent(e);

        LeanTween.cancel(gameObject);
        LeanTween.move(myRect, UIConsts.START_POSITION, UIConsts.HIDE_TWEEN_TIME)
            .setDelay(UIConsts.HIDE_DELAY_TIME)
            .setEase(UIConsts.HIDE_EASE)
            .setIgnoreTimeScale(true)
            .setOnComplete(() =>
            {
                gameObject.SetActive(false);
                OnHided();
            });
    }

    protected virtual void OnShowed()
    {
        myRect.anchoredPosition3D = UIConsts.STOP_POSITION;
    }

    protected virtual void OnHided()
    {
        Active = false;
        _isHiding = false;
    }

    /// <summary>
    /// A form that asks for it is scaled to fit the screen when the screen is smaller than the
    /// design resolution.
    /// </summary>
    public void TryRescale()
    {
        if (!_needRescale)
            return;
        float scale = Mathf.Min(1f, Mathf.Min(Screen.width / UIConsts.DESIGN_RESOLUTION.x, Screen.height / UIConsts.DESIGN_RESOLUTION.y));
        transform.localScale = new Vector3(scale, scale, 1f);
    }

    /// <summary>
    /// A form that closes on a click outside it hides when the mouse goes down beyond its rect.
    /// </summary>
    public void UpdateInput()
    {
        if (!Active || !ClickOutside || _isHiding || !Input.GetMouseButtonDown(0))
            return;
        if (!IsInside(myRect, 0f, 0f))
            Hide();
    }

    protected bool IsInside(RectTransform rect, float dWidth, float dHeight)
    {
        Camera uiCamera = Singleton<GameManager>.Instance.GameFlow.GetUICamera();
        Vector2 local;
        if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, Input.mousePosition, uiCamera, out local))
            return false;
        Rect r = rect.rect;
        return local.x >= r.xMin - dWidth && local.x <= r.xMax + dWidth && local.y >= r.yMin - dHeight && local.y <= r.yMax + dHeight;
    }

    /// <summary>
    /// The form stops (or starts again) taking part, as while a tutorial or another window covers it.
    /// </summary>
    protected virtual void OnDeactivate()
    {
        Active = false;
    }

    protected virtual void OnActivate()
    {
        Active = true;
    }
}
