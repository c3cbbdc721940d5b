/*
 * Shows a caution popup at a position delivered by show and hide events, and keeps it pinned there
 * while it is visible. Awake subscribes the two event handlers and OnDestroy removes them. The
 * show handler stores the position in _startPos, which Update reapplies every frame while _showing
 * is true, and Hide moves the object back to the start position. Start must run before the first
 * show event, because it is where Popup is looked up.
 */
using UnityEngine;

public class CautionPopUpUIController : BasePopUpController
{
    private bool _showing;
    private Vector3 _startPos;
    private AutosizedPopup Popup;

    /// <summary>
    /// The background is found by child name before ReInit runs the base initialisation.
    /// Click-outside dismissal is turned off and both size offsets are zeroed.
    /// </summary>
    private void Start()
    {
        FonGameObject = HelperFunctions.GetChildGameObject(gameObject, "CautionPopUpFon");
        ClickOutside = false;
        _dWidth = 0;
        _dHeight = 0;
        ReInit();

        Popup = transform.Find("CautionPopUpFon").GetComponent<AutosizedPopup>();
        _showing = false;
    }
    
    private void Update()
    {
        UpdatePosition();
        UpdateInput();
    }
    
    /// <summary>
    /// This runs every frame while the popup is showing, so anything that moves the object in
    /// between is undone until Hide clears the flag.
    /// </summary>
    protected void UpdatePosition()
    {
        if (_showing)
            gameObject.GetComponent<RectTransform>().anchoredPosition3D = _startPos;
    }

    public override void Show(Vector3 pos)
    {
        _showing = true;
        gameObject.GetComponent<RectTransform>().anchoredPosition3D = pos;
        Popup.ShowPopup();
    }

    public override void Hide()
    {
        _showing = false;
        Popup.HidePopup();
        gameObject.GetComponent<RectTransform>().anchoredPosition3D = UIConsts.START_POSITION;
    }

    /// <summary>
    /// The event carries x and y as boxed floats, and a cast from any other boxed type throws. y is
    /// raised by 0.45, so an event at (2, 3) shows the popup at (2, 3.45) with z 0.
    /// </summary>
    private void OnShowCautionPopupEvent(EventData e)
    {
        var showPos = new Vector3((float) e.Data["x"] , (float) e.Data["y"] + 0.45f);
        _startPos = showPos;
        Show(showPos);
    }
        
    private void OnHideCautionPopupEvent(EventData e)
    {
        Hide();
    }

    public override void ReInit()
    {
        base.ReInit();
    }

    private void Awake()
    {
        EventManager.OnShowCautionPopupEvent += OnShowCautionPopupEvent;
        EventManager.OnHideCautionPopupEvent += OnHideCautionPopupEvent;
    }
    
    private void OnDestroy()
    {
        EventManager.OnShowCautionPopupEvent -= OnShowCautionPopupEvent;
        EventManager.OnHideCautionPopupEvent -= OnHideCautionPopupEvent;
    }

    /// <summary>
    /// Mirrors a point about the centre of the design resolution. With a 1000 by 2000 design size,
    /// (100, 300) becomes (-400, 700).
    /// </summary>
    private Vector3 LocalToFixed(Vector3 pos)
    {
        pos.x = (UIConsts.DESIGN_RESOLUTION.x / 2f - pos.x) * -1;
        pos.y = UIConsts.DESIGN_RESOLUTION.y / 2f - pos.y;

        return pos;
    }
    
    /// <summary>
    /// Multiplies world units by 100 and subtracts the camera position scaled the same way. It then
    /// shifts x by half the design width and sets y to its distance from half the design height.
    /// With the camera at the origin and a 1000 by 2000 design size, (1, 2) gives (600, 800); z is
    /// only scaled.
    /// </summary>
    public Vector3 ConvertPositionFromGameToScreenSpace(Vector3 localPos)
    {
        var posistionOnTile = localPos * 100f;
        var cameraPosition = (Vector2) (Camera.main.transform.position * 100f);
        
        posistionOnTile.x -= cameraPosition.x;
        posistionOnTile.y -= cameraPosition.y;
        
        posistionOnTile.x += UIConsts.DESIGN_RESOLUTION.x / 2f;
        posistionOnTile.y = Mathf.Abs(-UIConsts.DESIGN_RESOLUTION.y / 2f + posistionOnTile.y);
        
        return posistionOnTile;
    }
}
