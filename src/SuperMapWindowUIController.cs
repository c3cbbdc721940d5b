/*
 * Runs a full-screen map window that fades in, lets the player tap a point on a map image to
 * choose a board cell, asks for confirmation and then jumps the board camera there. Start
 * initialises the base controller, adds a PointerDown trigger that routes taps to OnDownSelector,
 * and deactivates the object. OpenForm caches scene objects and the board on its first call,
 * recomputes the tap scale and jump permission on every call, and fades the canvas group in. Hide
 * swaps cameras back, fires the hide event and fades out, and HideReal finishes by deactivating
 * the window. A chosen tap closes the map before the confirmation dialog opens, and MoveToPos runs
 * only from that dialog's yes callback.
 */
using UnityEngine;
using LevelMap;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using Common.Ads;

public class SuperMapWindowUIController : BaseUIController
{
    /// <summary>
    /// Duration in seconds of both the fade-in tween in OpenForm and the fade-out tween in Hide.
    /// </summary>
    const float SHOW_HIDE_TIME = 0.5f;
    /// <summary>
    /// Divided by the big camera's orthographic size to get map-image pixels per board cell, so an
    /// orthographic size of 5 gives 77 pixels per cell.
    /// </summary>
    const float PIXELS_PER_CELL_WITH_CAMERA_1 = 385f;

    CanvasGroup _canvasGroup;
    SuperMapFon _inner;
    Camera _SuperCamera;
    Camera _SuperCameraBig;
    EventTrigger _eventTrigger;
    Camera _UICamera;
    /// <summary>
    /// Board position shown at the centre of the map image; OnDownSelector adds tap offsets to it.
    /// It is read from the event only on the first OpenForm.
    /// </summary>
    BoardPos _bigCameraCenter;
    float _pixels_per_cell;
    MatchBoard _board;
    int _currentArea;
    Dictionary<int, bool> _openedAreas;
    /// <summary>
    /// Copied from Player.Sunburst on each open; when false, taps only raise the cannot-jump event.
    /// </summary>
    bool canJump;

