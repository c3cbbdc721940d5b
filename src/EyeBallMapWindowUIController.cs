/*
 * Runs the eyeball map window, which either offers ways to unlock the full board map or shows that
 * map. The first OpenForm finds its child objects and copies the big super-map camera's position
 * and size onto the eyeball camera. Every OpenForm then picks which unlock options appear, sets
 * TimeStop and fades the CanvasGroup in. Gem purchase, a rewarded ad and the free button all end
 * in UnlockMap, which records the unlock and calls ShowEntireMap. Closing restores the rune
 * layers, unpauses time, fades out and finishes in HideReal.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class EyeBallMapWindowUIController : BaseUIController
{
    private const float SHOW_HIDE_TIME = 0.5f;
    /// <summary>
    /// OpenForm divides this by the camera's orthographic size; for example, a size of 5 gives 385
    /// / 5 = 77 pixels per cell.
    /// </summary>
    private const float PIXELS_PER_CELL_WITH_CAMERA_1 = 385;

    /// <summary>
    /// Holds the hidden cells whose tiles ShowEntireMap switched on. They are switched off again
    /// after the eyeball camera's next render.
    /// </summary>
    List<Cell> nonVisibleCells = new List<Cell>();

    private CanvasGroup _canvasGroup;
    private Camera _eyeBallCamera;

    private Camera _UICamera;

    private float _pixels_per_cell;

    private MatchBoard _board;
    private int _currentArea;

    private List<GameObject> _invisibleRunes = new List<GameObject>();
    private List<GameObject> _visibleRunes = new List<GameObject>();
    /// <summary>
    /// Holds the parents of hidden runes that ShowEntireMap activated at zero alpha, so that
    /// SetPrevRuneLayers can restore full alpha and deactivate them.
    /// </summary>
    private List<GameObject> _disablesRunes = new List<GameObject>();
	
    public Camera eyeBallCamera
	{
		get
		{
            if (_eyeBallCamera == null)
            {
                _eyeBallCamera = GameObject.FindGameObjectWithTag("EyeBallCamera").GetComponent<Camera>();
            }
			return _eyeBallCamera;
		}
		set
		{
			_eyeBallCamera = value;
		}
	}

    protected override void Awake()
    {
        base.Awake();
        // Camera.onPostRender fires for every camera, so MyPostRender checks for the eyeball
        // camera. The matching removal in OnDestroy keeps the static event from calling a
        // destroyed window.
        Camera.onPostRender += MyPostRender;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Camera.onPostRender -= MyPostRender;
    }

    GameObject _buyGroup;

    GameObject _watchAdd;
    GameObject _freeMap;

    Button _buyBtn;
    Button _btnClose;
    float _buyBtnX;

    TextMeshProUGUI _price;
    TextMeshProUGUI _priceBuy;

    public override bool OpenForm(EventData e)
    {
        _isHiding = false;
        // A null CanvasGroup marks the first open. The child lookups below use fixed hierarchy
        // paths and throw a NullReferenceException if any of those children is missing.
        if (_canvasGroup == null)
        {
            var c = transform.Find("EyeBallMap").gameObject;
            _buyGroup = transform.Find("EyeBallMap/BuyGroup").gameObject;
            _watchAdd = _buyGroup.transform.Find("WatchAdd").gameObject;
            _buyBtn = _buyGroup.transform.Find("ButtonBuyMap").GetComponent<Button>();
            // The buy button's authored x is saved so the button can return there after being
            // moved to x 0 when the ad option is hidden.
            _buyBtnX = _buyBtn.transform.localPosition.x;
            _priceBuy = _buyGroup.transform.Find("ButtonBuyMap/Text").GetComponent<TextMeshProUGUI>();
            _price = _buyGroup.transform.Find("ButtonBuyMap/PriceText").GetComponent<TextMeshProUGUI>();

            _freeMap = transform.Find("EyeBallMap/ButtonFree").gameObject;

            _btnClose = transform.Find("EyeBallMap/ButtonClose").GetComponent<Button>();
            _canvasGroup = c.GetComponent<CanvasGroup>();
            eyeBallCamera = GameObject.FindGameObjectWithTag("EyeBallCamera").GetComponent<Camera>();
            Camera superMapCameraBig = GameObject.FindGameObjectWithTag("SuperMapCameraBig").GetComponent<Camera>();
            eyeBallCamera.transform.position = superMapCameraBig.transform.position;
            eyeBallCamera.orthographicSize = superMapCameraBig.orthographicSize;
        }

        TimeSpan lastOpenInSecond = new TimeSpan(Singleton<GameManager>.Instance.Player.lastMapDateTicks);
        TimeSpan now = new TimeSpan(DateTime.Now.Ticks);
        // Each total is truncated to whole hours before subtracting; for example, 100.9 and 102.1
        // total hours give 102 - 100 = 2, which is compared with Consts.ADD_FOR_EYEMAP_TIME. A
        // stored tick count of 0 makes the gap every hour since year 1, so the ad is allowed.
        bool canOpenMap = (int)now.TotalHours - (int)lastOpenInSecond.TotalHours >= Consts.ADD_FOR_EYEMAP_TIME;
        // When the ad cannot be offered, the buy button moves to local x 0 and the ad option is
        // hidden.
        if(!canOpenMap ||  !Enhance.IsRewardedAdReady("NEUTRAL"))
        {
            _watchAdd.SetActive(false);
            _buyBtn.transform.localPosition = new Vector3(0,_buyBtn.transform.localPosition.y,_buyBtn.transform.localPosition.z);
        }
        else
        {
            _watchAdd.SetActive(true);
            _buyBtn.transform.localPosition = new Vector3(_buyBtnX,_buyBtn.transform.localPosition.y,_buyBtn.transform.localPosition.z);
        }

        _board = FindObjectOfType<MatchManager>().GetGameBoard();
        _currentArea = Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveArea;
        _pixels_per_cell = PIXELS_PER_CELL_WITH_CAMERA_1 / eyeBallCamera.orthographicSize;

        // If the map is already unlocked, the camera mask gains the MiniMapOnly layer and the
        // board is revealed at once. Otherwise the buy options appear and the camera is enabled
        // for a single render.
        if (Singleton<GameManager>.Instance.Player.EyeBallMapOpened)
        {
            _buyGroup.SetActive(false);
            eyeBallCamera.cullingMask |= (1 << LayerMask.NameToLayer("MiniMapOnly"));
            ShowEntireMap();
        }
        else
        {
            _buyGroup.SetActive(true);
            UpdateBuyButton();
            TurnOnSuperCameraBig();
        }

        // Until the free unlock has been used, the free button replaces both the ad button and the
        // buy button.
        if(Singleton<GameManager>.Instance.Player.UnlockMapFreeButton)
        {
            if (_freeMap != null)
            {
                _freeMap.SetActive(false);
            }
        }
        else
        {
            _watchAdd.SetActive(false);
            _buyBtn.gameObject.SetActive(false);
            _freeMap.SetActive(true);
        }
        
        Singleton<GameManager>.Instance.Player.TimeStop = true;
        _canvasGroup.alpha = 0f;
        // Fades in over 0.5 seconds. When the fade ends, tutorial 34 is scheduled if the user has
        // not seen it; otherwise time is paused.
        LeanTween.value(_canvasGroup.gameObject, 0f, 1f, SHOW_HIDE_TIME)
            .setOnUpdate(
                (float val) => { _canvasGroup.alpha = val; }
            )
            .setOnComplete(
                () => 
                    {
                        if (!Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed(TutorialConsts.TUTORIAL_34))
                        {
                            LeanTween.delayedCall(
                                UIConsts.SHOW_TWEEN_TIME,
                                () =>
                                {
                                    ShowTutor34();
                                }
                            );
                        }
                        else
                        {
                            PauseTheGame(true);
                        }
                    }
                );

        return true;
    }

    void ShowTutor34()
    {
        EventData eventData = new EventData("OnTutorialNeededEvent");
        eventData.Data["id"] = TutorialConsts.TUTORIAL_34;
        eventData.Data["obj"] = _freeMap;
        eventData.Data["destroyWithObject"] = true;
        eventData.Data["offset"] = new Vector2(0, 55);
        eventData.Data["parent"] = _buyGroup.transform.parent;
        Singleton<GameManager>.Instance.EventManager.CallOnTutorialNeededEvent(eventData);
    }
	
    private void PauseTheGame(bool pause)
    {
        if (pause)
        {
            // Sets the time scale to the smallest positive float rather than 0, which nearly
            // freezes scaled time. Hide sets it back to 1.
            Time.timeScale = Mathf.Epsilon;
        }
        else
        {
            Time.timeScale = 1.0f;
        }
    }

    private void TurnOffSuperCameraBig()
    {
        eyeBallCamera.enabled = false;
        // Switches the borrowed tiles back off, so they stay active only for the eyeball camera's
        // render.
        if (nonVisibleCells.Count > 0)
        {
            foreach (Cell c in nonVisibleCells)
            {
                c.BaseTileObject.SetActive(false);
            }
            nonVisibleCells.Clear();
        }
    }

    public void TurnOnSuperCameraBig()
    {
        if ((eyeBallCamera != null))
        {
            eyeBallCamera.enabled = true;
        }
    }

    public void MyPostRender(Camera cam)
    {
        // Only the eyeball camera's own render triggers the switch-off, so each enable gives
        // exactly one render from that camera.
        if (cam == eyeBallCamera)
        {
            TurnOffSuperCameraBig();
        }
    }

    public void Close()
    {
        // Ignores further close requests while the fade-out is still running.
        if(_isHiding)
        {
            return;
        }
        Hide();
    }

    void Start()
    {
        ReInit();
        _UICamera = Singleton<GameManager>.Instance.GameFlow.GetUICamera();
        gameObject.SetActive(false);
    }

    public override void Show()
    {
        // Places the window at STOP_POSITION immediately, with no fade of its own; the fade-in
        // happens in OpenForm.
        Reset();
        myRect.anchoredPosition3D = UIConsts.STOP_POSITION;
        _isHiding = false;
        Active = true;
        OnShowed();
    }

    public override void Hide()
    {
        // Hide ends both kinds of pause, the TimeStop flag and the time scale, before it raises
        // OnHideWindowEvent and fades out. HideReal runs only when the fade finishes.
        eyeBallCamera.enabled = false;

		Singleton<GameManager>.Instance.Player.TimeStop = false;
		PauseTheGame(false);
		
        _isHiding = true;

        EventData eventData = new EventData("OnHideWindowEvent");
        eventData.Data["form"] = FormID;
        Singleton<GameManager>.Instance.EventManager.CallOnHideWindowEvent(eventData);
    

        // Cancelling first stops a fade-in that is still running from competing with the fade-out.
        // The fade-out then starts from the current alpha.
        LeanTween.cancel(_canvasGroup.gameObject);
        LeanTween.value(_canvasGroup.gameObject, _canvasGroup.alpha, 0f, SHOW_HIDE_TIME)
            .setOnUpdate(
                (float val) => { _canvasGroup.alpha = val; }
            )
            .setOnComplete(
                () => { HideReal(); }
            );
    }

    private void HideReal()
    {
        myRect.anchoredPosition3D = UIConsts.START_POSITION;
        gameObject.SetActive(false);
        Active = false;
        _isHiding = false;
        OnHided();
    }

    private void ShowEntireMap()
    {
        _disablesRunes.Clear();
        // Scans every board cell. Each cell that is not visible but has a minimap tile gets its
        // base tile activated for the next eyeball render.
        nonVisibleCells = new List<Cell>();

        for (int i = 0; i < _board.BoardSize.y; i++)
        {
            for (int j = 0; j < _board.BoardSize.x; j++)
            {
                Cell cell = _board.GetCell(j, i);
                if (!cell.Visible && cell.MiniMapTile != null)
                {
                    cell.BaseTileObject.SetActive(true);
                    nonVisibleCells.Add(cell);
                }
            }
        }

        _invisibleRunes = new List<GameObject>();
        foreach(Cell c in _board.itemsInRock)
        {
            if(c.MiniMapRune)
            {
                // Runes on layer 10 are recorded so their layer can be restored. If a rune's
                // parent is inactive, the parent is activated with its sprite alpha set to 0.
                if (c.MiniMapRune.layer == 10)
                {
                    _invisibleRunes.Add(c.MiniMapRune);
                    if (!c.MiniMapRune.transform.parent.gameObject.activeSelf)
                    {
                        _disablesRunes.Add(c.MiniMapRune.transform.parent.gameObject);
                        c.MiniMapRune.transform.parent.gameObject.SetActive(true);

                        Color col = c.MiniMapRune.transform.parent.GetComponent<SpriteRenderer>().color;
                        col.a = 0;
                        c.MiniMapRune.transform.parent.GetComponent<SpriteRenderer>().color = col;
                    }
                }

                else if(c.MiniMapRune.layer == Consts.SUPER_MAP_ONLY_LAYER)
                {
                    _visibleRunes.Add(c.MiniMapRune);
                }

                // Every minimap rune moves to the minimap layer, whatever layer it started on.
                // SetPrevRuneLayers later puts only the recorded runes back.
                c.MiniMapRune.layer = Consts.MINI_MAP_LAYER;
            }
        }

        TurnOnSuperCameraBig();
    }

    private void ButtonCloseOnClick()
    {
        SetPrevRuneLayers();
        
        Close();
        Singleton<GameManager>.Instance.EventManager.CallOnSlideInPanelsEvent(null);

        EventData eventData = new EventData("OnEyeBallClickEvent");
        Singleton<GameManager>.Instance.EventManager.CallOnEyeBallClickEvent(eventData);

        Singleton<GameManager>.Instance.Player.TimeStop = false;
    }

    private void ButtonBuyMapOnClick()
    {
        // If the player has too few gems, nothing is charged: the window hides and the shop opens
        // with the eyeball flag.
        if (Singleton<GameManager>.Instance.Settings.User.GetGemsCount() < Consts.MAP_REVEAL_PRICE)
        {
            Hide();

            EventData eventData = new EventData("OnOpenFormNeededEvent");
            eventData.Data["form"] = UIConsts.FORM_ID.SHOP;
            eventData.Data["eyeball"] = true;
            Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eventData);
            Singleton<GameManager>.Instance.EventManager.CallOnSlideInPanelsEvent(null);
            return;
        }

        // Charges Consts.MAP_REVEAL_PRICE gems and logs the purchase before unlocking the map.
        Singleton<GameManager>.Instance.Settings.User.RemoveGems(Consts.MAP_REVEAL_PRICE);
        MelvedexAnalyticsWrapper.SimpleProgression("gems_buy_gem_map");

        UnlockMap();
    }

    void WatchAddOnClick()
    {
        // The callback unlocks the map only when the ad result is true. It also stamps
        // lastMapDateTicks, which starts the hour gap that OpenForm checks.
        Singleton<MelvedexAdsManager>.Instance.ShowRewardedAd((bool result) =>
        {
            if (result)
            {
                Singleton<GameManager>.Instance.Player.lastMapDateTicks = DateTime.Now.Ticks;
                UnlockMap();
            }
        },3);
    }

    private void Reveal(GameObject obj, bool destroy = false)
    {
        // If the object has a CanvasGroup, it fades out and is deactivated after HIDE_TWEEN_TIME,
        // and destroyed too when requested. Without a CanvasGroup it is deactivated at once.
        CanvasGroup group = obj.GetComponent<CanvasGroup>();
        if (group != null)
        {
            Helpers.FadeOutCanvasGroup(obj, group, UIConsts.SCROLL_TIME, false);
            LeanTween.delayedCall(UIConsts.HIDE_TWEEN_TIME, () =>
            {
                obj.SetActive(false);
                if (destroy)
                {
                    GameObject.Destroy(obj);
                }
            });
        }
        else
        {
            obj.SetActive(false);
        }
        
    }

    private void SetPrevRuneLayers()
    {
        // Entries whose objects have been destroyed fail Unity's null check and are skipped.
        foreach (GameObject g in _invisibleRunes)
        {
            if (g)
            {
                g.layer = 10;
            }
        }

        foreach (GameObject g in _visibleRunes)
        {
            if (g)
            {
                g.layer = Consts.SUPER_MAP_ONLY_LAYER;
            }
        }

        foreach (GameObject g in _disablesRunes)
        {
            if (g)
            {
                // Restores full alpha and then deactivates the parents that ShowEntireMap had
                // activated.
                Color col = g.GetComponent<SpriteRenderer>().color;
                col.a = 1f;
                g.GetComponent<SpriteRenderer>().color = col;

                g.SetActive(false);
            }
        }
    }

    private void UpdateBuyButton()
    {
        if(Singleton<GameManager>.Instance.Settings.User.GetGemsCount() >= Consts.MAP_REVEAL_PRICE)
        {
            _price.color = Color.white;
        }
        else
        {
            _price.color = Color.red;
        }
    }

    void ButtonFreeOnClick()
    {
        // Makes the close button interactable, then fades out and destroys the free button before
        // unlocking the map.
        _btnClose.interactable = true;
        Reveal(_freeMap, true);
        UnlockMap();
    }

    void UnlockMap()
    {
        // Setting both flags means later opens hide the buy group and the free button and show the
        // whole map directly.
        Singleton<GameManager>.Instance.Player.UnlockMapFreeButton = true;
        Singleton<GameManager>.Instance.Player.EyeBallMapOpened = true;
        Reveal(_buyGroup, false);
        // Adding MiniMapOnly to the culling mask lets the camera draw minimap-only objects in the
        // reveal render.
        eyeBallCamera.cullingMask |= (1 << LayerMask.NameToLayer("MiniMapOnly"));
        ShowEntireMap();
    }
}
