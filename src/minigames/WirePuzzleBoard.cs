/*
 * Runs a drag-the-points wire puzzle: a level lists aim markers, lines and points, which are taken
 * from reusable pools and laid out on load. The player drags the nearest movable point, clamped to
 * a fixed world-space area. Each move refreshes the lines against the point positions and
 * recomputes which aims are highlighted. The puzzle is won when every aim is highlighted. With
 * IS_EDITOR_MODE set, any point or aim can be dragged, keys save their positions back into the
 * level data, and the win check is skipped.
 */
using System.Collections.Generic;
using UnityEngine;


namespace minigames
{
    public class WirePuzzleBoard : MinigameBase
    {
        /// <summary>
        /// Static, so it applies to every board at once.
        /// </summary>
        public static bool IS_EDITOR_MODE = false;

        /// <summary>
        /// Drag bounds in world units: OnPointMoved clamps a dragged point's x to [-3, 3.2] and its
        /// y to [-1.86, 1.95].
        /// </summary>
        const float LEFT_LIMIT = -3f;
        const float RIGHT_LIMIT = 3.2f;
        const float BOTTOM_LIMIT = -1.86f;
        const float TOP_LIMIT = 1.95f;
        const float POINT_TOUCH_RADIUS = 0.5f;

        public GameObject PointPrefab, PointAimPrefab, LinePrefab;
        public List<WirePuzzleLevelData> Levels;

        public WirePuzzleLevelData LevelData;

        /// <summary>
        /// Active objects keyed by their Id. ClearBoardForce and several loops index them from 0 to
        /// Count-1, so the ids are expected to form that range.
        /// </summary>
        private Dictionary<int, WirePoint> _aims = new Dictionary<int, WirePoint>();
        private Dictionary<int, WirePoint> _points = new Dictionary<int, WirePoint>();
        private Dictionary<int, WireLine> _lines = new Dictionary<int, WireLine>();

        /// <summary>
        /// Every object ever created for each kind; an inactive entry is free for reuse.
        /// </summary>
        private List<WirePoint> _pointsPool = new List<WirePoint>();
        private List<WirePoint> _pointsAimPool = new List<WirePoint>();
        private List<WireLine> _linesPool = new List<WireLine>();

        /// <summary>
        /// Offset from the pointer to the dragged point, captured on press, so the point keeps its
        /// position relative to the cursor instead of snapping to it.
        /// </summary>
        private float _dragDX;
        private float _dragDY;

        bool _isTouchDevice = true;
        int _currentTouchId = -1;

        WirePoint _drag = null;

        /// <summary>
        /// Pointer world position from the previous frame, used to detect movement; it also serves
        /// as the current pointer position in OnPointMoved.
        /// </summary>
        Vector2 _downGamePosOld;

        Camera _uiCamera;
        RectTransform _canvasRect;
        float _canvasScale;

        /// <summary>
        /// Deactivates every active object, which returns it to its pool, and empties the lookup
        /// dictionaries; the pooled objects themselves are kept.
        /// </summary>
        private void ClearBoardForce()
        {
            for (int i = 0; i < _aims.Count; i++)
            {
                _aims[i].AGameObject.SetActive(false);
            }
            _aims.Clear();
            for (int i = 0; i < _points.Count; i++)
            {
                _points[i].AGameObject.SetActive(false);
            }
            _points.Clear();
            for (int i = 0; i < _lines.Count; i++)
            {
                _lines[i].AGameObject.SetActive(false);
            }
            _lines.Clear();
        }

        /// <summary>
        /// Reuses and activates the first inactive pooled point, or instantiates a new one under
        /// the board, keeping its local transform. GetFreeAimPoint and GetFreeLine follow the same
        /// pattern with their own pools and prefabs.
        /// </summary>
        public WirePoint GetFreePoint()
        {
            WirePoint result = null;
            for (int i = 0; i < _pointsPool.Count; i++)
            {
                if (!_pointsPool[i].AGameObject.activeSelf)
                {
                    result = _pointsPool[i];
                    result.AGameObject.SetActive(true);
                    return result;
                }
            }

            GameObject go = Instantiate(PointPrefab, Vector3.zero, Quaternion.identity);
            go.transform.SetParent(transform, false);
            result = go.GetComponent<WirePoint>();
            _pointsPool.Add(result);

            return result;
        }

