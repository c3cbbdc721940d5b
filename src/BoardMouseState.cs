/*
 * Mouse input on the match board goes through a swappable state object held in the board's
 * MouseState, with the abstract base fixing the event interface and a type tag. The matching state
 * selects cells, swaps them by click or drag, and fires glowing chips on double-click. The
 * power-up state highlights the cells a power-up would hit while hovering, waits for a placement
 * and then either a confirming click or a drag, and then starts the power-up and installs a new
 * matching state. Shared data lives on MatchBoard.
 */
using UnityEngine;

public abstract class BoardMouseStateBase
{
    protected BoardMouseStateType _type;
    protected MatchBoard _board;

    public BoardMouseStateBase(MatchBoard board)
    {
        // Subclasses overwrite this tag in their constructors so callers can tell states apart
        // through GetStateType.
        _type = BoardMouseStateType.BMST_None;
        _board = board;
    }

    public BoardMouseStateType GetStateType() { return _type; }

    public abstract void MouseDown(Vector2 pos, int button);
    public abstract void MouseMove(Vector2 pos);
    public abstract void MouseUp(Vector2 pos, int button);
    public abstract void MouseDoubleClick(Vector2 pos);
    public abstract void OnDestroy();
}

public class BoardMouseMatchingState : BoardMouseStateBase
{
    /// <summary>
    /// Press position of the current gesture. Vector2.zero means no drag is pending, so a press
    /// exactly at the origin cannot start a drag swap.
    /// </summary>
    private Vector2 _mousepos;

    public BoardMouseMatchingState(MatchBoard board) : base(board) // constructor
    {
        _type = BoardMouseStateType.BMST_Matching;
    }

    public override void OnDestroy() { }

    /// <summary>
    /// A press on empty space passes null to clear the selection. A press on a cell reports itself
    /// to the board, records the drag start and tries to swap with the selected cell; with no
    /// selection, or a refused swap, the pressed cell becomes the selection.
    /// </summary>
    public override void MouseDown(Vector2 pos, int button)
    {
        _board.MousePressed = true;
        Cell cell = _board.GetCellOnPoint(pos);
        if (cell == null)
        {
            _board.SetSelectCell(cell);
        }
        else
        {
            _board.SetBoardValue(BoardValueType.BVT_OnMouseDownOnCell, 0, 0, cell.BoardPos);
            _mousepos = pos;
            Cell selCell = _board.GetSelectCell();
            if (selCell == null || !_board.SwapCell(cell, selCell))
                _board.SetSelectCell(cell);
        }
    }

    /// <summary>
    /// Turns a drag into one swap with a neighbour. Start (100, 200) and now (130, 195) give the
    /// offset (30, 5), with y taken as start minus current. Once its squared length exceeds
    /// SwapDist squared, x dominates, so the step is (1, 0) and the cell one column past the
    /// selection is swapped in.
    /// </summary>
    public override void MouseMove(Vector2 pos)
    {
        Cell cell = _board.GetSelectCell();
        if (cell != null && pos != Vector2.zero && _mousepos != Vector2.zero)
        {
            pos.x = pos.x - (int)_mousepos.x;
            pos.y = (int)_mousepos.y - pos.y;
            if (Vector2.SqrMagnitude(pos) > MatchConsts.SwapDist * MatchConsts.SwapDist)
            {
                if (Mathf.Abs(pos.x) > Mathf.Abs(pos.y))
                {
                    pos.x = pos.x / Mathf.Abs(pos.x);
                    pos.y = 0;
                }
                else
                {
                    pos.y = pos.y / Mathf.Abs(pos.y);
                    pos.x = 0;
                }

                pos.x += cell.BoardPos.x;
                pos.y += cell.BoardPos.y;

                Cell ncell = _board.GetCell((int)pos.x, (int)pos.y);
                _board.SwapCell(ncell, cell);
                // Clearing the start ends the gesture, so one press can trigger at most one drag
                // swap.
                _mousepos = Vector2.zero;
            }
        }

    }

