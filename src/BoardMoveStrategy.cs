/*
 * Moves the view with the play. After the player's own match (not a cascade) it asks the camera
 * mover to drift toward where the match happened (OnBoardCameraMove with the board, the swapped
 * cell and the number of removed cells); challenge levels keep a fixed camera. The cheat arrows
 * (BVT_MoveByArrows) move the camera to the given cell.
 * On a cave level the descent is the camera's way from its starting row down to the row where the
 * cave's lowest cells come into view. The cave meter's marker follows it (OnCaveMarkerPositionChanged
 * with the part done, 0 to 1); at the bottom the marker drops to the cave floor, the final cave
 * animation and the plant play, and CAVE_END_DELAY later the level is finished (BVT_CaveLevelFinished).
 */
using System.Collections.Generic;
using UnityEngine;

public class BoardMoveStrategy : IBoardStrategy
{
    private const float MARKER_STEP = 0.01f;
    private const float CAVE_END_DELAY = 3f;

    private MatchBoard _board;
    private ZActionWorker _worker;
    private bool _cave;
    private int _caveStartRow;
    private int _caveEndRow;
    private float _markerPosition;
    private bool _caveFinished;

    public BoardMoveStrategy()
    {
        _worker = new ZActionWorker();
    }

    public void OnInit(MatchBoard board)
    {
        _board = board;
        _cave = board.MatchBoardData.LevelType == LevelType.Cave;
        _caveFinished = false;
        _markerPosition = -1f;
        if (_cave)
        {
            InitCave(board);
        }
    }

    public void OnUnInit()
    {
    }

    public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aDellCell)
    {
        if (type != RefreshType.RT_Humman || aDellCell.Count == 0 || board.MatchBoardData.LevelType == LevelType.Challenge)
        {
            return;
        }

        EventData eventData = new EventData("OnBoardCameraMove");
        eventData.Data["board"] = board;
        eventData.Data["boardPos"] = lastCell;
        eventData.Data["cellCount"] = aDellCell.Count;
        Singleton<GameManager>.Instance.EventManager.CallOnBoardCameraMove(eventData);
    }

    public void Update(MatchBoard board, float dt)
    {
        _worker.UpdateActions(dt);
        if (_cave && !_caveFinished)
        {
            UpdateCaveMarker(board);
        }
    }

    public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
    {
        if (type == BoardValueType.BVT_MoveByArrows)
        {
            BoardPos target = board.GetExistantCells(boardPos);
            if (board.GetCell(target) != null)
            {
                board.MoveCameraToPos(target);
            }
        }
    }

    public void OnLevelComplete(MatchBoard board)
    {
    }

    /// <summary>
    /// The descent runs from the level's StartingPoint row (where the camera starts) to the row
    /// that shows the lowest row of the cave's cells at the bottom of the view.
    /// </summary>
    private void InitCave(MatchBoard board)
    {
        string[] startingPoint = board.MapData.GetPropertyAsString("StartingPoint").Split(',');
        _caveStartRow = System.Convert.ToInt32(startingPoint[1]);
        int lowestRow = _caveStartRow;
        for (int y = 0; y < board.BoardSize.y; y++)
        {
            for (int x = 0; x < board.BoardSize.x; x++)
            {
                Cell cell = board.GetCell(x, y);
                if (cell != null && cell.AreaIndex >= 0 && cell.CellType != CellType.CT_Empty)
                {
                    lowestRow = Mathf.Max(lowestRow, y);
                }
            }
        }
        _caveEndRow = Mathf.Max(_caveStartRow + 1, lowestRow - (int)board.halfAreSize.y);
        SendMarker(0f, false);
    }

    private static int CameraRow(MatchBoard board)
    {
        return board.ScreenPosToBoardPos(new Vector2(Screen.width / 2f, Screen.height / 2f)).y;
    }

    private void UpdateCaveMarker(MatchBoard board)
    {
        float position = Mathf.Clamp01((CameraRow(board) - _caveStartRow) / (float)(_caveEndRow - _caveStartRow));
        if (Mathf.Abs(position - _markerPosition) >= MARKER_STEP)
        {
            SendMarker(position, false);
        }

        if (position >= 1f && board.BoardState == GameBoardState.GBS_Normal)
        {
            FinishCave(board);
        }
    }

    private void SendMarker(float position, bool animated)
    {
        _markerPosition = position;
        EventData eventData = new EventData("OnCaveMarkerPositionChangedEvent");
        eventData.Data["Position"] = position;
        eventData.Data["Animated"] = animated;
        Singleton<GameManager>.Instance.EventManager.CallOnCaveMarkerPositionChangedEvent(eventData);
    }

    private void FinishCave(MatchBoard board)
    {
        _caveFinished = true;

        EventData marker = new EventData("OnCaveMarkerPositionChangedEvent");
        marker.Data["MoveToBotoom"] = true;
        Singleton<GameManager>.Instance.EventManager.CallOnCaveMarkerPositionChangedEvent(marker);

        Singleton<GameManager>.Instance.EventManager.CallOnPlayFinalCaveAnimation(new EventData("OnPlayFinalCaveAnimation"));

        CaveBottomAnimator plant = Object.FindObjectOfType<CaveBottomAnimator>();
        if (plant != null)
        {
            plant.PlayCollectPlantAnimation();
        }

        board.PauseType = BoardPauseType.BPT_Input;
        _worker.AddParalelAction(new ExecuteAction(() =>
        {
            board.SetBoardValue(BoardValueType.BVT_CaveLevelFinished);
        }, CAVE_END_DELAY));
    }
}
