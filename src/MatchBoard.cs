/*
 * Runs one match-three level board. Init reads level properties from the tile map, seeds chips and
 * per-area bounds, places the camera and notifies the registered strategies, and UnInit undoes
 * that setup. Each frame, Update tracks the hovered cell, runs Refresh when one was requested, and
 * advances MatchCore, the strategies and the queued actions; SwapCell, SetSelectCell and the
 * camera moves feed that loop. Most scans use ActiveRect, the window of board cells around the
 * screen centre. Level progress lives in the player-owned MatchBoardData, reached through the
 * GameManager singleton. Strategies learn of every board event through SetBoardValue, and
 * visibility passes move cells onto map layers and fire tutorial and bonus events.
 */
using System.Collections.Generic;
using UnityEngine;

public class MatchBoard : ZActionWorker
{
    /// <summary>
    /// Half the width and height, in board cells, of the active window around a centre point. Init
    /// sets it from the screen aspect ratio in CalculateHalfAreaSize, and GetRectForArea and
    /// RecalcActiveArea multiply it by ActiveRectExtender.
    /// </summary>
    public Vector2 halfAreSize;
    /// <summary>
    /// Default duration in seconds of an animated camera move, used as the moveTime default of both
    /// camera-move methods.
    /// </summary>
    public const float BOARD_MOVE_TIME = 1f;
    private Camera _camera = null;
    private Cell _selCell = null;
    /// <summary>
    /// Board position of the first cell in the last accepted swap. Refresh passes it to OnMatch as
    /// the last cell, so strategies can tell where the player's match started.
    /// </summary>
    private BoardPos _lastSelCel;
    /// <summary>
    /// The running selection highlight action. It is completed and dropped whenever the selection
    /// changes or a swap is accepted, so at most one highlight runs at a time.
    /// </summary>
    private ZAction _selectAction = null;

    /// <summary>
    /// Counts match rounds since the last settle. OnMatch raises it and picks a sound from it, and
    /// Refresh reports cascade events from it and resets it to zero once nothing is falling.
    /// </summary>
    private int _cascadeCounter = 0;
    
    [HideInInspector]
    public bool DoNotUpdate = false;

    /// <summary>
    /// Set by SetMustRefresh and never cleared here. Update also needs RefreshType to be other than
    /// RT_None, and Refresh resets RefreshType, so each new refresh still needs another
    /// SetMustRefresh call.
    /// </summary>
    private bool _mustRefresh = false;

    [HideInInspector]
    public GameBoardState BoardState = GameBoardState.GBS_StartLevelAnimation;

    public Vector2 BoardSize { get; private set; }
    private List<IBoardStrategy> _strategiesList;
    /// <summary>
    /// The finish command stored by FinishLevel. Refresh passes it back to FinishLevel once the
    /// board is in GBS_BlowingAllBeforeFinish and no bombs or amphoras remain.
    /// </summary>
    private BoardValueType _finishBoardCommand = BoardValueType.BVT_AllLevelStuffCleared;

    [HideInInspector]
    public int RemovedChipsCount = 0;

    [HideInInspector]
    public MatchStrategy MatchCore = null;

    [HideInInspector]
    public bool MousePressed = false;

    [HideInInspector]
    public RefreshType RefreshType = RefreshType.RT_None;

    [HideInInspector]
    public Vector3 MousePos;

    private Canvas _canvas = null;
    private RectTransform _canvasRect;

    [HideInInspector]
    public X_UniTMX.Map MapData = null;

    [HideInInspector]
    public List<Cell> JustSwapedCells = null;

    private int _prevFallCount = 0;

    [HideInInspector]
    public bool MatchHandled = false;

    [HideInInspector]
    public bool ClearSwappedCells = false;

    /// <summary>
    /// Scale applied to _halfAreSize when the active window is computed. It stays 1 normally and is
    /// 1.2 while the zoom-in tween of MoveCameraToPosWithZoom runs, so the scanned window grows by
    /// a fifth.
    /// </summary>
    [HideInInspector]
    public float ActiveRectExtender = 1f;

    [HideInInspector]
    public BoardMouseStateBase MouseState = null;

    [HideInInspector]
    public BoardPauseType PauseType = BoardPauseType.BPT_None;

    /// <summary>
    /// Forwards to the player's MatchBoardData on the GameManager singleton, so every read and
    /// write here changes that shared object rather than a field of the board.
    /// </summary>
    public MatchBoardData MatchBoardData
    {
        get { return Singleton<GameManager>.Instance.Player.MatchBoardData; }
        set { Singleton<GameManager>.Instance.Player.MatchBoardData = value; }
    }

    [HideInInspector]
    public Vector4 ActiveRect = Vector4.zero;

    [HideInInspector]
    public Cell CellOnMouse = null;

    [HideInInspector]
    private long _movesCounter_37 = -3;
    [HideInInspector]
    private ArrowScript _arrow_tutor_37;

    [HideInInspector]
    public GameObject EffectsContainer = null;

    [HideInInspector]
    public GameData.PowerUpType ActivePowerUp = GameData.PowerUpType.None;

    /// <summary>
    /// Keeps cell animations updating in Update for one more frame after ActivePowerUp returns to
    /// None.
    /// </summary>
    bool _trembleActivated = false;

    [HideInInspector]
    public MatchCameraZoomer Zoommer;

    [HideInInspector]
    public List<GameData.PowerUpType> activePowerUps = new List<GameData.PowerUpType>();

    [HideInInspector]
    public bool IsPowerupDragging = false;

    [HideInInspector]
    public ZActionWorker PowerUpWorker = null;

    [HideInInspector]
    public MatchBoardShaker BoardShaker;

    [HideInInspector]
    public List<Cell> itemsInRock = new List<Cell>();

    [HideInInspector]
    public int Timer = 0;

    [HideInInspector]
    public string BonusGoal;

    [HideInInspector]
    public string BonusGoalText;

    [HideInInspector]
    public int allLevelCells = 0;

    /// <summary>
    /// Set once the visible-cell count for AreaIndex -2 passes five, so the HiddenArea bonus event
    /// fires only once per board.
    /// </summary>
    bool hiddenarea = false;

    [HideInInspector]
    public bool entiremap = false;

    int hiddenAreaCells = 0;

    [HideInInspector]
    public int Difficulty;

    /// <summary>
    /// Property wrapper over the public halfAreSize field. The rect and camera-offset code reads
    /// the size through it.
    /// </summary>
    public Vector2 _halfAreSize
    {
        get { return halfAreSize; }
        set { halfAreSize = value; }
    }

    public MatchBoard()
    {
        // Goes through the MatchBoardData property, so constructing a board replaces the player's
        // shared board data with a fresh instance.
        MatchBoardData = new MatchBoardData();
        MatchCore = new MatchStrategy();
        _selCell = null;
        _cascadeCounter = 0;

        RefreshType = RefreshType.RT_None;

        _strategiesList = new List<IBoardStrategy>();

        BoardState = GameBoardState.GBS_StartLevelAnimation;

        JustSwapedCells = new List<Cell>();
        MouseState = new BoardMouseMatchingState(this);
        PauseType = BoardPauseType.BPT_None;
        MousePressed = false;

        // Parent object for board effects and icons. UnInit destroys it, so objects parented under
        // it go with it.
        EffectsContainer = new GameObject();
        EffectsContainer.name = "BoardEffectsAndIcons";

        PowerUpWorker = new ZActionWorker();

        MatchHandled = false;
    }

    public Camera GetCamera()
    {
        return _camera;
    }

    public void AddScorePoints(Cell cell, int points, bool useOffset = false)
    {
        // Converts the cell's world position into canvas units around the pivot and truncates it
        // to ints. The score popup event can then be placed in UI space.
        Vector3 position = cell.transform.position;
        position = ConvertPositionFromLocalToScreenSpace(position);

        EventData data = new EventData("OnAddScorePoints");
        data.Data["x"] = (int)position.x;
        data.Data["y"] = (int)position.y;
        data.Data["points"] = points;
        data.Data["useOffset"] = useOffset;
        Singleton<GameManager>.Instance.EventManager.CallOnAddScorePoints(data);
    }

    private void InitChipForChallenge(Cell cell)
    {
        // In challenge levels, a chip whose type equals ChipAvailableValue is set to -1 instead of
        // being seeded with a falling chip as normal levels are.
        if (cell != null && cell.ChipType == MatchConsts.ChipAvailableValue)
        {
            cell.ChipType = -1;
        }
    }

    public void BlowSpecialChip(Cell bomb)
    {
        // Clears the special-checked attribute so the bomb can be handled again, queues it once in
        // JustSwapedCells, drops any selection and requests a normal refresh for the next Update.
        bomb.ChipAttributes.RemAttr(CellAttribute.CA_SpecialChecked);
        if (!JustSwapedCells.Contains(bomb))
        {
            JustSwapedCells.Add(bomb);
        }
        SetSelectCell(null);
        SetMustRefresh(RefreshType.RT_Normal);
    }

