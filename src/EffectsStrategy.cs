/*
 * The board's look-only reactions. BVT_ShineLevelTiles (sent when the camera arrives in a newly
 * opened area) sweeps a shine over the level tiles in view, staggered from the area's top-left
 * corner; a special piece's explosion (BVT_GlowChipExplosion) and a long cascade
 * (BVT_CascadeWith5MatchesCreated) shake the board.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Only OnSetValue reacts, and only once OnInit has stored a board; the other board callbacks stay
/// empty. Each value type maps to a single effect: the shine walks the active rectangle cell by
/// cell, and the two shakes differ only in their strength and time.
/// </summary>
public class EffectsStrategy : IBoardStrategy
{
    /// <summary>
    /// Explosions shake harder but more briefly than cascades: 0.05 for 0.3 s against 0.03 for 0.4
    /// s.
    /// </summary>
    private const float EXPLOSION_SHAKE_STRENGTH = 0.05f;
    private const float EXPLOSION_SHAKE_TIME = 0.3f;
    private const float CASCADE_SHAKE_STRENGTH = 0.03f;
    private const float CASCADE_SHAKE_TIME = 0.4f;

    private MatchBoard _board;

    public void OnInit(MatchBoard board)
    {
        _board = board;
    }

    public void OnUnInit()
    {
    }

    public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aDellCell)
    {
    }

    public void Update(MatchBoard board, float dt)
    {
    }

    public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
    {
        // Values sent before OnInit are dropped; after that, the board passed in is the one acted
        // on.
        if (_board == null)
        {
            return;
        }

        if (type == BoardValueType.BVT_ShineLevelTiles)
        {
            ShineLevelTiles(board);
        }
        else if (type == BoardValueType.BVT_GlowChipExplosion)
        {
            Shake(board, EXPLOSION_SHAKE_STRENGTH, EXPLOSION_SHAKE_TIME);
        }
        else if (type == BoardValueType.BVT_CascadeWith5MatchesCreated)
        {
            Shake(board, CASCADE_SHAKE_STRENGTH, CASCADE_SHAKE_TIME);
        }
    }

    public void OnLevelComplete(MatchBoard board)
    {
    }

    private void ShineLevelTiles(MatchBoard board)
    {
        FieldAreaData area = board.MatchBoardData.ActiveAreaData;
        if (area == null)
        {
            return;
        }

        // x and y are the first column and row and z and w the last, both included, so a rect of
        // (2,3,4,3) visits cells (2,3), (3,3) and (4,3).
        Vector4 rect = board.ActiveRect;
        for (int y = (int)rect.y; y <= rect.w; y++)
        {
            for (int x = (int)rect.x; x <= rect.z; x++)
            {
                Cell cell = board.GetCell(x, y);
                if (cell != null && cell.TileType == TileType.TT_LevelTile && cell.Visible)
                {
                    // Called before Shine, so the cell takes its delay from the active area.
                    cell.InitShineDelay(area);
                    cell.Shine();
                }
            }
        }
    }

    private static void Shake(MatchBoard board, float strength, float time)
    {
        // A board with no shaker skips the shake.
        if (board.BoardShaker != null)
        {
            board.BoardShaker.ShakeBoard(strength, time);
        }
    }
}