    protected override void Awake()
    {
        base.Awake();
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    public override bool OpenForm(EventData e)
    {
        // Stops player time while the map is open; Hide clears it again.
        Singleton<GameManager>.Instance.Player.TimeStop = true;
        _isHiding = false;

        // These lookups run only once, so _bigCameraCenter and _board come from the first open's
        // event data and are reused on every later open.
        if (_canvasGroup == null)
        {
            GameObject objInner = transform.Find("SuperMapFon").gameObject;
            _canvasGroup = objInner.GetComponent<CanvasGroup>();
            _inner = objInner.GetComponent<SuperMapFon>();
            _SuperCamera = GameObject.FindGameObjectWithTag("SuperMapCamera").GetComponent<Camera>();
            _SuperCameraBig = GameObject.FindGameObjectWithTag("SuperMapCameraBig").GetComponent<Camera>();
            _bigCameraCenter = (BoardPos)e.Data["_bigCameraCenter"];
            _board = (MatchBoard)e.Data["_board"];
        }
        _currentArea = Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveArea;
        // Recomputed on each open, so a change to the big camera's orthographic size between opens
        // is reflected in tap mapping.
        _pixels_per_cell = PIXELS_PER_CELL_WITH_CAMERA_1 / _SuperCameraBig.orthographicSize;
        _openedAreas = (Dictionary<int, bool>)e.Data["_openedAreas"];
        _board.MapOpened();
        _inner.UpdateStatsList();
        canJump = Singleton<GameManager>.Instance.Player.Sunburst;

        // Alpha is reset to zero before the tween so every open fades in from invisible; the
        // tutorial 36 check runs only after the fade ends.
        _canvasGroup.alpha = 0f;
        LeanTween.value(_canvasGroup.gameObject, 0, 1f, SHOW_HIDE_TIME).
            setOnUpdate((float val) => {
                _canvasGroup.alpha = val;
            }).setOnComplete(() =>
            {
                TryToShowTutor36();
            });
        return true;
    }

    /// <summary>
    /// Pausing sets timeScale to the smallest positive float instead of zero, which nearly stops
    /// scaled time; unpausing restores normal speed.
    /// </summary>
    void PauseTheGame(bool pause)
    {
        if (pause)
        {
            Time.timeScale = Mathf.Epsilon;
        }
        else
        {
            Time.timeScale = 1;
        }
    }

    void TurnOffSuperCameraBig()
    {
        _SuperCameraBig.enabled = false;
    }

    public void TurnOnSuperCameraBig()
    {
        if (_SuperCameraBig != null)
        {
            _SuperCameraBig.enabled = true;
        }
    }

    /// <summary>
    /// Ignores every camera except the big one; for that camera it turns rendering off, the
    /// counterpart of TurnOnSuperCameraBig.
    /// </summary>
    public void MyPostRender(Camera cam)
    {
        if (cam == _SuperCameraBig)
        {
            TurnOffSuperCameraBig();
        }
    }  

    public void ButtonCloseOnClick()
    {
        // Prevents a second close while the fade-out started by Hide is still running.
        if (_isHiding)
            return;

        TryToHideTutor36();
        Hide();
    }

    /// <summary>
    /// The UI camera is fetched here because OnDownSelector needs it to convert screen taps; the
    /// trigger is added once, then the window starts hidden.
    /// </summary>
    void Start()
    {
        ReInit();

        _UICamera = Singleton<GameManager>.Instance.GameFlow.GetUICamera();
        InitTriggers();
        gameObject.SetActive(false);
    }

    public override void Show()
    {
        // Shows instantly at the stop position without the fade used by OpenForm.
        Reset();
        myRect.anchoredPosition3D = UIConsts.STOP_POSITION;

        _isHiding = false;
        Active = true;
        OnShowed();
    }
    public override void Hide()
    {
        // Restores the small map camera and player time and raises the hide event at once, before
        // the fade; the window is deactivated only when the fade completes.
        _SuperCameraBig.enabled = false;
        _SuperCamera.enabled = true;
        Singleton<GameManager>.Instance.Player.TimeStop = false;
        _isHiding = true;
        EventData data = new EventData(UIConsts.EVENTS.ON_HIDE_WINDOW_EVENT);
        data.Data[UIConsts.DATA.FORM] = FormID;
        Singleton<GameManager>.Instance.EventManager.CallOnHideWindowEvent(data);
        // Fades from the current alpha, so hiding during a fade-in continues from where it is
        // without jumping.
        LeanTween.value(_canvasGroup.gameObject, _canvasGroup.alpha, 0f, SHOW_HIDE_TIME).
            setOnUpdate((float val) => {
                _canvasGroup.alpha = val;
            }).setOnComplete(() =>
            {
                HideReal();
            });
    }
    void HideReal()
    {
        // Parks the window at the start position before deactivating it, matching the
        // STOP_POSITION used by Show.
        myRect.anchoredPosition3D = UIConsts.START_POSITION;

        gameObject.SetActive(false);
        Active = false;
        _isHiding = false;
        OnHided();
    }

    void InitTriggers()
    {
        // If AddComponent yields no component, an existing EventTrigger on the object is used
        // instead.
        _eventTrigger = gameObject.AddComponent<EventTrigger>();
        if (!_eventTrigger)
            _eventTrigger = transform.GetComponent<EventTrigger>();

        // The trigger list must exist before AddEventTrigger appends to it.
        if (_eventTrigger.triggers == null)
        {
            _eventTrigger.triggers = new List<EventTrigger.Entry>();
        }

        AddEventTrigger(OnDownSelector, EventTriggerType.PointerDown);
    }

    void AddEventTrigger(UnityEngine.Events.UnityAction<BaseEventData> action, EventTriggerType triggerType)
    {
        EventTrigger.TriggerEvent trigger = new EventTrigger.TriggerEvent();
        trigger.AddListener((eventData) => action(eventData));

        EventTrigger.Entry entry = new EventTrigger.Entry
        {
            callback = trigger,
            eventID = triggerType
        };
        _eventTrigger.triggers.Add(entry);
    }

    void OnDownSelector(BaseEventData beventData)
    {
        // The cannot-jump notification is raised before the enabled and hiding checks, so it fires
        // even while the window is fading out.
        if (!canJump)
        {
            Singleton<GameManager>.Instance.EventManager.CallOnCantActivateMapJump(null);
        }

        if (!this.enabled || _isHiding || !canJump)
            return;

        Vector3 screenPos = Input.mousePosition;
        Vector2 localPos;

        // This converts the mouse position into the map image's local space using the UI camera; a
        // false result means no local point could be computed, while the bounds are checked
        // separately below.
        bool is_near = RectTransformUtility.ScreenPointToLocalPointInRectangle(_inner.AImage.rectTransform, screenPos, _UICamera, out localPos);

        if (!is_near)
            return;

        int cell_x = (int)localPos.x;
        int cell_y = (int)localPos.y;

        // Taps more than 512 local units from the image pivot on either axis are ignored.
        if (cell_x < -512 || cell_x > 512 || cell_y < -512 || cell_y > 512)
            return;

        // Local offsets are scaled to cells and added to the centre; y is negated so that upward
        // taps reduce the row. With 77 pixels per cell, centre (100,50) and local (154,77): x =
        // 2+100 = 102, y = -1+50 = 49. The int cast truncates the sum.
        int x = (int)(cell_x / _pixels_per_cell + _bigCameraCenter.x);
        int y = (int)(-cell_y / _pixels_per_cell + _bigCameraCenter.y);

        BoardPos jumpedPos = new BoardPos(x, y);
        // The raw position is first adjusted to an existing cell, then resolved to the nearest
        // valid cell; a null result leaves the map open and does nothing.
        jumpedPos = _board.GetExistantCells(jumpedPos);
        Cell cell = _board.FindTheNearesValidCell(_board.GetCell(jumpedPos));
        if (cell == null)
            return;

        // The map closes before the dialog opens, so answering no simply leaves the player on the
        // board.
        Hide();

        BoardPos cPos = cell.BoardPos;

        EventData data = new EventData(UIConsts.EVENTS.ON_OPEN_FORM_NEEDED_EVENT);
        data.Data[UIConsts.DATA.FORM] = UIConsts.FORM_ID.CONFIRM_WINDOW;
        data.Data["type"] = "confirmation_dialog";
        // The first confirmation shows the Tutorial_jump text and marks that tutorial shown; every
        // later one uses Tutorial_jump2.
        if (Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed(TutorialConsts.TUTORIAL_JUMP))
        {            
            data.Data["parameter"] = Localer.GetText("Tutorial_jump2");
        }
        else
        {
            Singleton<GameManager>.Instance.Settings.User.SetTutorialShowed(TutorialConsts.TUTORIAL_JUMP);
            data.Data["parameter"] = Localer.GetText("Tutorial_jump");
        }
        // The cell and its position are captured here, so the yes callback jumps to the cell
        // chosen at tap time.
        data.Data["callbackYes"] = new UnityEngine.Events.UnityAction(() =>
        {
            MoveToPos(cPos, cell);
        });
        data.Data["callbackNo"] = new UnityEngine.Events.UnityAction(() =>
        {
        });
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(data);
    }

    /// <summary>
    /// Moves the camera to the target with zoom, counts the jump, puts the board into its
    /// moving-to-new-board state, raises the map-move event, and adds one to the jump daily quest.
    /// </summary>
    void MoveToPos(BoardPos pos, Cell nearestCell)
    {
        _board.MoveCameraToPosWithZoom(pos, true);
        _board.MatchBoardData.JumpUsed++;

        MusicManager.playSound("jump");

        _board.SetBoardValue(BoardValueType.BVT_MovingToNewBoard);
        EventData data = new EventData(UIConsts.EVENTS.ON_MAP_MOVE_EVENT);
        Singleton<GameManager>.Instance.EventManager.CallOnMapMoveEvent(data);

        // Tutorial 20 is scheduled two seconds after the jump, only while it has not been shown
        // yet.
        if (!Singleton<GameManager>.Instance.Player.IsTutorialShowed(TutorialConsts.TUTORIAL_20))
        {
            LeanTween.delayedCall(2f, () =>
            {
                _board.PlayTutor20(nearestCell);
            });
        }
        // On level three, once tutorial 23 has been shown, a jump requests that it be closed.
        if (Singleton<GameManager>.Instance.Player.CurrentLevelNumber == Consts.THREE && Singleton<GameManager>.Instance.Player.IsTutorialShowed(TutorialConsts.TUTORIAL_23))
        {
            EventData data2 = new EventData(UIConsts.EVENTS.ON_TUTORIAL_CLOSE_NEEDED_EVENT);
            data2.Data[UIConsts.DATA.ID] = TutorialConsts.TUTORIAL_23;
            Singleton<GameManager>.Instance.EventManager.CallOnTutorialCloseNeededEvent(data2);
        }

        DailyQuestManager.OnDailyQuestEvent(DailyQuestType.Jump_X_Times, 1);
    }
    
    void TryToShowTutor36()
    {
        // Tutorial 36 is requested only on level five, after tutorial 35 and before 36 has been
        // shown; it targets the required caption with a fixed offset inside the bonus goal text's
        // grandparent.
        if (Singleton<GameManager>.Instance.Player.CurrentLevelNumber == Consts.FIVE && Singleton<GameManager>.Instance.Player.IsTutorialShowed(TutorialConsts.TUTORIAL_35) && !Singleton<GameManager>.Instance.Player.IsTutorialShowed(TutorialConsts.TUTORIAL_36))
        {
            EventData data = new EventData(UIConsts.EVENTS.ON_TUTORIAL_NEEDED_EVENT);
            data.Data[UIConsts.DATA.ID] = TutorialConsts.TUTORIAL_36;
            data.Data["obj"] = _inner.RequiredCaption.gameObject;
            data.Data[UIConsts.DATA.OFFSET] = new Vector2(50f, -15f);
            data.Data[UIConsts.DATA.PARENT] = _inner.BonusGoalText.transform.parent.parent;
            Singleton<GameManager>.Instance.EventManager.CallOnTutorialNeededEvent(data);
        }
    }

    void TryToHideTutor36()
    {
        // Uses the same level and tutorial 35 conditions as the show check, but closes tutorial 36
        // only once it is marked shown.
        if (Singleton<GameManager>.Instance.Player.CurrentLevelNumber == Consts.FIVE && Singleton<GameManager>.Instance.Player.IsTutorialShowed(TutorialConsts.TUTORIAL_35) && Singleton<GameManager>.Instance.Player.IsTutorialShowed(TutorialConsts.TUTORIAL_36))
        {
            EventData data = new EventData(UIConsts.EVENTS.ON_TUTORIAL_CLOSE_NEEDED_EVENT);
            data.Data[UIConsts.DATA.ID] = TutorialConsts.TUTORIAL_36;
            Singleton<GameManager>.Instance.EventManager.CallOnTutorialCloseNeededEvent(data);
        }
    }
}