    public override void MouseUp(Vector2 pos, int button)
    {
        _board.MousePressed = false;
        _mousepos = Vector2.zero;
    }

    public override void MouseDoubleClick(Vector2 pos)
    {
        Cell CellOnPoint;
        CellOnPoint = _board.GetCellOnPoint(pos);
        // Only a glowing chip can be fired this way, and only while moves remain; a move is used
        // up before the chip is blown.
        if (CellOnPoint != null && CellOnPoint.IsGlowingChip() && _board.MatchBoardData.MoveCount > 0)
        {
            _board.UseMove();
            _board.BlowSpecialChip(CellOnPoint);
        }
    }
}


public class BoardMousePowerUpState : BoardMouseStateBase
{
    /// <summary>
    /// Last hovered cell; HighlightCells does nothing while it stays the same.
    /// </summary>
    private Cell _prevMouseOverCell = null;
    /// <summary>
    /// Target of the power-up, set only when the power-up's CanGetCell test accepts the hovered
    /// cell.
    /// </summary>
    private Cell _highlightedCell = null;

    /// <summary>
    /// Area cells marked and trembling around the target, undone by ClearHighlightedCells.
    /// </summary>
    private System.Collections.Generic.List<Cell> _prevHighlightedCell = null;
    private System.Collections.Generic.List<GameObject> _highlighters;

    /// <summary>
    /// Two-click placement: BoardPos.Zero means nothing is placed, and a release where both
    /// positions match confirms use.
    /// </summary>
    private BoardPos _powerupPlacedPos;
    private BoardPos _prevPowerupPlacedPos;
    public BoardMousePowerUpState(MatchBoard board) : base(board) // constructor
    {
        _type = BoardMouseStateType.BMST_PowerUp;
        _prevHighlightedCell = new System.Collections.Generic.List<Cell>();
        _highlighters = new System.Collections.Generic.List<GameObject>();
        _highlightedCell = null;
        _prevMouseOverCell = null;
        _powerupPlacedPos = BoardPos.Zero;
        _prevPowerupPlacedPos = BoardPos.Zero;
    }

    public override void OnDestroy() { ClearHighlightedCells(); }

    /// <summary>
    /// Trace: the first click on (3,4) sets the placed position in MouseDown, and this release
    /// copies it into the previous slot. A second click on (3,4) makes both equal, so the power-up
    /// fires. A left release without a highlighted target, or any right release, returns the
    /// power-up and clears highlights.
    /// </summary>
    public override void MouseUp(Vector2 pos, int button)
    {
        if (button == 0)
        {
            if (_highlightedCell && _highlightedCell.Highlighted)
            {
                if (_board.IsPowerupDragging)
                {
                    bool bClickThrough = false;
                    // While dragging, an active action whose OnMouseDown returns true consumes the
                    // click, and the power-up is not used here.
                    foreach (PowerUpsBase action in _board.PowerUpWorker.GetAAction())
                    {
                        if (action != null && action.OnMouseDown(_highlightedCell))
                            bClickThrough = true;
                    }
                    if (!bClickThrough)
                        UsePowerUp();
                }
                else
                {
                    if (_prevPowerupPlacedPos != BoardPos.Zero && _prevPowerupPlacedPos == _powerupPlacedPos)
                    {
                        UsePowerUp();
                    }
                    else
                    {
                        _prevPowerupPlacedPos = _powerupPlacedPos;
                        if (_highlightedCell != null)
                            _powerupPlacedPos = _highlightedCell.BoardPos;
                        else
                            _powerupPlacedPos = BoardPos.Zero;
                    }
                }
            }
            else
            {
                _board.SetBoardValue(BoardValueType.BVT_ReturnPowerUp);

                ClearHighlightedCells();
            }
        }
        else if (button == 1)
        {
            _board.SetBoardValue(BoardValueType.BVT_ReturnPowerUp);

            ClearHighlightedCells();
        }
    }

