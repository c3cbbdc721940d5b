/*
 * The base of the board's pop-ups (obstacle, treasure chest, caution): a form shown at a position
 * rather than slid in. FonGameObject is the pop-up's background; a click outside it, beyond the
 * _dWidth/_dHeight margins, hides the pop-up when ClickOutside is set, and the pointer leaving it
 * does when MouseOutside is set. UiCorrect keeps a position's background on the canvas.
 */
using UnityEngine;

public class BasePopUpController : BaseUIController
{
    protected GameObject FonGameObject;
    protected float _dWidth = 10f;
    protected float _dHeight = 10f;
    protected bool MouseOutside;
    private bool _mouseWasInside;

    public virtual void Show(Vector3 pos)
    {
        _mouseWasInside = false;
        gameObject.SetActive(true);
        myRect.anchoredPosition3D = pos;
        Active = true;
    }

    public override void Show()
    {
        Show(myRect.anchoredPosition3D);
    }

    public override void Hide()
    {
        Active = false;
        gameObject.SetActive(false);
    }

    protected void OnDisable()
    {
        _mouseWasInside = false;
    }

    /// <summary>
    /// Called from the pop-up's own Update, so only while it is shown (the pop-ups' Show overrides
    /// do not set Active).
    /// </summary>
    public new void UpdateInput()
    {
        RectTransform fon = FonGameObject != null ? FonGameObject.GetComponent<RectTransform>() : myRect;
        if (MouseOutside)
        {
            // Hides once the pointer has been over the background and then left it.
            bool inside = IsInside(fon, _dWidth, _dHeight);
            if (inside)
                _mouseWasInside = true;
            else if (_mouseWasInside)
            {
                Hide();
                return;
            }
        }
        if (!ClickOutside || !Input.GetMouseButtonDown(0))
            return;
        if (!IsInside(fon, _dWidth, _dHeight))
            Hide();
    }

    /// <summary>
    /// The position moved, where needed, so that the background (plus the _dWidth/_dHeight margins)
    /// lies inside the parent canvas rect. The position is the pop-up's anchored position from the
    /// canvas centre.
    /// </summary>
    protected Vector3 UiCorrect(Vector3 pos)
    {
        RectTransform parent = transform.parent as RectTransform;
        RectTransform fon = FonGameObject != null ? FonGameObject.GetComponent<RectTransform>() : myRect;
        if (parent == null || fon == null)
            return pos;
        Vector2 half = parent.rect.size / 2f;
        Vector2 fonHalf = fon.rect.size / 2f + new Vector2(_dWidth, _dHeight);
        if (fonHalf.x < half.x)
            pos.x = Mathf.Clamp(pos.x, -half.x + fonHalf.x, half.x - fonHalf.x);
        if (fonHalf.y < half.y)
            pos.y = Mathf.Clamp(pos.y, -half.y + fonHalf.y, half.y - fonHalf.y);
        return pos;
    }
}
