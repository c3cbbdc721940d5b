/*
 * Breaks the board's blockers (crates, ground and top-ground) beside a match. A blocker breaks
 * when a removed cell is next to it (up, down, left or right): after a match (OnMatch) and where a
 * power-up or special piece asks (BVT_CheckCrate, sent with the removed cell's position). Each
 * blocker gets one GetTileAction, which turns it into a normal cell, and scores POINTS_FOR_BLOCKER.
 * A blocker waits for its action's BVT_TileGet before it can be asked for again, so two matches in
 * one step break it once.
 */
using System.Collections.Generic;

public class CrateStrategy : IBoardStrategy
{
    private static readonly BoardPos[] Neighbours =
    {
        new BoardPos(0, -1), new BoardPos(0, 1), new BoardPos(-1, 0), new BoardPos(1, 0)
    };

    private HashSet<Cell> _breaking;

    public CrateStrategy()
    {
        _breaking = new HashSet<Cell>();
    }

    public void OnInit(MatchBoard board)
    {
        _breaking.Clear();
    }

    public void OnUnInit()
    {
        _breaking.Clear();
    }

    public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aDellCell)
    {
        foreach (Cell cell in aDellCell)
        {
            if (cell != null)
                BreakAround(board, cell.BoardPos);
        }
    }

    public void Update(MatchBoard board, float dt)
    {
    }

    public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
    {
        if (type == BoardValueType.BVT_CheckCrate)
        {
            BreakAround(board, boardPos);
        }
        else if (type == BoardValueType.BVT_TileGet)
        {
            Cell cell = board.GetCell(boardPos);
            if (cell != null)
                _breaking.Remove(cell);
        }
    }

    public void OnLevelComplete(MatchBoard board)
    {
    }

    private void BreakAround(MatchBoard board, BoardPos pos)
    {
        foreach (BoardPos offset in Neighbours)
        {
            Cell cell = board.GetCell(pos + offset);
            if (cell != null)
                TryBreak(board, cell);
        }
    }

    private void TryBreak(MatchBoard board, Cell cell)
    {
        if (!IsBreakableBlocker(cell) || _breaking.Contains(cell))
            return;

        _breaking.Add(cell);
        board.AddParalelAction(new GetTileAction(board, cell));
        board.AddScorePoints(cell, MatchConsts.POINTS_FOR_BLOCKER, false);
    }

    /// <summary>
    /// A blocker on an open, visible cell of a known area (GetTileAction counts it in its area's
    /// statistic); one in a locked area waits for its area.
    /// </summary>
    private bool IsBreakableBlocker(Cell cell)
    {
        return cell.CellType == CellType.CT_Crate && cell.IsBlocker() && !cell.Locked && cell.Visible
            && cell.AreaIndex >= 0;
    }
}