    public override void MouseMove(Vector2 pos)
    {
        // The hit test uses a point one cell height above the pointer, as MouseDown does, so both
        // pick the same cell.
        Cell cell = _board.GetCellOnPoint(pos + new Vector2(0, MatchConsts.CELL_SIZE.y));
        HighlightCells(cell);

        // After a placement, moving onto another cell switches to drag mode and tells the cursor
        // it is no longer stuck.
        if (_powerupPlacedPos != BoardPos.Zero && cell != null && _powerupPlacedPos != cell.BoardPos)
        {
            _board.IsPowerupDragging = true;
            EventData evd = new EventData("OnUpdateMatch3Cursor");
            evd.Data["stucked"] = false;
            Singleton<GameManager>.Instance.EventManager.CallOnUpdateMatch3Cursor(evd);
        }
    }
     /// <summary>
     /// Ignored when no power-up is active or during a drag. A hit cell becomes the placed position
     /// and the cursor moves to its screen position; the cursor is attached only when nothing has
     /// been placed yet.
     /// </summary>
     public override void MouseDown(Vector2 pos, int button)
    {
        if (_board.ActivePowerUp == GameData.PowerUpType.None)
            return;

        if (_board.IsPowerupDragging)
            return;

        Cell cell = _board.GetCellOnPoint(pos + new Vector2(0, MatchConsts.CELL_SIZE.y));
        if (cell != null)
        {
            if (_prevPowerupPlacedPos == BoardPos.Zero && _powerupPlacedPos == BoardPos.Zero)
                PowerUpsBase.AttachPowerUpCursor(_board.ActivePowerUp, true);
            var v = _board.ConvertPositionFromLocalToScreenSpace(cell.transform.position);
            EventData evd = new EventData("OnUpdateMatch3Cursor");
            evd.Data["posX"] = v.x;
            evd.Data["posY"] = v.y;
            Singleton<GameManager>.Instance.EventManager.CallOnUpdateMatch3Cursor(evd);
            _powerupPlacedPos = cell.BoardPos;
        }
        else
            _powerupPlacedPos = BoardPos.Zero;
    }

    /// <summary>
    /// Sets the player's counter for this type to zero rather than lowering it, empties its meter,
    /// and raises the change and repaint events.
    /// </summary>
    private void DecreasePowerupCounter(GameData.PowerUpType powerType)
    {
        Singleton<GameManager>.Instance.Player.PowerUpCounter[powerType] = 0;
        EventData evd = new EventData("OnPowerUpChangedEvent");
        Singleton<GameManager>.Instance.EventManager.CallOnPowerUpChangedEvent(evd);
        Singleton<GameManager>.Instance.Player.PowerUpMeter[powerType] = 0.0f;
        Singleton<GameManager>.Instance.EventManager.CallOnRepaintPowerUpsMeter(null);
    }

    /// <summary>
    /// Does nothing if no action is created. Otherwise the active area moves to the target's area.
    /// Every type except Morningstar zeroes its counter, reports the use, hands the action to the
    /// power-up worker and leaves this state at once. Morningstar leaves after a 0.2 second delayed
    /// board action.
    /// </summary>
    private void UsePowerUp()
    {
        ZAction action = PowerUpsBase.Create(_board.ActivePowerUp, _highlightedCell.BoardPos, _board);
        if (action != null)
        {
            _board.MatchBoardData.ActiveArea = _highlightedCell.AreaIndex;
            _board.RecalcActiveArea();

            ClearHighlightedCells();

            if (_board.ActivePowerUp != GameData.PowerUpType.Morningstar)
            {
                DecreasePowerupCounter(_board.ActivePowerUp);

                var evd = new EventData("OnPowerUpUsedEvent");
                evd.Data["type"] = (int)_board.ActivePowerUp;
                Singleton<GameManager>.Instance.EventManager.CallOnPowerUpUsedEvent(evd);

                _board.PowerUpWorker.AddParalelAction(action);

                ReturnToMatchingState();
            }
            else
            {
                _board.AddParalelAction(new ExecuteAction(() => ReturnToMatchingState(), 0.2f));
            }
        }
    }

