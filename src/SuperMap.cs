/*
 * Drives the corner minimap button that opens the full-screen super map window. Awake finds both
 * map cameras, subscribes to EventManager events and attaches pointer handlers. Start then waits
 * for a MatchManager and TryInit polls until the board data is ready, after which InitMiniMap
 * measures the explored bounds and InitPart2 aims the big camera. Hovering grows the widget and
 * swaps in a zoom cursor, and clicking hands the board, centre and shared opened-area set to the
 * window.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Both tagged cameras must exist at Awake, otherwise FindGameObjectWithTag returns null and
/// GetComponent throws.
/// </summary>
public class SuperMap : MonoBehaviour
{
    const float MIN_CAMERA_SIZE = 10f;
    const float CAMERA_SIZE_PER_CELL = 0.5f;
    const float MIN_SCALE = 0.85f;
    const float MAX_SCALE = 1f;
    /// <summary>
    /// Scale tween time is the remaining scale distance times SCALE_SPEED, so a full 0.85 to 1 grow
    /// takes 0.15 * 0.3 = 0.045 s.
    /// </summary>
    const float JUMP_TIME = 0.75f;
    const float SCALE_SPEED = 0.3f;

    private GameObject _parent;
    private MatchManager _matchManager;
    public RawImage AImage;

    public GameObject Obj;
    EventTrigger _eventTrigger;

    Dictionary<string, Transform> _mIcons;
    public Transform MapNode;
    /// <summary>
    /// True only between a qualifying pointer enter and the next exit or click; while it is set,
    /// the player's own cursor is held in the two fields below.
    /// </summary>
    bool _bIsJumpCursor;
    bool _bCustomCursor;
    string _customCursorName;

    public GameObject JumpObject;

    Camera _SuperCamera;
    Camera _SuperCameraBig;
    Vector3 _visiblePosition;
    Vector3 _notVisiblePosition;
    RectTransform _rectTransform;

    MatchBoard _board;
    BoardPos _bigCameraCenter;
    float _bigCameraSize;
    int _width_in_cells;
    int _height_in_cells;
    int _baseSizeInCells;
    private Button map_button;
    
    /// <summary>
    /// Area ids known to be unlocked; the value is always true, so only key presence matters.
    /// </summary>
    Dictionary<int, bool> _openedAreas;

    private ArrowScript _arrow;
    bool _minimapShowing = true;

    private void Awake()
    {        
        _SuperCamera = GameObject.FindGameObjectWithTag("SuperMapCamera").GetComponent<Camera>();
        _SuperCameraBig = GameObject.FindGameObjectWithTag("SuperMapCameraBig").GetComponent<Camera>();
        _SuperCameraBig.enabled = false;
        
        _parent = gameObject.transform.parent.gameObject;

        // Each subscription here is removed again in OnDestroy.
        EventManager.OnAreaUnlockedEvent += OnAreaUnlocked;
        _openedAreas = new Dictionary<int, bool>();

        _rectTransform = Obj.GetComponent<RectTransform>();

        _bIsJumpCursor = false;
        _bCustomCursor = false;
        _customCursorName = "";

        _mIcons = new Dictionary<string, Transform>();

        _minimapShowing = true;


        EventManager.OnChestKeyUsedEvent += OnChestKeyUsed;
        EventManager.OnObstacleWasUnlockedEvent += OnObstacleWasUnlocked;
        EventManager.OnResourceVeinDepleted += OnResourceVeinDepleted;

        InitTriggers();

        // The widget starts shrunk and only reaches MAX_SCALE while hovered.
        _parent.transform.localScale = new Vector3(MIN_SCALE, MIN_SCALE, 1f);
    }

    IEnumerator Start()
    {
        
        // Polls once per frame until a MatchManager exists in the scene.
        while (_matchManager == null)
        {
            yield return null;
            _matchManager = FindObjectOfType<MatchManager>();
        }
        _visiblePosition = _rectTransform.anchoredPosition3D;
        _notVisiblePosition = _visiblePosition;
        // The hidden position keeps the visible y and z but moves x to -185.
        _notVisiblePosition.x = -185f;
        TryInit();
    }

    private void TryInit()
    {
        if (Singleton<GameManager>.Instance.Player.MatchBoardData != null &&
            Singleton<GameManager>.Instance.Player.MatchBoardData.Initialized &&
            _matchManager.GetGameBoard() != null)
        {
            InitMiniMap();
            InitPart2();
        }
        else
        {
            // Retries every 0.1 s until board data is initialized and the board exists; Invoke
            // finds the method by its name, so renaming TryInit breaks the retry.
            Invoke("TryInit", 0.1f);
        }
    }

    private void InitMiniMap()
    {
        // Sentinel bounds; with no areas they stay as they are, the width becomes negative and
        // only the clamps in InitPart2 decide the camera size.
        int minX = 9999;
        int maxX = 0;
        int minY = 9999;
        int maxY = 0;

        foreach (KeyValuePair<int, FieldAreaData> itr in Singleton<GameManager>.Instance.Player.MatchBoardData.AreaData)
        {
            int minAreaX = itr.Value.BoundRectTL.x;
            int minAreaY = itr.Value.BoundRectTL.y;
            int maxAreaX = itr.Value.BoundRectRB.x;
            int maxAreaY = itr.Value.BoundRectRB.y;

            if (minAreaX < minX)
                minX = minAreaX;
            if (maxAreaX > maxX)
                maxX = maxAreaX;
            if (minAreaY < minY)
                minY = minAreaY;
            if (maxAreaY > maxY)
                maxY = maxAreaY;
        }

        // Integer division rounds down: x bounds 2 and 41 give centre 21 and width 39.
        _bigCameraCenter.x = (minX + maxX) / 2;
        _bigCameraCenter.y = (minY + maxY) / 2;
        _width_in_cells = maxX - minX;
        _height_in_cells = maxY - minY;

        _baseSizeInCells = Mathf.Max(_width_in_cells, _height_in_cells);
    }

    private void InitPart2()
    {
        _board = _matchManager.GetGameBoard();

        Vector3 camPos = _board.GetCell(_bigCameraCenter).transform.position;
        // Places the camera in front of the board along z.
        camPos.z = -5f;
        _SuperCameraBig.transform.position = camPos;

        // Half a world unit per cell of the larger side, so 100 cells give 50, while 40 cells give
        // 20, which the later Max raises to 30.
        _bigCameraSize = CAMERA_SIZE_PER_CELL * _baseSizeInCells;
        if (_bigCameraSize < MIN_CAMERA_SIZE)
            _bigCameraSize = MIN_CAMERA_SIZE;

        _SuperCameraBig.orthographicSize = Mathf.Max(30, _bigCameraSize);
        
        // Area 0 and the active area always count as opened, even if no unlock event arrived.
        if (!_openedAreas.ContainsKey(0))
        {
            _openedAreas.Add(0, true);
        }
        int currentArea = Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveArea;
        if (!_openedAreas.ContainsKey(currentArea))
        {
            _openedAreas.Add(currentArea, true);
        }

        foreach (var itr in _openedAreas)
        {
            int areaId = itr.Key;
            Singleton<GameManager>.Instance.Player.MatchBoardData.AreaData.ContainsKey(areaId);
        }
    }

    void OnDestroy()
    {
        EventManager.OnAreaUnlockedEvent -= OnAreaUnlocked;
        EventManager.OnChestKeyUsedEvent -= OnChestKeyUsed;
        EventManager.OnObstacleWasUnlockedEvent -= OnObstacleWasUnlocked;
        EventManager.OnResourceVeinDepleted -= OnResourceVeinDepleted;
    }

    public void InitTriggers()
    {
        _eventTrigger = gameObject.AddComponent<EventTrigger>();
        // Falls back to an EventTrigger already on the object if AddComponent returns none.
        if (!_eventTrigger)
        {
            _eventTrigger = transform.GetComponent<EventTrigger>();
        }
        if (_eventTrigger.triggers == null)
        {
            _eventTrigger.triggers = new List<EventTrigger.Entry>();
        }

        AddEventTrigger(OnEnterSelector, EventTriggerType.PointerEnter);
        AddEventTrigger(OnExitSelector, EventTriggerType.PointerExit);
        AddEventTrigger(OnDownSelector, EventTriggerType.PointerDown);
    }

    private void AddEventTrigger(UnityEngine.Events.UnityAction<BaseEventData> action, EventTriggerType triggerType)
    {
        EventTrigger.TriggerEvent trigger = new EventTrigger.TriggerEvent();
        // Each entry wraps the handler in its own TriggerEvent, so every InitTriggers call appends
        // another three entries.
        trigger.AddListener((eventData) => action.Invoke(eventData));

        EventTrigger.Entry entry = new EventTrigger.Entry { callback = trigger, eventID = triggerType };
        _eventTrigger.triggers.Add(entry);
    }

    private void OnEnterSelector(BaseEventData beventData)
    {
        // Hover is ignored while disabled, time-stopped or hidden; exit has no such guards, so the
        // shrink and cursor restore still run.
        if (!base.enabled
            || Singleton<GameManager>.Instance.Player.TimeStop
            || !_minimapShowing)
            return;

        LeanTween.cancel(_parent);
        LeanTween.scale(_parent, new Vector3(MAX_SCALE, MAX_SCALE, 1), (1 - _parent.transform.localScale.x) * SCALE_SPEED);

        SetJumpCursor();
    }

    private void OnExitSelector(BaseEventData beventData)
    {
        if (!base.enabled)
            return;

        LeanTween.cancel(_parent);
        LeanTween.scale(_parent, new Vector3(MIN_SCALE, MIN_SCALE, 1), (_parent.transform.localScale.x - MIN_SCALE) * SCALE_SPEED);

        ReleaseJumpCursor();
    }

    private void OnDownSelector(BaseEventData beventData)
    {
        // A click needs a prior qualifying hover, because only that sets _bIsJumpCursor.
        if (!base.enabled || !_minimapShowing || !_bIsJumpCursor)
            return;

        // Switches rendering from the small map camera to the big one for the window.
        _SuperCamera.enabled = false;
        _SuperCameraBig.enabled = true;

        // On level five, clicking also closes tutorial 35 and hides the golden arrow.
        if (Singleton<GameManager>.Instance.Player.CurrentLevelNumber == Consts.FIVE)
        {
            EventData eventData1 = new EventData("OnTutorialCloseNeededEvent");
            eventData1.Data["id"] = TutorialConsts.TUTORIAL_35;
            Singleton<GameManager>.Instance.EventManager.CallOnTutorialCloseNeededEvent(eventData1);


            EventData eventData = new EventData("OnHideGoldenArrow");
            eventData.Data["hide"] = true;
            Singleton<GameManager>.Instance.EventManager.CallOnHideGoldenArrow(eventData);
        }

        EventData eventData2 = new EventData("OnOpenFormNeededEvent");
        eventData2.Data["form"] = UIConsts.FORM_ID.SUPER_MAP_WINDOW;
        eventData2.Data["_bigCameraCenter"] = _bigCameraCenter;
        eventData2.Data["_board"] = _board;
        // Passes the dictionary instance itself, so areas added later by OnAreaUnlocked are
        // visible to the window.
        eventData2.Data["_openedAreas"] = _openedAreas;
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eventData2);

        // After opening the window the widget shrinks back and the player's cursor is restored, as
        // on exit.
        LeanTween.cancel(_parent);
        LeanTween.scale(_parent, new Vector3(MIN_SCALE, MIN_SCALE, 1), (_parent.transform.localScale.x - MIN_SCALE) * SCALE_SPEED);
        ReleaseJumpCursor();
        
    }

    /// <summary>
    /// Unparents each icon before Destroy, since Destroy takes effect only at the end of the frame.
    /// </summary>
    private void ClearIcons()
    {
        foreach (var c in _mIcons)
        {
            c.Value.SetParent(null);
            Destroy(c.Value.gameObject);
        }
        _mIcons.Clear();
    }

    private  void SetJumpCursor()
    {
        // Guarded so repeated enters do not overwrite the saved cursor with the zoom cursor.
        if (!_bIsJumpCursor)
        {
            _bIsJumpCursor = true;
            _bCustomCursor = Singleton<GameManager>.Instance.Player.CustomCursor;
            _customCursorName = Singleton<GameManager>.Instance.Player.CustomCursorName;
            Singleton<GameManager>.Instance.Player.CustomCursorName = "custom_cursor_zoom";
            Singleton<GameManager>.Instance.Player.CustomCursor = true;
        }
    }

    private void ReleaseJumpCursor()
    {
        if (_bIsJumpCursor)
        {
            _bIsJumpCursor = false;
            // Restores exactly what SetJumpCursor saved; without a prior SetJumpCursor nothing
            // changes.
            Singleton<GameManager>.Instance.Player.CustomCursorName = _customCursorName;
            Singleton<GameManager>.Instance.Player.CustomCursor = _bCustomCursor;
        }
    }

    public void BoardUIResponderHide()
    {                
        // Blocks hover and click, and cancels any tween so the snap to minimum scale is not
        // undone.
        _minimapShowing = false;
        LeanTween.cancel(_parent);
        _parent.transform.localScale = new Vector3(MIN_SCALE, MIN_SCALE, 1);
    }

    public void BoardUIResponderShow()
    {                
        _minimapShowing = true;        
    }

    private void OnChestKeyUsed(EventData e)
    {
    }

    private void OnObstacleWasUnlocked(EventData e)
    {
    }

    private void OnResourceVeinDepleted(EventData e)
    {
    }

    bool IsOpenedArea(int id)
    {
        return _openedAreas.ContainsKey(id);
    }

    private void OnAreaUnlocked(EventData e)
    {
        int area = (int)e.Data["area"];
        // Ids missing from AreaData are ignored; duplicates are skipped by the key check below.
        if (!Singleton<GameManager>.Instance.Player.MatchBoardData.AreaData.ContainsKey(area))
            return;

        FieldAreaData areaData = Singleton<GameManager>.Instance.Player.MatchBoardData.AreaData[area];

        if (!_openedAreas.ContainsKey(area))
        {
            _openedAreas.Add(area, true);
        }
    }

    private void AttachIconToBoard(string id, GameObject prefab, BoardPos boardPos, float dx=0f, float dy=0f)
    {
        // An id already present is left untouched; a new icon is parented beside the cell and
        // offset by dx and dy.
        if (!_mIcons.ContainsKey(id))
        {
            Transform t = Instantiate(prefab).transform;
            Cell cell = _board.GetCell(boardPos);
            t.SetParent(cell.transform.parent, false);
            Vector3 pos = cell.transform.position;
            pos.x += dx;
            pos.y += dy;
            t.localPosition = pos;
            _mIcons[id] = t;
        }
    }

    private void DetachIconFromBoard(string id)
    {
        if (_mIcons.ContainsKey(id))
        {
            Transform t = _mIcons[id];
            _mIcons.Remove(id);
            // Removing the id first lets the same id be attached again before the object is
            // destroyed.
            Destroy(t.gameObject, 0);
        }
    }

}
