/*
 * Runs a bomb power-up that takes the eligible cells in the 3x3 block around its position. Start
 * sets a glow explosion value on the centre cell and queues cell collection on a private worker
 * that only Update advances. Collection fills _cells and then marks the power-up complete. End
 * scores and flags those cells, queues the collect and fly-to-centre actions, empties the list and
 * schedules a board refresh.
 */
using System.Collections.Generic;
using UnityEngine;

public class Bomb : PowerUpsBase {
    /// <summary>
    /// Filled by StartGetCell and read by End, which clears it once its actions are queued.
    /// </summary>
    List<Cell> _cells;
    /// <summary>
    /// Private action queue; its actions run only as Update calls UpdateActions.
    /// </summary>
    private ZActionWorker _worker;

    public Bomb() {
        _cells = new List<Cell>();
        _worker = new ZActionWorker();
    }

    public override void Start() {
        base.Start();

        _worker.AddParalelAction(new ExecuteAction(() => {
            StartGetCell();
        }, 0.2f));

        Cell cell = _board.GetCell(_pos.x, _pos.y);
        if (cell != null) {
            _board.SetBoardValue(BoardValueType.BVT_GlowChipExplosion, 4, 0, cell.BoardPos);
        }
    }

    private void StartGetCell() {
        var cells = GetCells(GameData.PowerUpType.Bomb, _board, _pos);

        foreach (Cell cell in cells) {
            _cells.Add(cell);

            // Every collected cell goes into _cells, but only special tiles above TT_Normal_2 that
            // are not blockers, ice or chains also get their own GetTileAction.
            if (cell.TileType > TileType.TT_Normal_2 && !cell.IsBlocker() && !cell.IsIce() && !cell.IsChain()) {
                ZAction action = new GetTileAction(_board, cell);
                _board.AddParalelAction(action);
            }
        }

        // Completion is set only after _cells is filled, so the cleanup in End works on the
        // gathered cells.
        SetComplete();
    }

    public override void End() {
        base.End();
        foreach (Cell cell in _cells) {
            cell.DestroyedWithBombOrPowerup = true;

            if (cell.IsIce()) {
                cell.RemoveIceWithBomb = true;
            }

            if (cell.IsGem()) {
                _board.SetBoardValue(BoardValueType.BVT_CollectPortalGem, 0, 0, cell.BoardPos);
            }

            _board.AddScorePoints(cell, MatchConsts.POINTS_FOR_BOMBAMPHORA_PER_PIECE, false);
        }

        _board.MatchCore.CheckPowerUpChips(_board, _cells);
        _board.OnMatch(RefreshType.RT_None, BoardPos.Zero, _cells);

        var finishAct = new GetCellAction(_board, _cells, true);
        finishAct.SetDuration(0.6f);
        _board.AddAction(finishAct);

        _board.SetBoardValue(BoardValueType.BVT_EndBonus, 1, 0, BoardPos.Zero);

        _board.AddParalelAction(new FlyCellToCenterAction(_board, _cells, false));

        _cells.Clear();
        // The refresh waits 0.65f, a little longer than the 0.6f duration set on finishAct.
        _board.AddParalelAction(new ExecuteAction(() => {
            _board.SetMustRefresh(RefreshType.RT_Normal);
        }, 0.65f));
    }

    public override void Update(float dt) {
        _worker.UpdateActions(dt);
    }

    public override bool CanRunBonus() {       
        Cell cell = _board.GetCell(_pos.x, _pos.y);
        if (cell != null) {
            // Since && binds tighter than ||, the first test is IsChip with a tile above TT_None;
            // a crate, a rune, a tile between TT_Normal_2 and TT_Crate, or a level tile also
            // qualifies on its own.
            if (cell.IsChip() && cell.TileType > TileType.TT_None || cell.CellType == CellType.CT_Crate || cell.CellType == CellType.CT_Rune || (cell.TileType > TileType.TT_Normal_2 && cell.TileType < TileType.TT_Crate) || cell.TileType == TileType.TT_LevelTile) {
                return true;
            } 
        }

        return false;
    }

    public override bool CanFinishBonus() {
        // Never reports finishing on its own.
        return false;
    }

    public static List<Cell> GetCells(GameData.PowerUpType type, MatchBoard board, BoardPos pos) {
        List<Cell> cells = new List<Cell>();

        // x is the radius: with x = 1, w and h each run from -1 to 1, which checks 9 cells
        // including the centre. Runes pass CanGetCell but are dropped here.
        int x = 1;
        for (int w = -x; w <= x; w++) {
            for (int h = -x; h <= x; h++) {
                Cell cell = board.GetCell(pos.x + w, pos.y + h);

                if (CanGetCell(board, cell) && cell.CellType != CellType.CT_Rune) {
                    cells.Add(cell);
                }
            }
        }

        return cells;
    }

    public static bool CanGetCell(MatchBoard board, Cell tc) {
        if (tc) {
            // Precedence makes this enabled, unlocked, movable chips OR any rune, crate, special
            // tile or level tile, so those kinds qualify even when disabled or locked. Every
            // candidate must also lie inside the board's active rect.
            if (tc.Enabled && tc.IsChip() && !tc.Locked && !tc.ChipAttributes.ContainsAttr(CellAttribute.CA_DontMove) || (tc.CellType == CellType.CT_Rune || tc.CellType == CellType.CT_Crate || (tc.TileType > TileType.TT_Normal_2 && tc.TileType < TileType.TT_Crate) || tc.TileType == TileType.TT_LevelTile)) {
                if (MatchHelperTools.IsPointInRect(tc.BoardPos, board.ActiveRect)) {
                    return true;
                }
            }
        }

        return false;
    }
}
