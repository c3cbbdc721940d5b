/*
 * Shows a tooltip pop-up (an AutosizedPopup) while the pointer is over this object. The pop-up is
 * made from PopupPrefab the first time it is needed, under the parent given by SetParentForPopup
 * or ParentForPopupCascade levels up, hidden, with the text of TextId (or the text SetText gave);
 * SetPopup hands it one made elsewhere. While shown it stays beside this object on the side its
 * Direction fields name, unless DontUpdatepos is set. SetActive(false) or disabling the component
 * stops it from showing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PopupTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public Object PopupPrefab;
    public string TextId;
    public int ParentForPopupCascade = 1;
    public string CanvasLayer = "";
    public int CanvasSortingOrder;
    public bool DontUpdatepos;

    protected Transform _parentForPopup;
    protected bool _isOver;

    private bool _active = true;
    private string _text;
    private bool _ownsPopup;

    /// <summary>
    /// The pop-up, once made or handed over; null before that.
    /// </summary>
    public GameObject Popup { get; private set; }

    public void SetPopupPrefab(Object prefab)
    {
        PopupPrefab = prefab;
    }

    public void SetParentForPopup(Transform parent)
    {
        _parentForPopup = parent;
    }

    public void SetPopup(GameObject popup)
    {
        Popup = popup;
        _ownsPopup = false;
    }

    public void SetTextId(string textId)
    {
        TextId = textId;
        _text = null;
        if (Popup != null)
            Popup.GetComponent<AutosizedPopup>().SetText(Localer.GetText(textId));
    }

    public void SetText(string text)
    {
        _text = text;
        AutosizedPopup popup = GetPopupScript();
        if (popup != null)
            popup.SetText(text);
    }

    public void SetActive(bool active)
    {
        _active = active;
        if (!active && _isOver)
            HidePopup();
    }

    /// <summary>
    /// The pop-up's script, making the pop-up first when there is a prefab; null without one.
    /// </summary>
    public AutosizedPopup GetPopupScript()
    {
        CheckPopup();
        return Popup == null ? null : Popup.GetComponent<AutosizedPopup>();
    }

    private void CheckPopup()
    {
        if (Popup != null || PopupPrefab == null)
            return;

        Popup = (GameObject)Instantiate(PopupPrefab);
        _ownsPopup = true;
        Transform parent = _parentForPopup;
        if (parent == null)
        {
            parent = transform;
            for (int i = 0; i < ParentForPopupCascade && parent.parent != null; i++)
                parent = parent.parent;
        }
        Popup.transform.SetParent(parent, false);
        if (CanvasLayer != "")
        {
            Canvas canvas = Popup.AddComponent<Canvas>();
            canvas.overrideSorting = true;
            canvas.sortingLayerName = CanvasLayer;
            canvas.sortingOrder = CanvasSortingOrder;
        }
        Popup.transform.SetAsLastSibling();

        AutosizedPopup script = Popup.GetComponent<AutosizedPopup>();
        script.HidePopupForce();
        script.SetText(_text ?? Localer.GetText(TextId));
    }

    protected virtual void ShowPopup()
    {
        _isOver = true;
        AutosizedPopup popup = GetPopupScript();
        if (popup == null)
            return;
        UpdatePosition();
        popup.ShowPopup();
    }

    public virtual void HidePopup()
    {
        _isOver = false;
        if (Popup != null)
            Popup.GetComponent<AutosizedPopup>().HidePopup();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (enabled && _active)
            ShowPopup();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (_isOver)
            HidePopup();
    }

    private void Update()
    {
        if (_isOver && !DontUpdatepos)
            UpdatePosition();
    }

    /// <summary>
    /// Puts the pop-up next to this object: edge to edge on the side its Direction fields name.
    /// </summary>
    private void UpdatePosition()
    {
        RectTransform popupRect = Popup == null ? null : Popup.transform as RectTransform;
        if (popupRect == null)
            return;
        AutosizedPopup popup = Popup.GetComponent<AutosizedPopup>();
        RectTransform ownRect = transform as RectTransform;
        Vector2 ownSize = ownRect == null ? Vector2.zero : ownRect.rect.size;
        Vector2 size = popupRect.rect.size;

        popupRect.position = transform.position;
        Vector3 local = popupRect.localPosition;
        local.x += popup.DirectionX * (ownSize.x / 2f + size.x * (0.5f + popup.ExtraDX));
        local.y += popup.DirectionY * (ownSize.y / 2f + size.y * (0.5f + popup.ExtraDY));
        popupRect.localPosition = local;
    }

    private void OnDisable()
    {
        if (_isOver)
            HidePopup();
    }

    private void OnDestroy()
    {
        if (_ownsPopup && Popup != null)
            Destroy(Popup);
    }
}