        public WirePoint GetFreeAimPoint()
        {
            WirePoint result = null;
            for (int i = 0; i < _pointsAimPool.Count; i++)
            {
                if (!_pointsAimPool[i].AGameObject.activeSelf)
                {
                    result = _pointsAimPool[i];
                    result.AGameObject.SetActive(true);
                    return result;
                }
            }

            GameObject go = Instantiate(PointAimPrefab, Vector3.zero, Quaternion.identity);
            go.transform.SetParent(transform, false);
            result = go.GetComponent<WirePoint>();
            _pointsAimPool.Add(result);

            return result;
        }

        public WireLine GetFreeLine()
        {
            WireLine result = null;
            for (int i = 0; i < _linesPool.Count; i++)
            {
                if (!_linesPool[i].AGameObject.activeSelf)
                {
                    result = _linesPool[i];
                    result.AGameObject.SetActive(true);
                    return result;
                }
            }

            GameObject go = Instantiate(LinePrefab, Vector3.zero, Quaternion.identity);
            go.transform.SetParent(transform, false);
            result = go.GetComponent<WireLine>();
            _linesPool.Add(result);

            return result;
        }

        /// <summary>
        /// A null level entry falls back to the first level; an index outside Levels throws.
        /// </summary>
        public override void ReloadFromData(int level)
        {
            LevelData = Levels[level];
            if (LevelData == null)
            {
                LevelData = Levels[0];
            }
            ReloadFromData();
        }

        /// <summary>
        /// Rebuilds the board from LevelData. Aims and lines are created before points, but lines
        /// are only drawn in UpdateAllLines once all points exist, since UpdateLine reads positions
        /// from _points. Each dictionary add throws if two entries share an Id.
        /// </summary>
        public void ReloadFromData()
        {
            _isTouchDevice = true;
            ClearBoardForce();
            _drag = null;
            _completed = false;

            //create aims
            for (int i = 0; i < LevelData.Aims.Count; i++)
            {
                WirePointData pd = LevelData.Aims[i];
                WirePoint p = GetFreeAimPoint();
                p.InitPoint(pd, i);
                _aims.Add(p.Id, p);
            }

            //create lines
            for (int i = 0; i < LevelData.Lines.Count; i++)
            {
                WireLine l = GetFreeLine();
                l.InitLine(LevelData.Lines[i]);
                _lines.Add(l.Id, l);
            }

            //create points
            for (int i = 0; i < LevelData.Points.Count; i++)
            {
                WirePointData pd = LevelData.Points[i];
                WirePoint p = GetFreePoint();
                p.InitPoint(pd, i);
                _points.Add(p.Id, p);
            }

            // TryHighlight also runs the win check, so a level already solved on load completes at
            // once.
            UpdateAllLines();

            TryHighlight();
        }

        /// <summary>
        /// Passes -1 where OnPointMoved passes the dragged point's id.
        /// </summary>
        private void UpdateAllLines()
        {
            for (int i = 0; i < _lines.Count; i++)
            {
                _lines[i].UpdateLine(_points, -1);
            }
        }

        /// <summary>
        /// Returns without winning in editor mode, with no level, or when any of the three
        /// collections is empty. Otherwise the puzzle is won only if every aim is highlighted.
        /// </summary>
        public void CheckWinCondition()
        {
            if (IS_EDITOR_MODE)
                return;

            if (LevelData == null)
                return;

            if (_points.Count == 0 || _aims.Count == 0 || _lines.Count == 0)
            {
                return;
            }

            foreach (KeyValuePair<int, WirePoint> point in _aims)
            {
                if (!point.Value.IsHighlighted)
                    return;
            }
            _completed = true;

            PlayFinalAnimation();
            OnWinMinigame();
            
        }

        /// <summary>
        /// Reloads the current LevelData, not one picked by index.
        /// </summary>
        public override void RestartMinigame()
        {
            ReloadFromData();
            CheckWinCondition();
        }

        /// <summary>
        /// Wins without checking the aims and drops any drag in progress.
        /// </summary>
        public override void SkipMinigame()
        {
            _skipped = true;
            _drag = null;
            PlayFinalAnimation();
            _completed = true;
            OnWinMinigame();
        }

        private void PlayFinalAnimation()
        {
        }

        void Update()
        {
            // Input stops once the puzzle is completed or skipped.
            if (_completed)
                return;

            UpdateInput();
        }

