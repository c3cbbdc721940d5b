/*
 * A Unity component that runs the match-3 scene. Awake subscribes to EventManager events and
 * initializes the GameManager if that has not happened yet. Start asks the MapLoader for the
 * current level. The map callback waits until the UI is ready, then builds a MatchBoard with its
 * strategies and enables updates 0.1 seconds later. Each frame, Update counts level time and turns
 * the mouse or the first touch into press, release and move calls before ticking the board. Event
 * handlers save, finish or rebuild the board, and OnDestroy unsubscribes and uninitializes the
 * board.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

using  X_UniTMX;

public class MatchManager : MonoBehaviour
{
	public MapLoader Map;
	public GameObject BoardGameObject;
	public GameObject BoardBackgroundObject;
	public Camera Camera;

	private MatchBoard _gameBoard;
	private Canvas _canvas;
	/// <summary>
	/// This counts seconds since the last plain MouseUp, for double-click detection. It is set to
	/// -1 after a double click, which stops it counting until the next MouseUp resets it to 0.
	/// </summary>
	private float _lastMouseUpEventTimer;
	private Vector2 _lastMouseUpPosition;

	/// <summary>
	/// Update does nothing with the board until SetMapInitialized sets this.
	/// </summary>
	public bool _mapInitialized;
	private GUIStyle _debugStyle;

    /// <summary>
    /// This is passed to StartEndSequenceStrategy and BoardItemsStrategy. It is true when the
    /// player's level was saved, after a save event, or on a quick restart, and false after
    /// finishing a level.
    /// </summary>
    private bool _reloaded = false;

    float _loadTimer;

    private bool _isTouch;
    private int _touchId;
    /// <summary>
    /// _wasTouch and _wasOnUI keep the previous frame's values so that Update can detect press and
    /// release edges.
    /// </summary>
    private bool _wasTouch;
    private bool _wasOnUI;
    private Vector2 _touchPos;

    /// <summary>
    /// Accumulates frame time so that only whole seconds are added to StartLevelTime.
    /// </summary>
    private float _timer = 0;

    void Awake()
	{
		_loadTimer = 0;

		_debugStyle = new GUIStyle ();
		_debugStyle.normal.textColor = Color.white;

		_mapInitialized = false;

        _isTouch = false;
        _wasTouch = false;
        _touchId = 0;
        _touchPos = Vector2.zero;

        _timer = 0;

        // These handlers are on static events, so OnDestroy must remove each one. Otherwise a
        // destroyed manager would still be called.
        EventManager.OnQuickRestartLevelPressed += OnQuickRestartLevelPressed;
		EventManager.OnFinishLevelButtonPressed += OnFinishLevelButtonPressed;

        EventManager.OnEventFromResurrectWindowEvent += OnEventFromResurrectWindowEvent;
        EventManager.OnNeedSaveLevelEvent += OnNeedSaveLevelEvent;

        EventManager.OnStopUpdateBoard += StopUpdateBoard;
		MatchCheats.InputCheatcode = "";

        // A null EventManager is taken to mean the GameManager was never set up. In that case it
        // is initialized, set to the match-3 scene, loaded and given music here.
        if (Singleton<GameManager> .Instance.EventManager == null)
        {
            Singleton<GameManager>.Instance.Initialize();
            Singleton<GameManager>.Instance.GameFlow.SetCurrentScene(UIConsts.SCENE_ID.MATCH3);
            Singleton<GameManager>.Instance.Load();

            MusicManager.InitMusicManager();
        }

        // This is read after the possible Load, so the saved flag reflects the loaded player data.
        _reloaded = Singleton<GameManager>.Instance.Player.IsLevelSaved;
    }

    void OnDestroy()
    {
        EventManager.OnQuickRestartLevelPressed -= OnQuickRestartLevelPressed;
        EventManager.OnFinishLevelButtonPressed -= OnFinishLevelButtonPressed;
        EventManager.OnEventFromResurrectWindowEvent -= OnEventFromResurrectWindowEvent;
        EventManager.OnNeedSaveLevelEvent -= OnNeedSaveLevelEvent;
        EventManager.OnStopUpdateBoard -= StopUpdateBoard;

        if (_gameBoard != null)
        {
            _gameBoard.UnInit();
            _gameBoard = null;
        }
    }

	public MatchBoard GetGameBoard()
	{
		return _gameBoard;
	}

    void OnEventFromResurrectWindowEvent(EventData e)
    {
        // "resurrect" resumes normal play. "exitorretry_resurrect" zeroes the badge statistics and
        // star points. Any other command does nothing.
        string command = (string) e.Data["command"];
        if (command == "resurrect")
        {
            _gameBoard.BoardState = GameBoardState.GBS_Normal;
            _gameBoard.PauseType = BoardPauseType.BPT_None;
        }
        else if (command == "exitorretry_resurrect")
        {
            _gameBoard.MatchBoardData.BadgeStatistic.Badge = false;
            _gameBoard.MatchBoardData.BadgeStatistic.GroundTilesCollected = 0;
            _gameBoard.MatchBoardData.BadgeStatistic.TrasureChestsOpened = 0;
            _gameBoard.MatchBoardData.BadgeStatistic.ResourceVeinsDepleted = 0;
            _gameBoard.MatchBoardData.BadgeStatistic.ItemsInStonesCollected = 0;
            _gameBoard.MatchBoardData.BadgeStatistic.ClearedCrates = 0;
            _gameBoard.MatchBoardData.Scores.StarPoints = 0;
        }
    }

    public void  OnFinishLevelButtonPressed(EventData data)
	{
        // With "nextlvl", only the level number and randomIndex advance; the board is left
        // untouched. Once the level number passes 42 and randomIndex passes 31, AddRandom32Levels
        // is called.
        if (data.Data.ContainsKey("nextlvl"))
        {
            Singleton<GameManager>.Instance.Settings.User.CurrentLevelNumber += 1;
            Singleton<GameManager>.Instance.Player.randomIndex += 1;
            if(Singleton<GameManager>.Instance.Settings.User.CurrentLevelNumber > 42 && Singleton<GameManager>.Instance.Player.randomIndex > 31)
            {
                Singleton<GameManager>.Instance.Player.AddRandom32Levels();
            }
        }
        else
        {
            Debug.Log("OnFinishLevelButtonPressed Matchmanager");
            Singleton<GameManager>.Instance.Player.IsLevelFinished = false;
            _reloaded = false;

            // Without "nextlvl", the board finishes as if all level content were cleared.
            // _reloaded is set to false so a later load starts fresh.
            _gameBoard.FinishLevel(BoardValueType.BVT_AllLevelStuffCleared);
        }
	}

    public void OnNeedSaveLevelEvent(EventData data)
    {
        // The saved flag and _reloaded are set before saving, even when there is no board to save.
        Singleton<GameManager>.Instance.Player.IsLevelSaved = true;
        _reloaded = true;
        if (_gameBoard != null)
        {
            _gameBoard.SaveCurrentLevel();
        }
    }

	public void OnQuickRestartLevelPressed(EventData data)
	{
        Debug.Log("RESTARTING....");
        _reloaded = true;

        _gameBoard.SetBoardValue(BoardValueType.BVT_QuickReloadLevel);

        // Invoke finds the method by its string name, so renaming ReloadLevelAfterAnimation breaks
        // the restart. The 0.3-second delay gives the quick-reload board value time to act before
        // the board is torn down.
        Invoke("ReloadLevelAfterAnimation",  0.3f);
    }

    void ReloadLevelAfterAnimation()
    {
        // The new MatchBoard keeps _gameBoard non-null until OnMapLoaded replaces it with the
        // initialized board. _mapInitialized is not cleared here.
        _gameBoard.UnInit();
        _gameBoard = new MatchBoard();
        Map.LoadMap(Singleton<GameManager>.Instance.Settings.User.GetCurrentLevelName(), TryCallOnMapLoaded);
    }

	void  Start()
	{
        Singleton<GameManager>.Instance.AtlasFramesCache.PreloadAtlasFrames(MatchConsts.CELLS_ATLAS);
        Singleton<GameManager>.Instance.AtlasFramesCache.PreloadAtlasFrames(MatchConsts.CHIPS_ATLAS);

        // _loadTimer records the realtime at which loading started.
        Singleton<GameManager>.Instance.Settings.User.LastLevelWinTrigger = false;
        _loadTimer = Time.realtimeSinceStartup;
		// If Map is unset, no map loads, _mapInitialized stays false and Update never touches a
		// board.
		if (Map)
			Map.LoadMap(Singleton<GameManager>.Instance.Settings.User.GetCurrentLevelName(), TryCallOnMapLoaded);
		else
			Debug.LogError("Map is not set to MatchManager component!");
	}

	public void  OnMouseUp ()
    {
	    
	}

    void StopUpdateBoard(EventData eData)
    {
        // An event whose data has an "update" key resumes board updates. Any other data pauses
        // them. Both are skipped while there is no board.
        if (eData.Data.ContainsKey("update"))
        {
            if (_gameBoard != null)
                _gameBoard.DoNotUpdate = false;
        }

        else
        {
            if (_gameBoard != null)
                _gameBoard.DoNotUpdate = true;
        }
        
    }

	void  Update ()
    {
		if (!Singleton<GameManager>.Instance.Player.TimeStop)
		{
            _timer += Time.deltaTime;
            // The check is strictly greater than 1. With 0.4-second frames, the third frame brings
            // _timer to 1.2, adds one second and leaves 0.2.
            if (_timer > 1)
            {
                Singleton<GameManager>.Instance.Player.StartLevelTime += 1;
                _timer -= 1;
            }
		}

        if (_mapInitialized && !_gameBoard.DoNotUpdate)
	    {
	        float deltaTime = Time.deltaTime;
	        
	        if (MatchCheats.IsCheatEnabled)
	        {
	            MatchCheats.CheckMatchCheats(_gameBoard);
	        }

	        if (_gameBoard != null)
	        {
                // Either mouse button 0 or any touch counts as pressed, but only the first touch's
                // position and finger id are used.
                _isTouch = Input.GetMouseButton(0) || Input.touchCount > 0;

                bool isOnUI = false;
                if (_isTouch)
                {
                    if (Input.touchCount > 0)
                    {
                        _touchPos = Input.touches[0].position;
                        _touchId = Input.touches[0].fingerId;
                        // Input counts as "on UI" when the pointer is over a UI element, some
                        // window is open, or time is stopped. In all three cases the board gets no
                        // normal clicks.
                        isOnUI = UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(_touchId) || Singleton<GameManager>.Instance.GameFlow.IsSomeWindow() || Singleton<GameManager>.Instance.Player.TimeStop;

                        // A canceled touch is treated as a release in this same frame.
                        if (Input.touches[0].phase == TouchPhase.Canceled)
                        {
                            _isTouch = false;
                        }
                    }
                    else if (Input.GetMouseButton(0))
                    {
                        _touchPos = Input.mousePosition;
                        isOnUI = UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject() || Singleton<GameManager>.Instance.GameFlow.IsSomeWindow() || Singleton<GameManager>.Instance.Player.TimeStop;
                    }
                }

                // When MouseState is null or input is paused, no input is routed. _wasTouch and
                // _wasOnUI are still updated below, so a press made during the pause does not fire
                // later as a new edge.
                if (_gameBoard.MouseState!= null && _gameBoard.PauseType != BoardPauseType.BPT_Input)
                {
                    if (!isOnUI)
                    {
                        if (_lastMouseUpEventTimer >= 0)
                        {
                            _lastMouseUpEventTimer += deltaTime;
                        }

                        // A press edge becomes MouseDown and a release edge becomes MouseUp. The
                        // release is reported as the Right button if the previous frame was on UI.
                        if (_isTouch && !_wasTouch)
                        {
                            MouseDown(_touchPos, (int)MaterialsColors.EMouseButton.Left);
                        }
                        else if (!_isTouch && _wasTouch)
                        {
                            if (_wasOnUI)
                                MouseUp(_touchPos, (int)MaterialsColors.EMouseButton.Right);
                            else
                                MouseUp(_touchPos, (int)MaterialsColors.EMouseButton.Left);
                        }
                        else
                        {
                            // This runs every frame without an edge, even with nothing pressed,
                            // using the last known _touchPos.
                            MouseMove(_touchPos);
                        }
                    }
                    else
                    {
                        if (_isTouch && !_wasTouch)
                        {
                            // A press over UI only signals the board. A release over UI is passed
                            // on as a Right-button MouseUp.
                            _gameBoard.SetBoardValue(BoardValueType.BVT_OnUIClicked);
                        }
                        if (!_isTouch && _wasTouch)
                        {
                            MouseUp(_touchPos, (int)MaterialsColors.EMouseButton.Right);
                        }
                    }
                }

                _wasOnUI = isOnUI;
                _wasTouch = _isTouch;

                // The board ticks every frame once initialized, whether or not input was routed.
                _gameBoard.Update(deltaTime);
            }
	    }
	}

    /// <summary>
    /// This polls every 0.1 seconds through LeanTween until GameFlow exists and its UI creator is
    /// ready. There is no retry limit.
    /// </summary>
    void TryCallOnMapLoaded(Map map)
    {
        bool isScreenLoaded = false;
        if (Singleton<GameManager>.Instance.GameFlow != null)
        {
            isScreenLoaded = Singleton<GameManager>.Instance.GameFlow.IsUICreatorReady();
        }

        if(isScreenLoaded)
            OnMapLoaded(map);
        else
        {
            LeanTween.delayedCall(0.1f, () =>
            {
                TryCallOnMapLoaded(map);

            });
        }
    }

	void  OnMapLoaded (Map map)
    {
	    _gameBoard = new MatchBoard();

	    LevelType levelType = LevelType.Normal;
        // An existing MatchBoardShaker on the board object is reused, and one is added only when
        // missing.
        _gameBoard.BoardShaker = BoardGameObject.GetComponent<MatchBoardShaker>();
        if (_gameBoard.BoardShaker == null)
            _gameBoard.BoardShaker = BoardGameObject.AddComponent<MatchBoardShaker>();

        _gameBoard.EffectsContainer.transform.parent = this.gameObject.transform;

	    // The map property "cave" or "challenge" selects that level type. A missing or other value
	    // leaves Normal.
	    if (map.HasProperty("leveltype"))
	    {
	        string leveltype = map.GetPropertyAsString("leveltype");
	        if (leveltype == "cave")
	            levelType = LevelType.Cave;
	        else if (leveltype == "challenge")
                levelType = LevelType.Challenge;
	    }

        // Every board gets this strategy list. GlowCursorStrategy is added only when the player
        // has DowsingRod, and only two strategies receive _reloaded.
        _gameBoard.AddBoardStrategy(new SaveLoadStrategy());
	    _gameBoard.AddBoardStrategy(new CrateStrategy());
        _gameBoard.AddBoardStrategy(new StatisticStrategy());
        _gameBoard.AddBoardStrategy(new BackgroundStrategy(BoardBackgroundObject, false));
        _gameBoard.AddBoardStrategy(new ObstaclesStrategy(BoardGameObject));
        _gameBoard.AddBoardStrategy(new PortalStrategy());
        _gameBoard.AddBoardStrategy(new SignalsStrategy());
        _gameBoard.AddBoardStrategy(new TreasureChestStrategy());
	    _gameBoard.AddBoardStrategy(new ResourcesStrategy());
	    _gameBoard.AddBoardStrategy(new ResourceVeinStrategy());
	    _gameBoard.AddBoardStrategy(new PowerUpStrategy());
	    _gameBoard.AddBoardStrategy(new StartEndSequenceStrategy(_reloaded));
	    _gameBoard.AddBoardStrategy(new EffectsStrategy());
        _gameBoard.AddBoardStrategy(new BoardMoveStrategy());
        _gameBoard.AddBoardStrategy(new ItemInRockStrategy());
	    _gameBoard.AddBoardStrategy(new BoardItemsStrategy(_reloaded));
	    _gameBoard.AddBoardStrategy(new BonusUpgradesStrategy());
	    _gameBoard.AddBoardStrategy(new BonusGoalStrategy());

        if (Singleton<GameManager>.Instance.Player.DowsingRod)
		    _gameBoard.AddBoardStrategy(new GlowCursorStrategy());

        // The canvas is found by the object name "UICanvas". If it is absent, the board is
        // initialized with a null canvas.
        GameObject uiCanvasGameObject = GameObject.Find ("UICanvas");
		
		if(uiCanvasGameObject != null)
		{
			_canvas = uiCanvasGameObject.GetComponent<Canvas> ();
		}
		else
		{
            _canvas = null;
        }
		
		_gameBoard.Init(map, Camera, _canvas, levelType, this.GetComponent<MatchCameraZoomer>());

		_loadTimer = Time.realtimeSinceStartup - _loadTimer;

        // A level saved for the player is restored through a board value once Init has run.
        if (Singleton<GameManager>.Instance.Player.IsCurrentLevelSaved())
        {
            _gameBoard.SetBoardValue(BoardValueType.BVT_RestoreLevel);
        }

        // Updates and input start 0.1 seconds after Init, through SetMapInitialized.
        Invoke("SetMapInitialized", 0.1f);

        // LevelStarted is reported only when RestartCounter is 0. LevelResumed is reported
        // whenever a saved level exists, so both can fire for the same load.
        if (Singleton<GameManager>.Instance.Player.RestartCounter == 0)
        {
            MelvedexAnalyticsWrapper.LevelStarted(Singleton<GameManager>.Instance.Settings.User.GetCurrentLevelName());
        }

        if (Singleton<GameManager>.Instance.Player.IsCurrentLevelSaved())
        {
            
            MelvedexAnalyticsWrapper.LevelResumed(Singleton<GameManager>.Instance.Settings.User.GetCurrentLevelName());
        }

    }

    void SetMapInitialized()
    {
        _mapInitialized = true;
        // Hides the loader and clears TimeStop, so from here the level timer in Update runs.
        Singleton<GameManager>.Instance.EventManager.CallOnHideLoaderEvent(null);
        Singleton<GameManager>.Instance.Player.TimeStop = false;

        // Reaching level 5 raises the tutorial event each time the map finishes loading.
        if (Singleton<GameManager>.Instance.Player.CurrentLevelNumber == 5)
        {
            Singleton<GameManager>.Instance.EventManager.CallOnNeedTutor42Event(null);
        }
    }

    void  MouseDown ( Vector3 pos , int button  ){
		// The board gets the new position and a zero-time tick before the mouse-down value is set.
		// PauseType is read after both calls, so a pause either of them sets blocks this press.
		_gameBoard.MousePos = pos;
		_gameBoard.Update (0);
		_gameBoard.SetBoardValue(BoardValueType.BVT_OnMouseDown);
		if (_gameBoard.PauseType != BoardPauseType.BPT_Input)
		{
			_gameBoard.MouseState.MouseDown(pos, button);
		}
	}

    void  MouseUp ( Vector3 pos , int button  )
    {
	    // A second release within 1.5 seconds and 30 pixels counts as a double click. For example,
	    // releases at (100,100) and 0.8 seconds later at (110,120) are about 22.4 pixels apart,
	    // which qualifies. Setting the timer to -1 stops a third release from pairing with the
	    // second.
	    if (_lastMouseUpEventTimer <= 1.5f && _lastMouseUpEventTimer >= 0
                && Vector3.Distance(pos, _lastMouseUpPosition) <= 30)
	    {
		    _gameBoard.MouseState.MouseDoubleClick(pos);
		    _lastMouseUpEventTimer = -1;
		}
	    else
	    {
	        _lastMouseUpEventTimer = 0;
	        _lastMouseUpPosition = pos;
        }

        // The double-click check runs even while input is paused, but the plain MouseUp does not.
        if (_gameBoard.PauseType != BoardPauseType.BPT_Input)
		    _gameBoard.MouseState.MouseUp(pos, button);
	}

	void  MouseMove ( Vector3 pos  ){
		// While input is paused, MousePos is also left unchanged.
		if (_gameBoard.PauseType != BoardPauseType.BPT_Input)
		{
			_gameBoard.MousePos = pos;
			_gameBoard.MouseState.MouseMove(pos);
		}
	}
}
