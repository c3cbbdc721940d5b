/*
 * The dowsing rod (added only when the player owns it): as the pointer moves over the board
 * (BVT_OnCellMouseEnter) it looks for an item hidden under a tile or crate within SEARCH_RADIUS
 * cells. With one near, the cursor's rod shows (OnDownsonRodEvent "enable") and glows the more, the
 * nearer the item ("alpha"); with none it hides ("disable"). The pointer right over a hidden item
 * marks its tile with the glow outline, which the cell keeps (and saves) until the item is found.
 */
using System.Collections.Generic;
using UnityEngine;

public class GlowCursorStrategy : IBoardStrategy
{
    /// <summary>
    /// The search covers a square of 7 by 7 cells around the pointer, and the radius also sets the
    /// glow. The alpha is 1 - distance / 4, so an item under the pointer gives 1 and one two cells
    /// away gives 0.5.
    /// </summary>
    private const int SEARCH_RADIUS = 3;

    private MatchBoard _board;
    private bool _rodShown;
    /// <summary>
    /// -1 is not a glow value the rod is given, so the first ShowRod after a reset always sends its
    /// alpha event.
    /// </summary>
    private float _rodAlpha;

    public GlowCursorStrategy()
    {
        _rodShown = false;
        _rodAlpha = -1f;
    }

    public void OnInit(MatchBoard board)
    {
        _board = board;
        // Resetting without sending "disable" lets the next pointer move start the rod afresh on a
        // new board.
        _rodShown = false;
        _rodAlpha = -1f;
    }

    public void OnUnInit()
    {
        HideRod();
    }

    public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aDellCell)
    {
    }

    public void Update(MatchBoard board, float dt)
    {
    }

    public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
    {
        // Events that arrive before OnInit has set the board are ignored.
        if (_board == null)
        {
            return;
        }

        if (type == BoardValueType.BVT_OnCellMouseEnter)
        {
            // This is null both when no hidden item is in reach and when the pointer is over no
            // cell, and either way the rod hides.
            Cell nearest = FindNearestHiddenItem(board, boardPos);
            if (nearest == null)
            {
                HideRod();
                return;
            }

            float distance = nearest.BoardPos.DistanceTo(boardPos);
            ShowRod(1f - distance / (SEARCH_RADIUS + 1));

            // The outline is made only when the pointer is exactly on the item and its tile object
            // exists. GlowEffect stops it from being made again on later passes.
            if (nearest.BoardPos == boardPos && !nearest.GlowEffect && nearest.TileGameObject != null)
            {
                nearest.GlowEffect = true;
                nearest.CreateGlowEffect(board);
            }
        }
        else if (type == BoardValueType.BVT_UnloadLevel)
        {
            HideRod();
        }
    }

    public void OnLevelComplete(MatchBoard board)
    {
    }

    private Cell FindNearestHiddenItem(MatchBoard board, BoardPos pos)
    {
        if (board.GetCell(pos) == null)
        {
            return null;
        }

        // The rectangle bounds the scan, and area.Test skips the cells that the circular matrix
        // leaves out of that square.
        Vector4 rect = new Vector4(pos.x - SEARCH_RADIUS, pos.y - SEARCH_RADIUS, pos.x + SEARCH_RADIUS, pos.y + SEARCH_RADIUS);
        CheckMatchMatrix area = new CheckMatchMatrix(rect);
        area.CreateCircularMatrix((int)(MatchConsts.CELL_SIZE.x * (SEARCH_RADIUS + 0.5f)), BoardPos.Zero);

        Cell nearest = null;
        float nearestDistance = float.MaxValue;
        for (int y = pos.y - SEARCH_RADIUS; y <= pos.y + SEARCH_RADIUS; y++)
        {
            for (int x = pos.x - SEARCH_RADIUS; x <= pos.x + SEARCH_RADIUS; x++)
            {
                if (!area.Test(x, y))
                {
                    continue;
                }
                Cell cell = board.GetCell(x, y);
                // Rune cells are skipped, so rocks holding runes never pull the rod, and neither
                // do locked cells.
                if (cell != null && cell.HiddenItem != GameData.ItemType.None && cell.CellType != CellType.CT_Rune && !cell.Locked)
                {
                    float distance = cell.BoardPos.DistanceTo(pos);
                    // The strict comparison keeps the first cell found on a tie, scanning rows
                    // from the lowest y and, within a row, from the lowest x.
                    if (distance < nearestDistance)
                    {
                        nearest = cell;
                        nearestDistance = distance;
                    }
                }
            }
        }
        return nearest;
    }

    private void ShowRod(float alpha)
    {
        // "enable" goes out once per showing. After that only changes in alpha are sent, so small
        // pointer moves do not flood the event manager.
        if (!_rodShown)
        {
            _rodShown = true;
            EventData enable = new EventData("OnDownsonRodEvent");
            enable.Data["enable"] = true;
            Singleton<GameManager>.Instance.EventManager.CallOnDownsonRodEvent(enable);
        }
        if (!Mathf.Approximately(alpha, _rodAlpha))
        {
            _rodAlpha = alpha;
            EventData glow = new EventData("OnDownsonRodEvent");
            glow.Data["alpha"] = alpha;
            Singleton<GameManager>.Instance.EventManager.CallOnDownsonRodEvent(glow);
        }
    }

    private void HideRod()
    {
        // Hiding twice sends nothing. Resetting _rodAlpha makes the next ShowRod resend its glow.
        if (!_rodShown)
        {
            return;
        }
        _rodShown = false;
        _rodAlpha = -1f;
        EventData disable = new EventData("OnDownsonRodEvent");
        disable.Data["disable"] = true;
        Singleton<GameManager>.Instance.EventManager.CallOnDownsonRodEvent(disable);
    }
}