        protected void UpdateInput()
        {
            if (Input.GetMouseButtonDown(1))
            {
                Debug.Log("-> " + Input.mousePosition.ToString());
            }
            Vector2 pos = Input.mousePosition;
            Vector2 gamePos = ToGamePos(pos);

            // Compared before the stored position is overwritten; after this, _downGamePosOld
            // holds this frame's pointer position.
            bool notEquals = _downGamePosOld != gamePos;

            _downGamePosOld = gamePos;

            // Press and release take priority; movement is handled only on frames with neither,
            // and only when a point is held and the pointer has moved.
            if (Input.GetMouseButtonDown(0))
            {
                LeftMouseDownByPosition(gamePos);
            }
            else if (Input.GetMouseButtonUp(0))
            {
                LeftMouseUpByPosition(gamePos);
            }
            else if (notEquals && _drag)
            {
                OnPointMoved(gamePos);
            }
            
            if(IS_EDITOR_MODE)
                EditorWork(gamePos);
        }

        /// <summary>
        /// Converts screen to world through the UI camera; the Vector2 conversion drops the z
        /// component.
        /// </summary>
        private Vector2 ToGamePos(Vector2 downScreenPos)
        {
            return _uiCamera.ScreenToWorldPoint(downScreenPos);
        }


        /// <summary>
        /// Moves the dragged point to the pointer plus the press offset, clamped to the limits.
        /// Example: a point at (1.0, 0.5) pressed at (0.8, 0.4) gets offset (0.2, 0.1); a pointer
        /// at (2.9, 0) puts it at (3.1, 0.1), while a pointer at (3.5, 0) gives 3.7, clamped to
        /// 3.2. Highlights are recomputed only when some line reports a change.
        /// </summary>
        private void OnPointMoved(Vector2 pos)
        {
            if (_drag)
            {
                Vector3 newPosition = _drag.ATransform.position;
                newPosition.x = _downGamePosOld.x + _dragDX;
                newPosition.y = _downGamePosOld.y + _dragDY;

                if (newPosition.x < LEFT_LIMIT)
                    newPosition.x = LEFT_LIMIT;
                else if (newPosition.x > RIGHT_LIMIT)
                    newPosition.x = RIGHT_LIMIT;

                if (newPosition.y < BOTTOM_LIMIT)
                    newPosition.y = BOTTOM_LIMIT;
                else if (newPosition.y > TOP_LIMIT)
                    newPosition.y = TOP_LIMIT;

                _drag.ATransform.position = newPosition;
            }

            bool updated = false;
            for (int i = 0; i < _lines.Count; i++)
            {
                // _drag.Id is read outside the null check above, so this expects a dragged point;
                // UpdateInput only calls the method when one is held.
                if (_lines[i].UpdateLine(_points, _drag.Id))
                {
                    updated = true;
                }
            }
            if (updated)
            {
                TryHighlight();
            }
        }

        protected virtual void LeftMouseDownByPosition(Vector2 downGamePos, bool isFromUpdate = false)
        {
            _drag = GetPointByPos(downGamePos);
            if (_drag != null)
            {
                // Making the point the last sibling draws it above its siblings while it is
                // dragged.
                _drag.ATransform.SetAsLastSibling();
                _dragDX = _drag.ATransform.position.x - downGamePos.x;
                _dragDY = _drag.ATransform.position.y - downGamePos.y;
                MusicManager.playSound("WP_mouse_down");
            }
        }

        /// <summary>
        /// Every release runs the win check, whether or not a point was held.
        /// </summary>
        protected virtual void LeftMouseUpByPosition(Vector2 downGamePos)
        {
            if (_drag)
            {
                MusicManager.playSound("WP_mouse_up");
            }
            _drag = null;

            CheckWinCondition();
        }

