/*
 * The village upgrades that act on the board. Spawner: when a bomb or an amphora goes off, the
 * collect action may ask (BVT_RecreateGlowingPiece, with the piece's match size 5 or 4) for a new
 * one in the emptied cell; it is made there as a match of that size makes it. Compass: the compass
 * points at the rock rune nearest to the view's centre, again each time the camera has moved or a
 * rock is broken.
 */
using System.Collections.Generic;
using UnityEngine;

public class BonusUpgradesStrategy : IBoardStrategy
{
    private const float COMPASS_INIT_DELAY = 0.2f;

    private MatchBoard _board;
    private ZActionWorker _worker;

    public BonusUpgradesStrategy()
    {
        _worker = new ZActionWorker();
    }

    public void OnInit(MatchBoard board)
    {
        _board = board;
        if (Singleton<GameManager>.Instance.Player.UpgradeCompass)
        {
            _worker.AddParalelAction(new ExecuteAction(PointCompass, COMPASS_INIT_DELAY));
        }
    }

    public void OnUnInit()
    {
    }

    public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aDellCell)
    {
    }

    public void Update(MatchBoard board, float dt)
    {
        _worker.UpdateActions(dt);
    }

    public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
    {
        if (_board == null)
        {
            return;
        }

        if (type == BoardValueType.BVT_RecreateGlowingPiece)
        {
            Cell cell = board.GetCell(boardPos);
            if (cell != null && cell.WillHaveChip() && !cell.IsChip() && cell.FallingAction == null)
            {
                FlyCellToCenterAction.createGlowingPiece(board, cell, id);
            }
        }
        else if ((type == BoardValueType.BVT_CameraMoves || type == BoardValueType.BVT_TileGet)
            && Singleton<GameManager>.Instance.Player.UpgradeCompass)
        {
            PointCompass();
        }
    }

    public void OnLevelComplete(MatchBoard board)
    {
    }

    private void PointCompass()
    {
        BoardPos center = _board.ScreenPosToBoardPos(new Vector2(Screen.width / 2f, Screen.height / 2f));
        Cell nearest = null;
        float nearestDistance = float.MaxValue;
        foreach (Cell cell in _board.itemsInRock)
        {
            if (cell.CellType != CellType.CT_Rune || cell.ItemInRockGameObject == null)
            {
                continue;
            }
            float distance = cell.BoardPos.DistanceTo(center);
            if (distance < nearestDistance)
            {
                nearest = cell;
                nearestDistance = distance;
            }
        }
        if (nearest == null)
        {
            return;
        }

        EventData eventData = new EventData("OnCompasArrowEvent");
        eventData.Data["cell"] = nearest;
        Singleton<GameManager>.Instance.EventManager.CallOnCompasArrowEvent(eventData);
    }
}