    public void Init(X_UniTMX.Map mapData, Camera camera, Canvas canvas, LevelType levelType, MatchCameraZoomer zoomer)
    {
        // Half-area size must be set before any rect or camera work below, because
        // RecalcActiveArea and the camera offsets read it.
        halfAreSize = CalculateHalfAreaSize();

        Zoommer = zoomer;

        DoNotUpdate = false;

        _prevFallCount = 0;

        _camera = camera;
        _canvas = canvas;

        // The canvas RectTransform is cached for ConvertPositionFromLocalToScreenSpace, which
        // needs its size and pivot for every score popup.
        _canvasRect = _canvas.GetComponent<RectTransform>();

        MapData = mapData;
        BoardSize = new Vector2(MapData.Width, MapData.Height);

        MatchBoardData.InitData(MapData.GetPropertyAsInt("scores"));

        BonusGoal = mapData.GetPropertyAsString("BonusGoal");

        Difficulty = mapData.GetPropertyAsInt("Difficulty");

        Timer = 0;
        // Only the second and third colon-separated fields are read, as minutes and seconds:
        // "0:2:30" gives 2*60+30 = 150 seconds. A value with fewer than three fields throws
        // IndexOutOfRangeException, and a non-number field makes int.Parse throw.
        string[] timerInfo = mapData.GetPropertyAsString("Timer").Split(':');
        Timer = int.Parse(timerInfo[1]) * 60 + int.Parse(timerInfo[2]);

        Singleton<GameManager>.Instance.Player.SetNewTimer(Timer, this.Difficulty);

        Singleton<GameManager>.Instance.Player.ChronicleRunesOnlvl.Clear();
        Singleton<GameManager>.Instance.Player.ObstacleItems.Clear();

        Singleton<GameManager>.Instance.ServerStatistic.StartLevelSession();
        Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("levelname", MapData.MapObject.name);
        Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("levelnumber", Singleton<GameManager>.Instance.Player.CurrentLevelNumber.ToString());
        Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("iswin", "0");

        int mlimit = MapData.GetPropertyAsInt("moveslimit");

        // Move bonus is fixed at zero here, so MoveCount starts equal to the moveslimit property.
        int moveBonus = 0;

        MatchBoardData.MoveCount = mlimit + moveBonus;
        MatchBoardData.MovesLimit = mlimit;
        MatchBoardData.FewestMoves = MapData.GetPropertyAsInt("fewestmoves");

        EventData eventData = new EventData("OnChangeMovesEvent");
        // The moves event is forced. If a saved game exists for this level, it shows the saved
        // move count instead of the fresh limit.
        eventData.Data.Add("force", string.Empty);

        if ((Singleton<GameManager>.Instance.Player.IsCurrentLevelSaved()))
        {
            eventData.Data["count"] = Singleton<GameManager>.Instance.Player.SavedActiveLevelData.BoardData.MoveCount;
        }
        else
        {
            eventData.Data["count"] = MatchBoardData.MoveCount;
        }

        Singleton<GameManager>.Instance.EventManager.CallOnChangeMovesEvent(eventData);

        MatchBoardData.LevelType = levelType;

        // One pass over every map position: count cells for the map-explored percentage, seed
        // chips, then grow each area's bounding box.
        for (int y = 0; y < BoardSize.y; ++y)
        {
            for (int x = 0; x < BoardSize.x; ++x)
            {
                Cell cell = MapData.GetCell(x, y);

                if (cell != null)
                {
                    // Counts normal cells and cells with an edge object. SetCellVisible uses the
                    // same test when it counts visible cells, so the explored ratio can reach 100
                    // percent.
                    if (cell.CellType == CellType.CT_Normal || cell.EdgeGameObject != null)
                    {
                        allLevelCells++;
                    }
                }

                if (cell == null)
                {
                    continue;
                }

                if(levelType != LevelType.Challenge)
                {
                    MatchCore.InitChipAsFalling(this, cell);
                }
                else
                {
                    InitChipForChallenge(cell);
                }

                // Only cells with an area index of zero or more, holding a chip, a blocker or a
                // tile, shape an area. Each one widens the area's top-left and bottom-right
                // corners to include it and recomputes the centre, so the centre reflects all such
                // cells once the loop ends.
                if (cell.AreaIndex >= 0)
                {
                    if (cell.IsChip() || cell.IsBlocker() || cell.TileType != TileType.TT_None)
                    {
                        if (!MatchBoardData.AreaData.ContainsKey(cell.AreaIndex))
                        {
                            MatchBoardData.AreaData[cell.AreaIndex] = new FieldAreaData();
                        }
                        FieldAreaData area = MatchBoardData.AreaData[cell.AreaIndex];
                        area.Index = cell.AreaIndex;

                        area.BoundRectTL.x = Mathf.Min(cell.BoardPos.x, area.BoundRectTL.x);
                        area.BoundRectTL.y = Mathf.Min(cell.BoardPos.y, area.BoundRectTL.y);

                        area.BoundRectRB.x = Mathf.Max(cell.BoardPos.x, area.BoundRectRB.x);
                        area.BoundRectRB.y = Mathf.Max(cell.BoardPos.y, area.BoundRectRB.y);

                        area.CalcCenter();
                    }
                }
            }
        }

        // StartingPoint is read as "x,y", for example "12,7" becomes BoardPos(12,7).
        // Convert.ToInt32 throws on a non-numeric part.
        string position = mapData.GetPropertyAsString("StartingPoint");
        BoardPos pos = new BoardPos(0, 0);
        string[] sStartPos = position.Split(',');
        pos.x = System.Convert.ToInt32(sStartPos[0]);
        pos.y = System.Convert.ToInt32(sStartPos[1]);

        // A fresh level moves the camera instantly to the starting cell. A saved level only
        // recomputes the active window from the camera's current position.
        if (!Singleton<GameManager>.Instance.Player.IsCurrentLevelSaved())
        {
            MoveCameraToPos(pos, false, Vector3.zero);
        }
        else
        {
            RecalcActiveArea();
        }

        // Strategies are initialised only after the board data, areas and camera are in place, and
        // BVT_CheckLevel is sent after them so they can inspect the prepared board.
        foreach (IBoardStrategy strategy in _strategiesList)
        {
            strategy.OnInit(this);
        }

        SetBoardValue(BoardValueType.BVT_CheckLevel);

        // Map events are subscribed here and removed in UnInit. UnInit removes them with new
        // delegate instances, which C# matches by target and method.
        EventManager.OnCalculateMap += new EventController.MethodContainer(OnCalculateMap);
        EventManager.OnMapCollectEvent += new EventController.MethodContainer(OnMapCollectEvent);
    }

    private void TryChangeCameraSizeInChallangeLevel()
    {
        // Scans columns 14 down to 11 in rows 4 down to 2 and stops at the first chip. Finding one
        // widens the main camera to 1.1 times BoardCameraScaler.CURRENT_FOV and moves it to y =
        // -3.7.
        for (int y = 4; y >= 2; --y)
        {
            for (int x = 14; x >= 11; --x)
            {
                Debug.Log("    " + x + " / " + y);
                Cell cell = MapData.GetCell(x, y);
                if (cell && cell.IsChip())
                {
                    if (x == 14 || x == 13 || x == 12 || x == 11)
                    {
                        Camera.main.orthographicSize = BoardCameraScaler.CURRENT_FOV * 1.1f;

                        Vector3 pos = Camera.main.transform.position;
                        pos.y = -3.7f;
                        Camera.main.transform.position = pos;
                    }

                    return;
                }
            }
        }
    }

    public void QuickRestart()
    {
    }

    public void MatchOnCheat()
    {
        List<Cell> valid = new List<Cell>();
        // Collects possible matches in the active rect. With more than two candidates it swaps the
        // first two through the normal SwapCell path, so pause, move and match rules still apply.
        MatchCore.GetCanMatch(this, valid, ActiveRect, false);
        if (valid.Count > 2)
        {
            SwapCell(valid[0], valid[1]);
        }
    }

    public void UnInit()
    {
        
        EventManager.OnMatchSwapEvent -= new EventController.MethodContainer(OnMatchEvent);
        EventManager.OnObstacleItemCollectedEvent -= new EventController.MethodContainer(OnObstacleItemCollected);
        EventManager.OnObstacleItemUsedEvent -= new EventController.MethodContainer(OnObstacleItemUsed);
        EventManager.OnCalculateMap -= new EventController.MethodContainer(OnCalculateMap);
        EventManager.OnMapCollectEvent -= new EventController.MethodContainer(OnMapCollectEvent);

        // State goes to GBS_Unloading before the actions are reset and BVT_UnloadLevel is sent, so
        // strategies see the unloading state while they tear down.
        BoardState = GameBoardState.GBS_Unloading;
        ResetActions();
        SetBoardValue(BoardValueType.BVT_UnloadLevel);
        foreach (IBoardStrategy strategy in _strategiesList)
        {
            strategy.OnUnInit();
        }

        // Every map position is uninitialised before MapData is dropped below, since the loop
        // needs MapData and BoardSize.
        for (int y = 0; y < BoardSize.y; ++y)
        {
            for (int x = 0; x < BoardSize.x; ++x)
            {
                MapData.TryUninitCell(x, y);
            }
        }

        _camera = null;
        _selectAction = null;
        _selCell = null;
        MatchCore.UnInit();
        MatchCore = null;
        MapData = null;
        MouseState = null;
        JustSwapedCells.Clear();
        _strategiesList.Clear();

        // Destroys the effects parent made in the constructor. It is set to null so later calls
        // can test for it.
        GameObject.Destroy(EffectsContainer);
        EffectsContainer = null;
    }