    public void ReturnToMatchingState()
    {
        // Detaching comes before ActivePowerUp is reset because it needs the current type.
        PowerUpsBase.DetachPowerUpCursor(_board.ActivePowerUp);

        _board.ActivePowerUp = GameData.PowerUpType.None;
        ClearHighlightedCells();
        // After this, the new state receives all mouse events instead of this object.
        _board.MouseState = new BoardMouseMatchingState(_board);
    }

    /// <summary>
    /// Runs only when the hovered cell changes. Eligibility uses the generic test, the Bomb test
    /// (also for Tornado) or the MorningStar test. Bomb, Morningstar, Lightning and Tornado each
    /// get their own area from GetCells. Any other type leaves the area empty, so only the target
    /// is marked.
    /// </summary>
    private void HighlightCells(Cell selCell)
    {
        System.Collections.Generic.List<Cell> cells = new System.Collections.Generic.List<Cell>();

        if (selCell != _prevMouseOverCell)
        {
            _prevMouseOverCell = selCell;

            bool bSelChanged = false;

            if (_highlightedCell)
            {
                if (_highlightedCell != selCell)
                {
                    _highlightedCell.Highlighted = false;
                    _highlightedCell = null;
                }
            }

            bool bCanGetCell = PowerUpsBase.CanGetCell(_board, selCell);

            var ePowerType = _board.ActivePowerUp;
            if (ePowerType == GameData.PowerUpType.Bomb || ePowerType == GameData.PowerUpType.Tornado)
                bCanGetCell = Bomb.CanGetCell(_board, selCell);
            if (ePowerType == GameData.PowerUpType.Morningstar)
                bCanGetCell = MorningStar.CanGetCell(_board, selCell);

            if (_highlightedCell != selCell)
                bSelChanged = true;

            if (bSelChanged)
                ClearHighlightedCells();

            if (bCanGetCell)
            {
                _highlightedCell = selCell;
                _highlightedCell.Highlighted = true;

                if (ePowerType == GameData.PowerUpType.Bomb)
                    cells = Bomb.GetCells(GameData.PowerUpType.Bomb, _board, selCell.BoardPos);

                if (ePowerType == GameData.PowerUpType.Morningstar)
                    cells = MorningStar.GetCells(GameData.PowerUpType.Morningstar, _board, selCell.BoardPos);

                if (ePowerType == GameData.PowerUpType.Lightning)
                    cells = Lightning.GetCells(GameData.PowerUpType.Lightning, _board, selCell.BoardPos);

                if (ePowerType == GameData.PowerUpType.Tornado)
                    cells = Tornado.GetCells(GameData.PowerUpType.Tornado, _board, selCell.BoardPos);

                if (cells.Count > 0 & bSelChanged)
                    foreach (Cell c in cells)
                    {
                        c.Highlighted = true;
                        c.ChipTremble = new CellTremble();
                        c.ChipTremble.StartTremble(0.02f, 100000f);
                        // Highlighters on blockers use the Blockers sorting layer, and each one is
                        // tracked so it can be destroyed later.
                        var iGameObject = MatchAnimFabrik.InstantiateObjectWithName("CellHighlighter", c.gameObject, true, false);
                        if (c.IsBlocker())
                            iGameObject.GetComponent<SpriteRenderer>().sortingLayerName = "Blockers";
                        _highlighters.Add(iGameObject);
                        _prevHighlightedCell.Add(c);
                    }
            }
        }
    }

    /// <summary>
    /// Destroys the highlighters and, for each tracked cell, removes its mark and tremble, putting
    /// its chip back at the local origin.
    /// </summary>
    private void ClearHighlightedCells()
    {
        foreach (var highlighter in _highlighters)
            GameObject.Destroy(highlighter);
        _highlighters.Clear();

        foreach (Cell c in _prevHighlightedCell)
        {
            c.Highlighted = false;

            if (c.ChipTremble != null)
            {
                if (c.ChipGameObject != null)
                {
                    c.ChipGameObject.transform.localPosition = Vector3.zero;
                }

                c.ChipTremble = null;
            }
        }

        _prevHighlightedCell.Clear();
    }

    public override void MouseDoubleClick(Vector2 pos)
    {

    }
}