        /// <summary>
        /// Picks the nearest point closer than 0.3 world units, considering only movable points
        /// unless editor mode is on. Example: points at distances 0.25 and 0.1 give the 0.1 one,
        /// while a single point at 0.35 gives null.
        /// </summary>
        private WirePoint GetPointByPos(Vector2 pos)
        {
            WirePoint result = null;
            float dist = 9999f;
            for (int i = 0; i < _points.Count; i++)
            {
                if (_points[i].IsMovable() || IS_EDITOR_MODE == true)
                {
                    float touchDist = Vector2.Distance(pos, _points[i].ATransform.transform.position);
                    if (touchDist < dist)
                    {
                        if (touchDist < 0.3f)
                        {
                            dist = (float)touchDist;
                            result = _points[i];
                        }
                    }
                }
            }
            // In editor mode aims compete too, with no 0.3 limit: any aim closer than the best
            // point so far replaces it, so when aims exist the nearest aim is returned unless a
            // point is closer.
            if (IS_EDITOR_MODE == true)
            {
                for (int i = 0; i < _aims.Count; i++)
                {
                    float touchDist = Vector2.Distance(pos, _aims[i].ATransform.position);
                    if (touchDist < dist)
                    {
                        dist = (float)touchDist;
                        result = _aims[i];
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Clears all aim highlights, then offers each line to each aim that is still unlit; an aim
        /// lit by one line is not tested against later lines. Ends with the win check.
        /// </summary>
        private void TryHighlight()
        {
            foreach (KeyValuePair<int, WirePoint> point in _aims)
            {
                point.Value.UnHighlight();
            }

            foreach (KeyValuePair<int, WireLine> line in _lines)
            {
                foreach (KeyValuePair<int, WirePoint> point in _aims)
                {
                    if (!point.Value.IsHighlighted)
                    {
                        point.Value.TryHighlight(line.Value);
                    }
                }
            }

            CheckWinCondition();
        }

        #region edit

        /// <summary>
        /// Editor keys: L reloads the level. 2 saves the points' current anchored positions as
        /// their start positions. 1 saves the aims' positions as both start and X/Y, and the
        /// points' positions as X/Y. R moves the points back to their saved X/Y and refreshes lines
        /// and highlights.
        /// </summary>
        private void EditorWork(Vector2 pos)
        {
            if (Input.GetKeyDown(KeyCode.L))
            {
                if (LevelData == null)
                {
                    Debug.LogError("Select level!");
                    return;
                }
                ReloadFromData();
            }

            if (LevelData == null)
                return;

            if (Input.GetKeyDown(KeyCode.Alpha2))
            {
                for (int i = 0; i < LevelData.Points.Count; i++)
                {
                    WirePointData pd = LevelData.Points[i];
                    // Looks points up by the data's Id, so level ids must match the ids the points
                    // were created with.
                    WirePoint p = _points[pd.Id];
                    Vector2 xy = p.ATransform.anchoredPosition;
                    pd.StartX = xy.x;
                    pd.StartY = xy.y;
                    // Writing pd back stores the change in the list; if WirePointData is a value
                    // type, editing pd alone would not.
                    LevelData.Points[i] = pd;
                }
                Debug.Log("SAVED");
            }
            else if (Input.GetKeyDown(KeyCode.Alpha1))
            {
                for (int i = 0; i < LevelData.Aims.Count; i++)
                {
                    WirePointData pd = LevelData.Aims[i];
                    WirePoint p = _aims[pd.Id];
                    Vector2 xy = p.ATransform.anchoredPosition;
                    pd.StartX = xy.x;
                    pd.StartY = xy.y;
                    pd.X = xy.x;
                    pd.Y = xy.y;
                    LevelData.Aims[i] = pd;
                }
                for (int i = 0; i < LevelData.Points.Count; i++)
                {
                    WirePointData pd = LevelData.Points[i];
                    WirePoint p = _points[pd.Id];
                    Vector2 xy = p.ATransform.anchoredPosition;
                    pd.X = xy.x;
                    pd.Y = xy.y;
                    LevelData.Points[i] = pd;
                }
            }
            else if (Input.GetKeyDown(KeyCode.R))
            {
                foreach (WirePointData pd in LevelData.Points)
                {
                    WirePoint p = _points[pd.Id];
                    Vector3 xy = p.ATransform.anchoredPosition;
                    xy.x = pd.X;
                    xy.y = pd.Y;

                    p.ATransform.anchoredPosition = xy;
                }
                for (int i = 0; i < _lines.Count; i++)
                {
                    _lines[i].UpdateLine(_points, -1);
                }

                TryHighlight();
            }
        }

        #endregion

        /// <summary>
        /// With a running GameManager that has a UI camera, uses that camera. Otherwise it
        /// initialises the music manager and localisation itself and falls back to Camera.main.
        /// Both branches need an object named "Canvas" with a Canvas component.
        /// </summary>
        private void Awake()
        {
            if (Singleton<GameManager>.Instance != null && Singleton<GameManager>.Instance.GameFlow != null && Singleton<GameManager>.Instance.GameFlow.GetUICamera() != null)
            {
                _uiCamera = Singleton<GameManager>.Instance.GameFlow.GetUICamera();
                Canvas canvas = GameObject.Find("Canvas").GetComponent<Canvas>();
                _canvasScale = canvas.scaleFactor;
                _canvasRect = canvas.gameObject.GetComponent<RectTransform>();

            }
            else
            {
                MusicManager.InitMusicManager();
                Localer.Init();

                _uiCamera = UnityEngine.Camera.main;
                Canvas canvas = GameObject.Find("Canvas").GetComponent<Canvas>();
                _canvasScale = canvas.scaleFactor;
                _canvasRect = canvas.gameObject.GetComponent<RectTransform>();
            }
        }
    }

}