    /// <summary>
    /// Only Normal levels are checked. The method works out whether the active area earned its
    /// badge, whether every area has one, and how many level tiles remain across all areas.
    /// </summary>
    public void UpdateBoardStatistic(bool checkLevelTileOnly = false)
    {
        if(MatchBoardData.LevelType == LevelType.Normal)
        {
            BadgeStatistic stat = MatchBoardData.ActiveAreaData.BadgeStatistic;
            stat.CheckBadge();
            int all = 0;
            bool allBadge = true;
            foreach (KeyValuePair<int, FieldAreaData> kvp in MatchBoardData.AreaData)
            {
                if (!kvp.Value.BadgeStatistic.Badge)
                {
                    allBadge = false;
                }

                // Remaining level tiles summed over all areas, for example areas at 10 total and 8
                // cleared plus 5 total and 4 cleared give 2 + 1 = 3.
                all += kvp.Value.BadgeStatistic.TotalLevelTiles - kvp.Value.BadgeStatistic.ClearedLevelTiles;
            }

            
            // The board-cleared notice needs the active area to have its badge, no portal gems on
            // the field, at least one area still unbadged and moves left. PreRefresh then records
            // the newly earned badge for the win trigger.
            if (stat.Badge && !MatchCore.IsFieldContainsPortalGems(this) && !allBadge && MatchBoardData.MoveCount > 0)
            {
                EventData e = new EventData("OnShowLevelTilesClearedNotify");
                e.Data["Type"] = ClearedTilesNotification.NotifyType.BoardCleared;
                Singleton<GameManager>.Instance.EventManager.CallOnShowLevelTilesClearedNotify(e);

                PreRefresh();

                // The board-cleared sound plays only once per area, guarded by the area's own
                // flag.
                if (!MatchBoardData.ActiveAreaData.PlayedBoardClearedSound)
                {
                    MusicManager.playSound("board_cleared");
                    MatchBoardData.ActiveAreaData.PlayedBoardClearedSound = true;
                }
            }
            else if(!stat.ContainsLevelTile() && checkLevelTileOnly && !allBadge && MatchBoardData.MoveCount > 0)
            {
                EventData e = new EventData("OnShowLevelTilesClearedNotify");
                e.Data["Type"] = ClearedTilesNotification.NotifyType.LevelTilesCleared;
                Singleton<GameManager>.Instance.EventManager.CallOnShowLevelTilesClearedNotify(e);
            }

            // When three or fewer level tiles remain, a particle spawner is attached once per
            // level to each remaining level tile. AddedLastLevelTilesHint stops it repeating.
            if(checkLevelTileOnly && all <= 3 && MatchBoardData.LevelType == LevelType.Normal && !MatchBoardData.AddedLastLevelTilesHint)
            {
                MatchBoardData.AddedLastLevelTilesHint = true;

                for (int x = 0; x < BoardSize.x; ++x)
                {
                    for (int y = 0; y < BoardSize.y; ++y)
                    {
                        Cell cell = GetCell(x, y);
                        if(cell != null && cell.TileType == TileType.TT_LevelTile)
                        {
                            cell.TileGameObject.AddComponent<LastLevelTilesParticleSpawner>().Init(this);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds the window around an area centre. Centre (20,15), half size (11,6) and extender 1
    /// give (9,9,31,21). A missing key makes the dictionary lookup throw.
    /// </summary>
    public Vector4 GetRectForArea(int areaIndex)
    {
        FieldAreaData area = MatchBoardData.AreaData[areaIndex];
        return new Vector4(area.Center.x - _halfAreSize.x * ActiveRectExtender, area.Center.y - _halfAreSize.y * ActiveRectExtender,
                           area.Center.x + _halfAreSize.x * ActiveRectExtender, area.Center.y + _halfAreSize.y * ActiveRectExtender);
    }

    public void RecalcActiveArea()
    {
        // The centre is the board cell under the middle of the screen, so this must run after the
        // camera moves for the window to follow it.
        BoardPos center = ScreenPosToBoardPos(new Vector2(Screen.width / 2f, Screen.height / 2f));
        ActiveRect = new Vector4(center.x - _halfAreSize.x * ActiveRectExtender, center.y - _halfAreSize.y* ActiveRectExtender,
            center.x + _halfAreSize.x * ActiveRectExtender, center.y + _halfAreSize.y * ActiveRectExtender);
    }

    public void MoveCameraToArea(int area, bool animated = true, float moveTime = 1f)
    {
        Vector3 offset = Vector3.zero;

        FieldAreaData ad = MatchBoardData.AreaData[area];

        // The previous area is kept so MoveCameraToPosWithZoom can fall back to it when the target
        // cell has AreaIndex -2.
        MatchBoardData.PrevArea = MatchBoardData.ActiveArea;

        MatchBoardData.ActiveArea = area;

        RecalcActiveArea();
        
        if(MatchBoardData.LevelType != LevelType.Cave)
        {
            // Areas with an even number of rows get a downward offset of half a window height in
            // world units. Division by 100 turns board-scale units into world units, matching the
            // *100 in ScreenPosToBoardPos. Rows 3 to 10 give 8 rows and so get the offset.
            if ((ad.BoundRectRB.y + 1 - ad.BoundRectTL.y) % 2 == 0)
            {
                offset.y = - _halfAreSize.y / 100;
            }
        }

        // Non-Normal levels are also shifted right by half a window width in world units.
        if(MatchBoardData.LevelType != LevelType.Normal)
        {
            offset.x += _halfAreSize.x / 100;
        }

        MoveCameraToPos(ad.Center, animated, offset, moveTime);
    }

    /// <summary>
    /// Centres the camera on a board cell plus offset. It sets ActiveArea from the target cell, so
    /// a null cell at pos makes the property access throw.
    /// </summary>
    public void MoveCameraToPos(BoardPos pos, bool animated = true, Vector3 offset = new Vector3(), float moveTime = BOARD_MOVE_TIME)
    {
        Cell cell = MapData.GetCell(pos);
        MatchBoardData.ActiveArea = cell.AreaIndex;
        Vector3 destination = cell.transform.position + offset;

        // The destination is rounded to hundredths of a world unit, for example 3.456 becomes
        // 3.46, and z is fixed at -5 in front of the board.
        destination.x = Mathf.Round(destination.x * 100f) / 100f;
        destination.y = Mathf.Round(destination.y * 100f) / 100f;

        destination.z = -5;

        // The camera-move event is sent with MoveCameraThrowHole true as the move starts.
        // CameraMovedToBoard sends it again with false when the camera arrives.
        EventData e = new EventData("OnBoardCameraMove");
        e.Data["MoveCameraThrowHole"] = true;
        Singleton<GameManager>.Instance.EventManager.CallOnBoardCameraMove(e);

        if (animated)
        {
            // Any running tween on the camera is cancelled first, so a new move replaces an
            // unfinished one instead of fighting it.
            LeanTween.cancel((_camera.gameObject));
            LeanTween.move(_camera.gameObject, destination, moveTime).setEase(LeanTweenType.easeInOutSine).setOnComplete(() =>
            {
                this.CameraMovedToBoard();
            });
        }
        else
        {
            _camera.transform.position = destination;
            this.CameraMovedToBoard();
        }

        // On the animated path this pass uses the window from before the move. CameraMovedToBoard
        // repeats it at the destination once the tween completes.
        SetCellsVisibleOnMap();

        // Strategies receive BVT_CameraMoves with id 1 when animated and 0 when instant, the move
        // time as value and the target position.
        SetBoardValue(BoardValueType.BVT_CameraMoves, animated ? 1 : 0, moveTime, pos);
    }

    public void MoveCameraToPosWithZoom(BoardPos pos, bool animated = true, Vector3 offset = new Vector3(), float moveTime = BOARD_MOVE_TIME)
    {
        Cell cell = MapData.GetCell(pos);
        // Cells with AreaIndex -2 are not used as the active area; the area from before the last
        // MoveCameraToArea is restored instead.
        if (cell.AreaIndex != -2)
        {
            MatchBoardData.ActiveArea = cell.AreaIndex;
        }
        else 
        {
            MatchBoardData.ActiveArea = MatchBoardData.PrevArea;
        }
      
        Vector3 destination = cell.transform.position + offset;

        destination.x = Mathf.Round(destination.x * 100f) / 100f;
        destination.y = Mathf.Round(destination.y * 100f) / 100f;

        destination.z = -5;

        if (animated)
        {
            LeanTween.cancel(_camera.gameObject);
            LeanTween.move(_camera.gameObject, destination, moveTime).setEase(LeanTweenType.easeInOutSine).setOnComplete(() =>
            {
                this.CameraMovedToBoard();
            });
            // Zooming stays true across the zoom-out and zoom-in tweens and is cleared only when
            // the zoom-in completes. When PowerUpZoom is set there is no zoom-in, so it stays
            // true.
            Zoommer.Zooming = true;

            // The camera first zooms out to ZoomOutSize over Consts.ONE seconds, next to the
            // position tween, and CameraMovedToBoard recomputes visibility at that size.
            LeanTween.value(_camera.gameObject, _camera.orthographicSize, Zoommer.ZoomOutSize, Consts.ONE).setEase(LeanTweenType.easeInOutSine)
                .setOnUpdate((float size) => {
                    _camera.orthographicSize = size;
                }).setOnComplete(() => {

                    CameraMovedToBoard();
                    if (!Zoommer.PowerUpZoom)
                    {
                        // Unless a power-up zoom is active, it then zooms back to _zoomInSize.
                        // During each step of this tween ActiveRectExtender is 1.2 and visibility
                        // is recomputed, and the extender returns to 1 when the tween ends.
                        LeanTween.value(_camera.gameObject, _camera.orthographicSize, Zoommer._zoomInSize, Consts.ONE).setEase(LeanTweenType.easeInOutSine)
                            .setOnUpdate((float size) => {
                                _camera.orthographicSize = size;
                                this.ActiveRectExtender = 1.2f;
                                CameraMovedToBoard();
                            }).setOnComplete(() => {
                                Zoommer.Zooming = false;
                                this.ActiveRectExtender = 1f;
                            });
                    }
                });
        }
        else
        {
            _camera.transform.position = destination;
            this.CameraMovedToBoard();
        }

        SetCellsVisibleOnMap();

        SetBoardValue(BoardValueType.BVT_CameraMoves, animated ? 1 : 0, moveTime, pos);
    }

    /// <summary>
    /// Sent when a camera move finishes. It clears the in-transit flag, recomputes the active
    /// window at the new position and refreshes map visibility.
    /// </summary>
    private void CameraMovedToBoard()
    {
        EventData e = new EventData("OnBoardCameraMove");
        e.Data["MoveCameraThrowHole"] = false;
        Singleton<GameManager>.Instance.EventManager.CallOnBoardCameraMove(e);

        RecalcActiveArea();
        SetCellsVisibleOnMap();
    }

    /// <summary>
    /// Goes over the active window, both ends included, and moves each visible cell's tile,
    /// blocker, minimap tile, chest, obstacle or resource object and rune onto the map layers. It
    /// also raises the tutorial, analytics, compass and bonus events tied to those cells.
    /// </summary>
    public void SetCellsVisibleOnMap()
    {
        bool needSpin = false;
        Vector4 visRect = ActiveRect;

        for (int y = (int)visRect.y; y < visRect.w + 1; ++y)
        {
            for (int x = (int)visRect.x; x < visRect.z + 1; ++x)
            {
                Cell cell = GetCell(x, y);
                
                if (cell != null)
                {
                    if (cell.Visible)
                    {
                        // Cells with AreaIndex -2 add to hiddenAreaCells as they are seen. The
                        // sixth one sets hiddenarea and fires the HiddenArea bonus and daily-quest
                        // event once. Each cell is then moved into the active area, so it is never
                        // counted again.
                        if (cell.AreaIndex == -2)
                        {
                         
                            if (!hiddenarea)
                            {
                                hiddenAreaCells++;
                                if (hiddenAreaCells > 5)
                                {
                                    hiddenarea = true;
                                    EventData eventData = new EventData("OnBonusGoalAchieved");
                                    eventData.Data["HiddenArea"] = true;
                                    Singleton<GameManager>.Instance.EventManager.CallOnBonusGoalAchieved(eventData);
                                    DailyQuestManager.OnDailyQuestEvent(DailyQuestType.Find_X_HiddenAreas, 1);
                                }
                            }
                            cell.AreaIndex = Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveArea; 
                        }

                        if (!cell.IsGlowingChip())
                        {
                            // Each layer change is guarded by a check of the current layer, so
                            // SetCellVisible runs only when a part first moves to the map layer.
                            // Dirt-rune tiles are left on their layer.
                            if (cell.TileGameObject != null && cell.TileGameObject.layer != Consts.SUPER_MAP_LAYER && !cell.TileGameObject.name.StartsWith(Consts.RUNE_DIRT))
                            {
                                cell.TileGameObject.layer = Consts.SUPER_MAP_LAYER;
                                SetCellVisible(cell);
                            }

                            if (cell.BlockerGameObject != null)
                            {
                                // Called for every visible blocker, even one already on the map
                                // layer, but PlayTutor40 only acts on level two before that
                                // tutorial has shown.
                                PlayTutor40();
                                if (cell.BlockerGameObject.layer != Consts.SUPER_MAP_LAYER)
                                {
                                    cell.BlockerGameObject.layer = Consts.SUPER_MAP_LAYER;
                                    SetCellVisible(cell);
                                }
                            }

                            if (cell.MiniMapTile != null && cell.MiniMapTile.layer != Consts.MAP_TILE_LAYER)
                            {
                                cell.MiniMapTile.layer = Consts.MAP_TILE_LAYER;
                                SetCellVisible(cell);
                            }

                            if (cell.ChestGameObject != null && cell.ChestGameObject.layer != Consts.SUPER_MAP_LAYER)
                            {
                                cell.ChestGameObject.layer = Consts.SUPER_MAP_LAYER;
                                // Once the chest is on the map layer, its child named
                                // TreasureChestOnMap(Clone) is hidden if present.
                                var treasureChest = cell.transform.Find("TreasureChestOnMap(Clone)");
                                if (treasureChest != null)
                                {
                                    treasureChest.gameObject.SetActive(false);
                                }
                            }

                            // On level two, seeing the cell at (14,13) at normal window scale asks
                            // for tutorial 11 on the chest at (13,11), but only while that cell
                            // still has a chest and the tutorial has not been shown.
                            if (Singleton<GameManager>.Instance.Player.CurrentLevelNumber == Consts.TWO &&
                                cell.BoardPos.x == 14 && cell.BoardPos.y == 13 && 
                                !Singleton<GameManager>.Instance.Player.IsTutorialShowed(TutorialConsts.TUTORIAL_11) &&
                                ActiveRectExtender == Consts.ONE)
                            {
                                Cell _cell = GetCell(13, 11);
                                if (_cell.ChestGameObject != null)
                                {
                                    PlayTutor11(_cell);
                                }
                                
                            }

                            if (cell.CellGameObject != null)
                            {
                                if (cell.CellGameObject.name.StartsWith(Consts.OBSTACLE) || cell.CellGameObject.name.StartsWith(Consts.RESOURCE))
                                {
                                    if (cell.CellGameObject.layer != Consts.SUPER_MAP_LAYER)
                                    {
                                        // On level five, the obstacle at (26,34) is skipped while
                                        // the zoom tween runs. The continue also skips the rune,
                                        // tutorial and edge checks of this cell until a later
                                        // pass.
                                        if (Singleton<GameManager>.Instance.Player.CurrentLevelNumber == Consts.FIVE &&
                                            cell.BoardPos.x == 26 && cell.BoardPos.y == 34
                                            && Zoommer.Zooming)
                                        {
                                            continue;
                                        }

                                        if(cell.CellType == CellType.CT_Obstacle)
                                        {
                                            PlayTutor45(cell);
                                        }

                                        cell.CellGameObject.layer = Consts.SUPER_MAP_LAYER;
                                        SetCellVisible(cell);
                                    }
                                }
                            }

                            if (cell.ItemInRockGameObject != null)
                            {
                                var rune = cell.ItemInRockGameObject.transform.Find(Consts.MAP_RUNE);
                                if (rune != null)
                                {
                                    if (rune.gameObject.layer != Consts.SUPER_MAP_ONLY_LAYER)
                                    {
                                        rune.gameObject.layer = Consts.SUPER_MAP_ONLY_LAYER;
                                        SetCellVisible(cell);

                                        if (Singleton<GameManager>.Instance.Player.CurrentLevelNumber == Consts.FIVE)
                                        {
                                            PlayTutor32();
                                        }
                                    }

                                    // A rune at least four cells inside the window's bottom and
                                    // right edges sets the compass spin flag sent after the loop.
                                    if (y < visRect.w - 4 && x < visRect.z - 4)
                                    {
                                        needSpin = true;
                                    }
                                }

                                if(Singleton<GameManager>.Instance.Player.CurrentLevelNumber == Consts.ONE)
                                {
                                    PlayTutor5();
                                }

                                if (Singleton<GameManager>.Instance.Player.CurrentLevelNumber == 2)
                                {
                                    Singleton<GameManager>.Instance.Player.AddAnalyticsEvent("tutorial_lvl2_reached_rune");
                                }

                                if (Singleton<GameManager>.Instance.Player.CurrentLevelNumber == 3)
                                {
                                    Singleton<GameManager>.Instance.Player.AddAnalyticsEvent("tutorial_lvl3_first_rune_found");
                                }
                            }

                            // On level two, the cell at (28,18) asks for tutorial 43 on its
                            // blocker when the player holds a bomb with a full meter and neither
                            // tutorial 43 variant has shown.
                            if (Singleton<GameManager>.Instance.Player.CurrentLevelNumber == Consts.TWO &&
                                cell.BoardPos.x == 28 && cell.BoardPos.y == 18 &&
                                Singleton<GameManager>.Instance.Player.PowerUpsState[GameData.PowerUpType.Bomb] > 0 &&
                                Singleton<GameManager>.Instance.Player.PowerUpMeter[GameData.PowerUpType.Bomb] == 1f &&
                                !Singleton<GameManager>.Instance.Player.IsTutorialShowed(TutorialConsts.TUTORIAL_43) &&
                                !Singleton<GameManager>.Instance.Player.IsTutorialShowed(TutorialConsts.TUTORIAL_43_1))
                            {
                                PlayTutor43(cell.BlockerGameObject);
                            }
                        }
                    }
                    else
                    {
                        // Cells not yet visible still have their obstacle object moved to the map
                        // layer, unless it is already on the map-only layer. SetCellVisible is not
                        // called, so they do not count as explored.
                        if (cell.CellGameObject != null && cell.CellGameObject.layer != Consts.SUPER_MAP_ONLY_LAYER)
                        {
                            if (cell.CellType == CellType.CT_Obstacle)
                            {
                                cell.CellGameObject.layer = Consts.SUPER_MAP_LAYER;
                            }
                        }
                    }

                    // Edge objects are handled for every cell in the window, visible or not, as
                    // long as the edge object is active.
                    if (cell.EdgeGameObject != null && cell.EdgeGameObject.layer != Consts.SUPER_MAP_LAYER)
                    {
                        if (cell.EdgeGameObject.activeSelf)
                        {
                            cell.EdgeGameObject.layer = Consts.SUPER_MAP_LAYER;
                            SetCellVisible(cell);
                        }
                    }
                }
            }
        }

        // The compass spin state is sent only when the compass upgrade is owned. It is true only
        // if a rune was found well inside the window in this pass.
        if (Singleton<GameManager>.Instance.Player.UpgradeCompass)
        {
            EventData e = new EventData("OnCompasArrowSpin");
            e.Data["spin"] = needSpin;
            Singleton<GameManager>.Instance.EventManager.CallOnCompasArrowSpin(e);
        }

        if (entiremap)
        {
            // Explored percentage is visible counted cells over all counted cells, rounded and
            // capped at 100: 150 of 200 gives 75. Reaching 100 fires the entireMap bonus once and
            // clears the flag.
            MatchBoardData.BadgeStatistic.MapExplored = Mathf.Min(100, Mathf.RoundToInt((MatchBoardData.visibleCellsOnMap / (float)allLevelCells) * 100f));
            if (MatchBoardData.BadgeStatistic.MapExplored == 100)
            {
                EventData ev = new EventData("OnBonusGoalAchieved");
                ev.Data["type"] = "entireMap";
                Singleton<GameManager>.Instance.EventManager.CallOnBonusGoalAchieved(ev);
                entiremap = false;
            }
        }
    }

    /// <summary>
    /// Does the same layer and visibility marking as SetCellsVisibleOnMap, but over the whole board
    /// and without checking Cell.Visible. Of the tutorials, only tutorial 40 is checked, and chests
    /// are moved without the layer guard.
    /// </summary>
    private void OpenEntireMap()
    {
        for (int y = 0; y < BoardSize.y; ++y)
        {
            for (int x = 0; x < BoardSize.x; ++x)
            {
                Cell cell = MapData.GetCell(x, y);

                if (cell != null && !cell.IsGlowingChip())
                {
                    if (cell.TileGameObject != null && cell.TileGameObject.layer != Consts.SUPER_MAP_LAYER && !cell.TileGameObject.name.StartsWith(Consts.RUNE_DIRT))
                    {
                        cell.TileGameObject.layer = Consts.SUPER_MAP_LAYER;
                        SetCellVisible(cell);
                    }

                    if (cell.BlockerGameObject != null)
                    {
                        PlayTutor40();
                        if (cell.BlockerGameObject.layer != Consts.SUPER_MAP_LAYER)
                        {
                            cell.BlockerGameObject.layer = Consts.SUPER_MAP_LAYER;
                            SetCellVisible(cell);
                        }
                    }

                    if (cell.MiniMapTile != null && cell.MiniMapTile.layer != Consts.MAP_TILE_LAYER)
                    {
                        cell.MiniMapTile.layer = Consts.MAP_TILE_LAYER;
                        SetCellVisible(cell);
                    }

                    if (cell.ChestGameObject != null)
                    {
                        cell.ChestGameObject.layer = Consts.SUPER_MAP_LAYER;
                    }

                    if (cell.CellGameObject != null)
                    {
                        if (cell.CellGameObject.name.StartsWith(Consts.OBSTACLE) || cell.CellGameObject.name.StartsWith(Consts.RESOURCE))
                        {
                            if (cell.CellGameObject.layer != Consts.SUPER_MAP_LAYER)
                            {
                                cell.CellGameObject.layer = Consts.SUPER_MAP_LAYER;
                                SetCellVisible(cell);
                            }

                        }
                    }

                    if (cell.ItemInRockGameObject != null)
                    {
                        var rune = cell.ItemInRockGameObject.transform.Find(Consts.MAP_RUNE);
                        if (rune != null)
                        {
                            rune.gameObject.layer = Consts.SUPER_MAP_ONLY_LAYER;
                            SetCellVisible(cell);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Raises the explored count only the first time a cell turns visible, and only for normal or
    /// edge cells, the same rule Init uses for allLevelCells, so repeat calls do not inflate the
    /// percentage.
    /// </summary>
    private void SetCellVisible(Cell cell, bool visible = true)
    {
        if (!cell.VisibleOnMiniMap && visible)
        {
            if(cell.CellType == CellType.CT_Normal || cell.EdgeGameObject)
            {
                MatchBoardData.visibleCellsOnMap++;
            }
        }

        cell.VisibleOnMiniMap = visible;
    }

    /// <summary>
    /// Runs the same explored-percentage check as the visibility pass, on demand, when the map is
    /// calculated.
    /// </summary>
    public void MapOpened()
    {
        MatchBoardData.BadgeStatistic.MapExplored = Mathf.Min(100, Mathf.RoundToInt((MatchBoardData.visibleCellsOnMap / (float)allLevelCells) * 100f));
        if (MatchBoardData.BadgeStatistic.MapExplored == 100)
        {
            EventData ev = new EventData("OnBonusGoalAchieved");
            ev.Data["type"] = "entireMap";
            Singleton<GameManager>.Instance.EventManager.CallOnBonusGoalAchieved(ev);
            entiremap = false;
        }
    }

    public void GoToNextArea()
    {        
        // Cycles to the next area and wraps to 0 past the last, for example with three areas 2
        // goes to 3 and then 0. MoveCameraToArea indexes AreaData by this value, so it expects
        // keys 0 to Count-1.
        MatchBoardData.ActiveArea++;
        if (MatchBoardData.ActiveArea >= MatchBoardData.AreaData.Count)
        {
            MatchBoardData.ActiveArea = 0;
        }

        MoveCameraToArea(MatchBoardData.ActiveArea);
    }

    /// <summary>
    /// Tries to swap two cells. It returns false when the board is paused, MatchCore refuses the
    /// swap, or a non-challenge level has no moves left. Otherwise it queues a CCellSwapAction and
    /// returns true, whether or not the swap makes a match.
    /// </summary>
    public bool SwapCell(Cell cell1, Cell cell2)
    {
        if (PauseType != BoardPauseType.BPT_None) return false;
        if (MatchCore.CanSwap(this, cell1, cell2))
        {
            if (MatchBoardData.MoveCount > 0 || MatchBoardData.LevelType == LevelType.Challenge)
            {
                // The chip types are swapped, the board is checked for matches, and the types are
                // swapped back. This tests the move without changing the board, and the queued
                // action performs the real swap.
                _lastSelCel = cell1.BoardPos;
                int tmpType = cell1.ChipType;
                cell1.ChipType = cell2.ChipType;
                cell2.ChipType = tmpType;
                List<Cell> match = new List<Cell>();
                MatchCore.GetMachedCells(this, match, true);
                tmpType = cell1.ChipType;
                cell1.ChipType = cell2.ChipType;
                cell2.ChipType = tmpType;
                // A match counts only if one of the swapped cells is in it by unique id. A match
                // found elsewhere on the board does not make this swap valid.
                bool matched = match.Exists((Cell c) => { return c.GetUniqueId() == cell1.GetUniqueId(); })
                    || match.Exists((Cell c) => { return c.GetUniqueId() == cell2.GetUniqueId(); });

                bool isGlowing = cell1.IsGlowingChip() || cell2.IsGlowingChip();

                // Glowing chips always go to JustSwapedCells, so they are handled even when the
                // swap makes no match.
                if (isGlowing)
                {
                    if (cell1.IsGlowingChip())
                    {
                        JustSwapedCells.Add(cell1);
                    }

                    if (cell2.IsGlowingChip())
                    {
                        JustSwapedCells.Add(cell2);
                    }
                }

                ZAction action = null;
                // A swap with no match and no glowing chip queues the action with both flags true
                // and uses no move. A matching swap, or any swap with a glowing chip, uses a move,
                // clears MatchHandled and queues the action with the first flag false.
                if (match.Count == 0 || !matched)
                {
                    if (!isGlowing)
                    {
                        action = new CCellSwapAction(this, cell1, cell2, true, true);
                    }
                    else
                    {
                        MatchHandled = false;
                        UseMove();
                        action = new CCellSwapAction(this, cell1, cell2, false, true);

                        if (match.Contains(cell1))
                        {
                            JustSwapedCells.Add(cell1);
                        }

                        if (match.Contains(cell2))
                        {
                            JustSwapedCells.Add(cell2);
                        }
                    }
                }
                else
                {
                    MatchHandled = false;
                    UseMove();
                    action = new CCellSwapAction(this, cell1, cell2, false, true);

                    if (match.Contains(cell1))
                    {
                        JustSwapedCells.Add(cell1);
                    }

                    if (match.Contains(cell2))
                    {
                        JustSwapedCells.Add(cell2);
                    }
                }                

                AddParalelAction(action);

                // After an accepted swap the selection and its highlight are cleared, so the next
                // input starts with nothing selected.
                _selCell = null;
                if (_selectAction != null)
                {
                    _selectAction.SetComplete();
                    _selectAction = null;
                }

                return true;
            }
        }
        return false;
    }

    public void UseMove()
    {
        // Moves are only counted down outside challenge levels and timed mode, but MovesUsed grows
        // on every call. On level one, a move-used event is also sent with null data.
        if (MatchBoardData.LevelType != LevelType.Challenge && !Singleton<GameManager>.Instance.Player.TimedMode)
        {
            MatchBoardData.MoveCount--;
            Singleton<GameManager>.Instance.EventManager.CallOnChangeMovesEvent(new EventData("OnChangeMovesEvent"));
        }
        MatchBoardData.MovesUsed++;

        if (Singleton<GameManager>.Instance.Player.CurrentLevelNumber == Consts.ONE)
        {
            Singleton<GameManager>.Instance.EventManager.CallOnMoveUsedEvent(null);
        }
    }

    public void ResetCascadeCounter()
    {
        _cascadeCounter = 0;
    }

    /// <summary>
    /// Called by Refresh for each round of matches. Strategies get the matched cells first, then
    /// the cascade count rises and picks a sound, capped at 8, so the tenth round still plays
    /// match_create_8.
    /// </summary>
    public void OnMatch(RefreshType type, BoardPos lastCell, List<Cell> aDellCell)
    {
        foreach (IBoardStrategy strategy in _strategiesList)
        {
            strategy.OnMatch(this, type, lastCell, aDellCell);
        }

        _cascadeCounter++;
        MusicManager.playSound("match_create_" + Mathf.Min(_cascadeCounter, 8));
    }

    /// <summary>
    /// Blocks input and closes any free power-up. Only BVT_AllLevelStuffCleared adds the saved
    /// collected resources, marks the win and sends the command to strategies after a 0.2 second
    /// action. Other commands are only stored and pause input.
    /// </summary>
    public void FinishLevel(BoardValueType finishCommand)
    {
        // The MouseState gets a mouse-down at the origin with button 1 before the power-up event,
        // the same call Refresh makes when moves run out.
        MouseState.MouseDown(Vector2.zero, 1);
        EventData data = new EventData("OnFreePowerUpClickedEvent");
        data.Data["FinishLevel"] = true;
        Singleton<GameManager>.Instance.EventManager.CallOnFreePowerUpClickedEvent(data);

        _finishBoardCommand = finishCommand;

        MatchCore.IsFieldContainsBombsOrAmphoras(this);

        PauseType = BoardPauseType.BPT_Input;

        if (finishCommand == BoardValueType.BVT_AllLevelStuffCleared)
        {
            AddResources();

            BoardState = GameBoardState.GBS_Win;
            Singleton<GameManager>.Instance.Player.LastLevelWinTrigger = true;
            AddParalelAction(new ExecuteAction(() =>
            {
                SetBoardValue(finishCommand);
            },
            0.2f));
        }
    }

    private void AddResources()
    {
           // Adds the gold, wood and stone counts from the saved level data to the player's
           // totals. Each key must exist in both dictionaries or the indexer throws.
           Singleton<GameManager>.Instance.Player.Resources[ResourceType.Gold] += Singleton<GameManager>.Instance.Player.SavedActiveLevelData.BoardData.CollectedResources[ResourceType.Gold];
           Singleton<GameManager>.Instance.Player.Resources[ResourceType.Wood] += Singleton<GameManager>.Instance.Player.SavedActiveLevelData.BoardData.CollectedResources[ResourceType.Wood];       
           Singleton<GameManager>.Instance.Player.Resources[ResourceType.Stone] += Singleton<GameManager>.Instance.Player.SavedActiveLevelData.BoardData.CollectedResources[ResourceType.Stone];
    }

    private void ReshuffleChips()
    {
        // Normal levels re-roll chips only inside the active window, right and bottom edges
        // excluded; other level types re-roll the whole board.
        if (MatchBoardData.LevelType == LevelType.Normal)
        {
            for (int col = (int)ActiveRect.x; col < ActiveRect.z; ++col)
            {
                for (int row = (int)ActiveRect.y; row < ActiveRect.w; ++row)
                {
                    GenerateNewChipForReshuffle(col, row);
                }
            }
        }
        else
        {
            for (int row = 0; row < BoardSize.y; ++row)
            {
                for(int col = 0; col < BoardSize.x; ++col)
                {
                    GenerateNewChipForReshuffle(col, row);
                }
            }
        }
    }

    /// <summary>
    /// Re-rolls chips, then checks a slightly shrunk window, inset one cell on three sides and two
    /// on the top. It rolls again while fewer than two match candidates are found, up to five
    /// tries.
    /// </summary>
    public void Reshuffle()
    {
        bool canMatch = false;
        int reshuffleCounter = 0;
        do
        {
            canMatch = false;
            ReshuffleChips();
            List<Cell> allCanMatch = new List<Cell>();
            Vector4 rect = new Vector4();
            rect.x = ActiveRect.x + Consts.ONE;
            rect.y = ActiveRect.y + Consts.TWO;
            rect.w = ActiveRect.w - Consts.ONE;
            rect.z = ActiveRect.z - Consts.ONE;
            MatchCore.GetCanMatch(this, allCanMatch, rect, false);
            if(allCanMatch.Count < 2)
            {
                canMatch = true;
            }
            ++reshuffleCounter;
        }
        while (canMatch && reshuffleCounter < 5);

        // After the last roll, each non-gem chip object in the active window gets a NewCellAction
        // with the new chip type, and input is unpaused when the loop ends.
        for (int row = (int)ActiveRect.y; row < ActiveRect.w; ++row)
        {
            for (int col = (int)ActiveRect.x; col < ActiveRect.z; ++col)
            {
                Cell cell = GetCell(col, row);
                if (cell != null && cell.IsChip())
                {
                    if (cell.CellType == CellType.CT_Normal || cell.CellType == CellType.CT_Obstacle)
                    {
                        if (!cell.IsGem())
                        {
                            if(cell.ChipGameObject != null)
                            {
                                AddParalelAction(new NewCellAction(this, cell.ChipType, cell, MatchConsts.NewCellOffset.y));
                            }
                        }
                    }
                }
            }
        }

        PauseType = BoardPauseType.BPT_None;
    }

    /// <summary>
    /// Only a non-gem chip with a chip object on a Normal or Obstacle cell gets a new type from
    /// MatchCore for its position and area. Other cells keep what they have.
    /// </summary>
    private void GenerateNewChipForReshuffle(int col, int row)
    {
        Cell cell = GetCell(col, row);

        if (cell != null && cell.IsChip())
        {
            if (cell.CellType == CellType.CT_Normal || cell.CellType == CellType.CT_Obstacle)
            {
                if (!cell.IsGem())
                {
                    if (cell.ChipGameObject != null)
                    {
                        cell.ChipType = MatchCore.GetNextChipId(this, col, row, cell.AreaIndex);
                        cell.UpdateChipObject();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Called from Update when a refresh is pending. With matches it reports them and marks human
    /// moves handled. With no matches and nothing falling, it settles the board: badge, pre-finish
    /// bomb blasting, cascade events, out-of-moves failure and the challenge clear check.
    /// </summary>
    public void Refresh()
    {
        RecalcActiveArea();

        List<Cell> lst = new List<Cell>();
        if (MatchCore != null)
        {
            MatchCore.CheckBoard(this, lst);
        }

        // A refresh from human input that finds matches sets MatchHandled, so SwapCell's false
        // value is set back once the player's match has been processed.
        if (lst.Count > 0)
        {
            OnMatch(RefreshType, _lastSelCel, lst);
            if (RefreshType == RefreshType.RT_Humman)
            {
                MatchHandled = true;
            }
        }
        else if (FallCellAction.FallCount == 0)
        {
            // The badge state is taken before CheckBadge so the branches below can tell a badge
            // earned in this refresh from one held before.
            bool prevBadgeState = MatchBoardData.BadgeStatistic.Badge;
            MatchBoardData.CheckBadge();
           

            // In the blow-all state, the level finishes once no bombs or amphoras remain. Until
            // then MatchCore blows the remaining ones, and their matches lead to further
            // refreshes.
            if (BoardState == GameBoardState.GBS_BlowingAllBeforeFinish)
            {
                if(!MatchCore.IsFieldContainsBombsOrAmphoras(this))
                {
                    FinishLevel(_finishBoardCommand);
                }
                else
                {
                    MatchCore.BlowAllBombsBeforeFinish(this);
                }
            }
            else if (MatchBoardData.BadgeStatistic.Badge && prevBadgeState == false)
            {
            }
            else
            {
                // A refresh that gains a badge skips this block, so the cascade counter is not
                // reset or reported in that refresh.
                if (_cascadeCounter > 0)
                {
                    SetBoardValue(BoardValueType.BVT_CascadesFinished);
                }
                // A settle that followed eight or more match rounds also sends
                // BVT_CascadeWith5MatchesCreated.
                if (_cascadeCounter >= 8)
                {
                    SetBoardValue(BoardValueType.BVT_CascadeWith5MatchesCreated);
                }
                _cascadeCounter = 0;
            }

            // Only a board in GBS_Normal can fail. The state change stops this branch running
            // again, and the out-of-moves value is sent after a 0.7 second action.
            if (MatchBoardData.MoveCount <= 0 && BoardState == GameBoardState.GBS_Normal)
            {
                MouseState.MouseDown(Vector2.zero, 1);
                EventData data = new EventData("OnFreePowerUpClickedEvent");
                data.Data["FinishLevel"] = true;
                Singleton<GameManager>.Instance.EventManager.CallOnFreePowerUpClickedEvent(data);

                BoardState = GameBoardState.GBS_Failed; // sent once, as FinishLevel marks a win at once
                AddParalelAction(new ExecuteAction(() =>
                {
                    SetBoardValue(BoardValueType.BVT_OutOfMoves);
                },
                0.7f));
            }

            if(MatchBoardData.LevelType == LevelType.Challenge)
            {
                bool allCleared = true;
                // Challenge levels are won when no chip remains in the active window. Both loops
                // stop at the first chip found through the allCleared condition.
                for (int x = (int)ActiveRect.x; x < ActiveRect.z && allCleared; ++x)
                {
                    for (int y = (int)ActiveRect.y; y < ActiveRect.w && allCleared; ++y)
                    {
                        Cell cell = GetCell(x, y);
                        if (cell != null && cell.IsChip())
                        {
                            allCleared = false;
                        }
                    }
                }

                if(allCleared)
                {
                    PauseType = BoardPauseType.BPT_Input;
                    BoardState = GameBoardState.GBS_Win;
                    AddParalelAction(new ExecuteAction(() =>
                    {
                        SetBoardValue(BoardValueType.BVT_AllChipsCleared);
                    },
                    1f));
                }
            }
        }
        // The refresh type is cleared whatever the branch, and the window is recomputed again
        // since falls or camera moves may have changed it.
        RefreshType = RefreshType.RT_None;
        _prevFallCount = FallCellAction.FallCount;
        RecalcActiveArea();
    }

    /// <summary>
    /// If the badge is newly earned, it is set back to false and the win trigger is raised. The
    /// next CheckBadge in Refresh then sees the badge gained again.
    /// </summary>
    public void PreRefresh()
    {
        bool prevBadgeState = MatchBoardData.BadgeStatistic.Badge;

        MatchBoardData.CheckBadge();


        if (MatchBoardData.BadgeStatistic.Badge && prevBadgeState == false)
        {
            MatchBoardData.BadgeStatistic.Badge = false;
            Singleton<GameManager>.Instance.Player.LastLevelWinTrigger = true;
        }
    }

    public void Update(float dt)
    {
        // Hover tracking: when the cell under MousePos changes, leave and enter events go to
        // strategies for every change, with (-1,-1) for no cell. Hover animations play only for
        // unlocked, enabled, non-ice, non-chain chips while the mouse is up.
        Cell cell = GetCellOnPoint(MousePos);
        if (cell != CellOnMouse)
        {
            if (CellOnMouse != null && CellOnMouse != cell)
            {
                SetBoardValue(BoardValueType.BVT_OnCellMouseLeave, 0, 0, CellOnMouse.BoardPos);
                if (!CellOnMouse.Locked && CellOnMouse.Enabled && CellOnMouse.IsChip() && !CellOnMouse.IsIce() && !CellOnMouse.IsChain())
                {
                    if (!MousePressed)
                    {
                        // Any running hover animation on the cell is completed before a new enter
                        // or leave action is queued, so the two do not overlap.
                        if (CellOnMouse.MouseOverAction != null)
                        {
                            CellOnMouse.MouseOverAction.SetComplete();
                        }

                        AddParalelAction(new MouseLeaveCellAction(CellOnMouse));
                    }
                }
            }
            CellOnMouse = cell;
            if (cell != null)
            {
                if (!cell.Locked && cell.Enabled && cell.IsChip() && !cell.IsIce() && !cell.IsChain() && !MousePressed)
                {
                    if(cell.MouseOverAction != null)
                    {
                        cell.MouseOverAction.SetComplete();
                    }

                    if (!MousePressed)
                    {
                        AddParalelAction(new MouseEnterCellAction(cell));
                    }
                }
                SetBoardValue(BoardValueType.BVT_OnCellMouseEnter, 0, 0, cell.BoardPos);

            }
            else
            {
                SetBoardValue(BoardValueType.BVT_OnCellMouseEnter, 0, 0, new BoardPos(-1, -1));
            }
        }


        // A strategy pause stops refresh, core, strategy and animation updates, and an action
        // pause stops only the action queues. The two are checked on their own.
        if (PauseType != BoardPauseType.BPT_Strategys)
        {
            if (_mustRefresh && RefreshType != RefreshType.RT_None && BoardState == GameBoardState.GBS_Normal)
            {
                Refresh();
            }

            if (MatchCore != null)
            {
                MatchCore.Update(this, dt);
            }

            foreach (IBoardStrategy strategy in _strategiesList)
            {
                strategy.Update(this, dt);
            }

            // While a power-up is active, and for one frame after it ends, cell animations run for
            // the active window plus one row above it, all edges included.
            if (ActivePowerUp != GameData.PowerUpType.None || _trembleActivated)
            {
                _trembleActivated = true;
                for (int x = (int)ActiveRect.x; x <= ActiveRect.z; ++x)
                {
                    for (int y = (int)ActiveRect.y - 1; y <= ActiveRect.w; ++y)
                    {
                        Cell _cell = GetCell(x, y);
                        if (_cell != null)
                        {
                            _cell.UpdateAnimations(dt);
                        }
                    }
                }

                if (ActivePowerUp == GameData.PowerUpType.None)
                {
                    _trembleActivated = false;
                }
            }
        }

        if (PauseType != BoardPauseType.BPT_Actions)
        {
            UpdateActions(dt);
            PowerUpWorker.UpdateActions(dt);
        }
        
    }
    
    /// <summary>
    /// Inclusive bounds test against the active window: with (9,9,31,21), columns 9 to 31 and rows
    /// 9 to 21 count as inside.
    /// </summary>
    public bool IsCellInActiveRect(Cell cell)
    {
        BoardPos pos = cell.BoardPos;
        Vector4 activeRect = ActiveRect;
        if (pos.x < activeRect.x || pos.x > activeRect.z) return false;
        if (pos.y < activeRect.y || pos.y > activeRect.w) return false;
        return true;
    }

    /// <summary>
    /// Checks whether the cell lies in the window shrunk by two cells on each side, upper edges
    /// excluded. With (9,9,31,21) that is columns 11 to 28 and rows 11 to 18. It compares against
    /// each cell in that range one by one.
    /// </summary>
    public bool IsCellFullyVisible(Cell cell)
    {
        Vector4 activeRect = ActiveRect;
        for (int y = (int)activeRect.y + 2; y < activeRect.w - 2; ++y)
        {
            for (int x = (int)activeRect.x + 2; x < activeRect.z - 2; ++x)
            {
                if (cell == GetCell(x, y))
                {
                    return true;
                }
            }
        }
        return false;
    }


    public void AddBoardStrategy(IBoardStrategy strategy)
    {
        _strategiesList.Add(strategy);
    }

    /// <summary>
    /// Turns a world position into canvas units measured from the canvas pivot. With a 1080 by 1920
    /// canvas and pivot (0.5,0.5), viewport (0.5,0.5) maps to (0,0) and viewport (1,1) to
    /// (540,960).
    /// </summary>
    public Vector3 ConvertPositionFromLocalToScreenSpace(Vector3 localPos)
    {
        Vector3 viewportPos = _camera.WorldToViewportPoint(localPos);
        viewportPos.x *= _canvasRect.sizeDelta.x;
        viewportPos.y *= _canvasRect.sizeDelta.y;
        viewportPos.x -= _canvasRect.sizeDelta.x * _canvasRect.pivot.x;
        viewportPos.y -= _canvasRect.sizeDelta.y * _canvasRect.pivot.y;
        return viewportPos;
    }

    /// <summary>
    /// Ratios of 1.8 or wider use an 11 by 6 half window, and a float ratio exactly equal to 4f/3f
    /// uses 12 by 8. Any other ratio keeps MatchConsts.HALF_AREA_SIZE.
    /// </summary>
    private Vector2 CalculateHalfAreaSize()
    {
        Vector2 result = MatchConsts.HALF_AREA_SIZE;

        float screenRatio = (float)Screen.width / Screen.height;

        if (screenRatio >= 1.8f)
        {
            result = new Vector2(11f, 6f);
        }
        else if (screenRatio == 4f / 3f)
        {
            result = new Vector2(12f, 8f);
        }

        return result;
    }

    public Vector3 GetBoardPos()
    {
        if (_camera != null)
        {
            // Camera position scaled by 100 into the same units ScreenPosToBoardPos works in.
            // Before Init, or after UnInit clears the camera, it is zero.
            return _camera.transform.position * 100;
        }
        return Vector3.zero;
    }

    public int GetRandomChipForCell(Cell cell)
    {
        return MatchCore.GetNextChipId(this, cell.BoardPos.x, cell.BoardPos.y, cell.AreaIndex);
    }

    /// <summary>
    /// Returns the chip type at a position, or -1 when there is no cell or it holds no chip. The
    /// cell test uses Unity's object-to-bool conversion, so a destroyed cell also gives -1.
    /// </summary>
    public int GetCellId(int i1, int i2)
    {
        Cell cell = GetCell(i1, i2);
        if (cell && cell.IsChip())
        {
            return cell.ChipType;
        }
        return -1;
    }

    public Cell GetCell(int x, int y)
    {
        return MapData.GetCell(x, y);
    }

    public Cell GetCell(BoardPos pos)
    {
        return MapData.GetCell(pos);
    }

    /// <summary>
    /// Screen point to world, scaled by 100, then shifted by half a cell so cell centres land
    /// mid-index. Y is flipped because board rows grow downward. The result is divided by the cell
    /// size and cast to int, which truncates toward zero, so -0.5 becomes column 0.
    /// </summary>
    public BoardPos ScreenPosToBoardPos(Vector2 pos)
    {
        Vector3 wPos = _camera.ScreenToWorldPoint(pos) * 100;
        wPos.x += MatchConsts.HALF_CELL_SIZE.x;
        wPos.y *= -1;
        wPos.y -= MatchConsts.HALF_CELL_SIZE.y;
        wPos.x /= MatchConsts.CELL_SIZE.x;
        wPos.y /= MatchConsts.CELL_SIZE.y;

        return new BoardPos((int)wPos.x, (int)wPos.y);
    }

    public Cell GetCellOnPoint(Vector2 pos)
    {
        BoardPos bPos = ScreenPosToBoardPos(pos);
        return GetCell(bPos);
    }

    public Cell GetSelectCell()
    {
        return _selCell;
    }

    /// <summary>
    /// A pending RT_Humman refresh is never downgraded by a later call. The refresh stays marked
    /// human until Refresh resets the type to RT_None.
    /// </summary>
    public void SetMustRefresh(RefreshType type = RefreshType.RT_Normal)
    {
        if (RefreshType != RefreshType.RT_Humman)
        {
            RefreshType = type;
        }
        _mustRefresh = true;
    }

    public void SetBoardValue(BoardValueType type)
    {
        SetBoardValue(type, 0, 0, BoardPos.Zero);
    }

    /// <summary>
    /// Every board event goes to all strategies in the order AddBoardStrategy registered them, with
    /// the same id, value and position.
    /// </summary>
    public void SetBoardValue(BoardValueType type, int id, float value = 0, BoardPos boardPos = default(BoardPos))
    {
        foreach (IBoardStrategy strategy in _strategiesList)
        {
            strategy.OnSetValue(this, type, id, value, boardPos);
        }
    }

    /// <summary>
    /// Selection fails without change while paused. If MatchCore allows the cell, the old highlight
    /// is completed and a new one starts. A null cell that passes CanSelect clears the selection
    /// and still returns true. A refused cell clears the selection and highlight and returns false.
    /// </summary>
    public bool SetSelectCell(Cell cell)
    {
        if (PauseType != BoardPauseType.BPT_None) return false;
        if (MatchCore != null && MatchCore.CanSelect(this, cell))
        {
            _selCell = cell;
            if (_selectAction != null)
            {
                _selectAction.SetComplete();
                _selectAction = null;
            }

            if (_selCell)
            {
                _selectAction = new DefaultSelectCellAction(_selCell);
                AddParalelAction(_selectAction);
            }
            return true;
        }
        _selCell = null;
        if (_selectAction != null)
        {
            _selectAction.SetComplete();
            _selectAction = null;
        }
        return false;
    }


    public void SaveCurrentLevel()
    {
        // The current level number from user settings is stored as the saved level before
        // strategies are told to save and the progress-save event fires.
        Singleton<GameManager>.Instance.Settings.User.SavedLevel =
            Singleton<GameManager>.Instance.Settings.User.CurrentLevelNumber;
        SetBoardValue(BoardValueType.BVT_SaveLevel);
        EventData e = new EventData("OnSaveProgress");
        Singleton<GameManager>.Instance.EventManager.CallOnSaveProgress(e);
    }

    public Cell FindTheNearesValidCell(Cell cells)
    {
        BoardPos cellPos = new BoardPos(cells.BoardPos.x, cells.BoardPos.y);
        BoardPos pos = GetExistantCells(cellPos);
        Cell cell = GetCell(pos);

        return FindtheNearestCell(cells, Consts.THREE);
	}

    /// <summary>
    /// Scans a square of side 2*dist+1 around the cell, x offset outer, and returns the first cell
    /// in that order that is visible, not empty or an embellishment, with an active base tile, and
    /// with an active object if it is an obstacle. A failed scan retries one cell wider; the first
    /// call uses dist 3, a 7 by 7 square.
    /// </summary>
    private Cell FindtheNearestCell(Cell cells, int dist)
    {
        for (int i = -dist; i <= dist; i++)
        {
            for (int j = -dist; j <= dist; j++)
            {
                BoardPos position = new BoardPos(cells.BoardPos.x + i, cells.BoardPos.y + j);
                // Off-board offsets are clamped to the nearest edge first, so near borders the
                // same edge cells are tested several times.
                Cell cell = GetCell(GetExistantCells(position));

                if (cell != null)
                {
                    if (cell.Visible && cell.CellType != CellType.CT_Empty)
                    {
                        if (!(cell.BaseTileObject != null && !cell.BaseTileObject.activeSelf))
                        {
                            if (cell.CellType != CellType.CT_Embelishment)
                            {
                                if (!(cell.CellType == CellType.CT_Obstacle && !cell.CellGameObject.activeSelf))
                                {
                                    return cell;
                                }
                            }
                        }
                    }
                }
            }
        }
        return FindtheNearestCell(cells, dist + 1);
    }

    /// <summary>
    /// Clamps a position onto the board: on a 30 by 20 board, (-2,25) becomes (0,19).
    /// </summary>
    public BoardPos GetExistantCells(BoardPos pos)
    {
        BoardPos cellPos = pos;

        if (cellPos.x < 0)
            cellPos.x = 0;

        if (cellPos.y < 0)
            cellPos.y = 0;

        if (cellPos.x >= BoardSize.x)
            cellPos.x = (int)BoardSize.x - Consts.ONE;

        if (cellPos.y >= BoardSize.y)
            cellPos.y = (int)BoardSize.y - Consts.ONE;

        return cellPos;
    }


    public void TryStartTutor37Sequence()
    {
    }

    void OnObstacleItemCollected(EventData e)
    {
    }

    void OnObstacleItemUsed(EventData e)
    {
    }

    void OnCalculateMap(EventData e)
    {
        MapOpened();

    }
    void OnMapCollectEvent(EventData e)
    {
        OpenEntireMap();
    }

    /// <summary>
    /// Counts matches only once the tutorial counter is zero or more. The fifth counted match parks
    /// it at -4 and unsubscribes, so counting stops for good.
    /// </summary>
    void OnMatchEvent(EventData e)
    {
        if(_movesCounter_37 >= 0)
        {
            _movesCounter_37 ++;

            if(_movesCounter_37 == 5)
            {
                _movesCounter_37 = -4;
                EventManager.OnMatchSwapEvent -= OnMatchEvent;
            }
        }
    }

    /// <summary>
    /// Looks in a 13 by 13 square around the cell for shield-piece chips that are visible on both
    /// the board and the minimap and lie within five cell heights. Dividing by 100 gives world
    /// units. Tutorial 20 is requested on the first such chip.
    /// </summary>
    public void PlayTutor20(Cell cells)
    {
        List<Cell> cellsFound = new List<Cell>();
        int size = 6;
        float dist = 5f * MatchConsts.CELL_SIZE.y;

        Vector3 pos_20 = GetCell(cells.BoardPos.x, cells.BoardPos.y).transform.position;

        for (int i = -size; i <= size; ++i)
        {
            for (int j = -size; j <= size; ++j)
            {
                if (GetCell(cells.BoardPos.x + i, cells.BoardPos.y + j) != null)
                {                   
                    if (GetCell(cells.BoardPos.x + i, cells.BoardPos.y + j).ChipGameObject != null)
                    {
                        if (GetCell(cells.BoardPos.x + i, cells.BoardPos.y + j).ChipGameObject.name.StartsWith(TutorialConsts.SHIELD_PIECE))
                        {
                            if(GetCell(cells.BoardPos.x + i, cells.BoardPos.y + j).VisibleOnMiniMap && GetCell(cells.BoardPos.x + i, cells.BoardPos.y + j).Visible)
                            {
                            if (Vector3.Distance(GetCell(cells.BoardPos.x + i, cells.BoardPos.y + j).transform.position, pos_20) <= dist / 100)
                                {
                                cellsFound.Add(GetCell(cells.BoardPos.x + i, cells.BoardPos.y + j));
                                }
                            }                     
                        }
                    }
                }
            }
        }

        foreach (Cell cell in cellsFound)
        {
            if (cell != null)
            {
                if (cell.ChipGameObject != null)
                {
                    if (cell.ChipGameObject.name.StartsWith(TutorialConsts.SHIELD_PIECE))
                    {
                        if(cell.VisibleOnMiniMap && cell.Visible)
                        {
                            EventData e = new EventData("OnTutorialNeededEvent");
                            e.Data["id"] = TutorialConsts.TUTORIAL_20;
                            e.Data["obj"] = cell.ChipGameObject;
                            Singleton<GameManager>.Instance.EventManager.CallOnTutorialNeededEvent(e);
                            return;
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Scans the window shrunk by four cells for resource-vein chips. The counter is checked before
    /// it is raised, so the request for tutorial 25 goes out on the third vein found.
    /// </summary>
    public void PlayTutor25()
    {
        Vector4 activeRect = ActiveRect;
        int count_25 = 0;
        for (int y = (int)activeRect.y + 4; y < activeRect.w - 4; ++y)
        {
            for (int x = (int)activeRect.x + 4; x < activeRect.z - 4; ++x)
            {
                Cell cell = GetCell(x, y);
                if (cell != null)
                {
                    if (cell.ChipGameObject != null)
                    {
                        if (cell.CellType == CellType.CT_ResourceVein)
                        {
                            if (count_25 > 1)
                            {
                                EventData e = new EventData("OnTutorialNeededEvent");
                                e.Data["id"] = TutorialConsts.TUTORIAL_25;
                                e.Data["obj"] = cell.ChipGameObject;
                                Singleton<GameManager>.Instance.EventManager.CallOnTutorialNeededEvent(e);
                                return;
                            }
                            count_25 += 1;
                        }
                    }
                }
            }
        }
    }

    public void PlayTutor11(Cell cell)
    {
        Singleton<GameManager>.Instance.Player.AddAnalyticsEvent("tutorial_lvl2_reached_chest");

        EventData e = new EventData("OnTutorialNeededEvent");
        e.Data["id"] = TutorialConsts.TUTORIAL_11;
        e.Data["obj"] = cell.ChestGameObject;
        Singleton<GameManager>.Instance.EventManager.CallOnTutorialNeededEvent(e);
    }

    private void PlayTutor43(GameObject obj)
    {
        EventData e = new EventData("OnTutorialNeededEvent");
        e.Data["id"] = TutorialConsts.TUTORIAL_43;
        e.Data["obj"] = obj;
        e.Data["destroyWithObject"] = true;
        Singleton<GameManager>.Instance.EventManager.CallOnTutorialNeededEvent(e);
    }

    /// <summary>
    /// Fires only for the level-five cell at (26,34). It points tutorial 45 at the locked button of
    /// the first obstacle entry the dictionary yields, with a (-200,-200) offset.
    /// </summary>
    private void PlayTutor45(Cell cell)
    {
        if(Singleton<GameManager>.Instance.Player.CurrentLevelNumber == 5 &&
            cell.BoardPos.x == 26 && cell.BoardPos.y == 34)
        {
            EventData e = new EventData("OnTutorialNeededEvent");
            e.Data["id"] = TutorialConsts.TUTORIAL_45;
            foreach (KeyValuePair<int, ObstacleUnlockingData> e1 in Singleton<GameManager>.Instance.Player.MatchBoardData.ObstaclesData)
            {               
                ObstacleUnlockingData o = e1.Value;
                e.Data["obj"] = o.LockedButton;
                break;
            }
            e.Data["offset"] = new Vector2(-200f, -200f);
            Singleton<GameManager>.Instance.EventManager.CallOnTutorialNeededEvent(e);
        }
    }

    public void PlayTutor5()
    {
        Vector4 activeRect = ActiveRect;

        // Scans the window shrunk by three cells and stops at the first cell holding an item in
        // rock. Tutorial 5 and its analytics event are sent only if not yet shown; otherwise it
        // returns without doing anything.
        for (int y = (int)activeRect.y + 3; y < activeRect.w - 3; ++y)
        {
            for (int x = (int)activeRect.x + 3; x < activeRect.z - 3; ++x)
            {
                Cell cell = GetCell(x, y);
                if(cell != null)
                {
                    if (cell.ItemInRockGameObject != null)
                    {
                        if (!Singleton<GameManager>.Instance.Player.IsTutorialShowed(TutorialConsts.TUTORIAL_5))
                        {
                            EventData e = new EventData("OnTutorialNeededEvent");
                            e.Data["id"] = TutorialConsts.TUTORIAL_5;
                            e.Data["obj"] = cell.ItemInRockGameObject;
                            e.Data["destroyWithObject"] = true;
                            Singleton<GameManager>.Instance.EventManager.CallOnTutorialNeededEvent(e);                                
                                Singleton<GameManager>.Instance.Player.AddAnalyticsEvent("tutorial_lvl1_rune_text_shown");                      
                        }
                        return;
                    }
                }                
            }
        }
    }

    private void PlayTutor32()
    {
        if (Singleton<GameManager>.Instance.Player.CurrentLevelNumber == Consts.FIVE &&
            !Singleton<GameManager>.Instance.Player.IsTutorialShowed(TutorialConsts.TUTORIAL_32))
        {
            // Each call on level five raises the shared RuneDock counter. From the second call,
            // once dialog Side-quest-1 has shown, tutorial 32 is requested after a two-second
            // delay. This repeats until the tutorial counts as shown.
            RuneDock.tutor32++;
            if (RuneDock.tutor32 >= 2 && Singleton<GameManager>.Instance.Player.IsDialogShowed("Side-quest-1"))
            {
                LeanTween.delayedCall(2f, () => {

                    EventData e = new EventData("OnTutorialNeededEvent");
                    e.Data["id"] = TutorialConsts.TUTORIAL_32;
                    Singleton<GameManager>.Instance.EventManager.CallOnTutorialNeededEvent(e);
                });
            }            
        }
    }

    private void PlayTutor40()
    {
        if (Singleton<GameManager>.Instance.Player.CurrentLevelNumber == Consts.TWO &&
           !Singleton<GameManager>.Instance.Player.IsTutorialShowed(TutorialConsts.TUTORIAL_40))
        {
            Vector4 activeRect = ActiveRect;

            // Scans the window, right and bottom edges excluded, for crate blockers past column 43
            // and row 13. Tutorial 40 is requested for each match until the shown check passes.
            for (int y = (int)activeRect.y; y < activeRect.w; ++y)
            {
                for (int x = (int)activeRect.x; x < activeRect.z; ++x)
                {
                    Cell cell = GetCell(x, y);
                    if (cell != null)
                    {                       
                        if (cell.BlockerGameObject != null && cell.TileType == TileType.TT_Crate &&
                            cell.BoardPos.x > 43 && cell.BoardPos.y > 13
                            && !Singleton<GameManager>.Instance.Player.IsTutorialShowed(TutorialConsts.TUTORIAL_40))
                        {
                            EventData e = new EventData("OnTutorialNeededEvent");
                            e.Data["id"] = TutorialConsts.TUTORIAL_40;
                            e.Data["obj"] = cell.BlockerGameObject;
                            e.Data["destroyWithObject"] = true;
                            Singleton<GameManager>.Instance.EventManager.CallOnTutorialNeededEvent(e);
                        }                       
                    }
                }
            }
        }
    }
}
