/*
 * Puts the chronicle runes in their rocks and frees them. Every rune cell of the map (the "Runes"
 * layer's isRune tiles) becomes a rock (TT_ItemRock) holding the next chronicle rune, shown through
 * the cell's item object; the rocks are the board's itemsInRock and count as ItemsInStonesTotal,
 * which the rune dock opens slots for. A rock breaks like a crate: a match beside it, or a power-up
 * asking with BVT_CheckCrate, gives it a GetTileAction. When that action reports the broken rock
 * (BVT_TileGet with TT_ItemRock as the old tile) the rune is collected: the cell turns into a
 * normal cell, the rune joins the player's runes, the statistic and score go up and the rune flies
 * to its dock slot. On the first two levels it also starts the arrows that lead the player to the
 * first rune (ScrollingBoardTutorial) and, on level one, to the rocks (ItemRockArrowTutorial).
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemInRockStrategy : IBoardStrategy
{
    private const float UI_EVENTS_DELAY = 0.1f;

    private static readonly BoardPos[] Neighbours =
    {
        new BoardPos(0, -1), new BoardPos(0, 1), new BoardPos(-1, 0), new BoardPos(1, 0)
    };

    private MatchBoard _board;
    private ZActionWorker _worker;
    private Dictionary<Cell, GameData.ItemType> _runes;
    private HashSet<Cell> _breaking;
    private GameObject _scrollingTutorial;
    private GameObject _itemRockTutorial;

    public ItemInRockStrategy()
    {
        _worker = new ZActionWorker();
        _runes = new Dictionary<Cell, GameData.ItemType>();
        _breaking = new HashSet<Cell>();
    }

    public void OnInit(MatchBoard board)
    {
        _board = board;
        _runes.Clear();
        _breaking.Clear();
        board.itemsInRock.Clear();

        List<GameData.ItemType> runeTypes = Singleton<GameManager>.Instance.GameData.GetItemsByGroup(GameData.ItemGroup.ChronicleRune);
        Singleton<GameManager>.Instance.Player.TotalRunesOnLevel = 0;

        for (int y = 0; y < board.BoardSize.y; y++)
        {
            for (int x = 0; x < board.BoardSize.x; x++)
            {
                Cell cell = board.GetCell(x, y);
                if (cell == null || cell.CellType != CellType.CT_Rune)
                {
                    continue;
                }

                // Each rock holds a different rune, so the dock gets one slot per rune.
                GameData.ItemType rune = runeTypes[_runes.Count % runeTypes.Count];
                _runes[cell] = rune;
                cell.HiddenItem = rune;
                cell.TileType = TileType.TT_ItemRock;
                cell.UpdateItemInRock();
                board.itemsInRock.Add(cell);

                board.MatchBoardData.BadgeStatistic.ItemsInStonesTotal++;
                if (board.MatchBoardData.AreaData.ContainsKey(cell.AreaIndex))
                {
                    board.MatchBoardData.AreaData[cell.AreaIndex].BadgeStatistic.ItemsInStonesTotal++;
                }
                Singleton<GameManager>.Instance.Player.TotalRunesOnLevel++;
            }
        }

        _worker.AddParalelAction(new ExecuteAction(SendRuneInit, UI_EVENTS_DELAY));
        StartTutorials();
    }

    public void OnUnInit()
    {
        DropTutorials();
    }

    private void DropTutorials()
    {
        if (_scrollingTutorial != null)
        {
            Object.Destroy(_scrollingTutorial);
        }
        if (_itemRockTutorial != null)
        {
            Object.Destroy(_itemRockTutorial);
        }
        _scrollingTutorial = null;
        _itemRockTutorial = null;
    }

    public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aDellCell)
    {
        foreach (Cell cell in aDellCell)
        {
            if (cell != null)
            {
                BreakAround(board, cell.BoardPos);
            }
        }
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

        if (type == BoardValueType.BVT_CheckCrate)
        {
            BreakAround(board, boardPos);
        }
        else if (type == BoardValueType.BVT_TileGet)
        {
            Cell cell = board.GetCell(boardPos);
            if (cell != null && (TileType)(int)value == TileType.TT_ItemRock && _runes.ContainsKey(cell))
            {
                _breaking.Remove(cell);
                CollectRune(cell);
            }
        }
        else if (type == BoardValueType.BVT_RestoreLevel)
        {
            RestoreCollectedRunes();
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
            if (cell != null && IsRock(cell) && !cell.Locked && cell.Visible && cell.AreaIndex >= 0 && !_breaking.Contains(cell))
            {
                _breaking.Add(cell);
                board.AddParalelAction(new GetTileAction(board, cell));
            }
        }
    }

    private bool IsRock(Cell cell)
    {
        return cell.CellType == CellType.CT_Rune && cell.TileType == TileType.TT_ItemRock;
    }

    private void CollectRune(Cell cell)
    {
        GameData.ItemType rune = _runes[cell];
        UserData player = Singleton<GameManager>.Instance.Player;

        cell.CellType = CellType.CT_Normal;
        cell.Enabled = true;
        cell.HiddenItem = GameData.ItemType.None;
        if (cell.ItemInRockGameObject != null)
        {
            Object.Destroy(cell.ItemInRockGameObject);
            cell.ItemInRockGameObject = null;
            cell.MiniMapRune = null;
        }

        _board.MatchBoardData.BadgeStatistic.ItemsInStonesCollected++;
        if (_board.MatchBoardData.AreaData.ContainsKey(cell.AreaIndex))
        {
            _board.MatchBoardData.AreaData[cell.AreaIndex].BadgeStatistic.ItemsInStonesCollected++;
        }

        player.ChronicleRunesOnlvl.Add((int)rune);
        player.ChronicleRunes.Add(rune);

        MapPointData mpdata = null;
        if (player.MapPointsData.TryGetValue(player.CurrentLevelNumber.ToString(), out mpdata))
        {
            if (!mpdata.DestroyedRocks.Contains(cell.GetUniqueId()))
            {
                mpdata.DestroyedRocks.Add(cell.GetUniqueId());
            }
        }

        _board.AddScorePoints(cell, MatchConsts.POINTS_FOR_ITEM_IN_ROCK, false);
        SendRuneCollected(cell, rune, false);

        _board.UpdateBoardStatistic();
        _board.SetMustRefresh(RefreshType.RT_Normal);

        if (_scrollingTutorial != null && !HasRuneLeft())
        {
            Object.Destroy(_scrollingTutorial);
            _scrollingTutorial = null;
        }
    }

    private bool HasRuneLeft()
    {
        foreach (Cell cell in _board.itemsInRock)
        {
            if (IsRock(cell))
            {
                return true;
            }
        }
        return false;
    }

    private void SendRuneInit()
    {
        EventData eventData = new EventData("OnChronicleRuneInit");
        eventData.Data["ItemsInStonesTotal"] = _board.MatchBoardData.BadgeStatistic.ItemsInStonesTotal;
        Singleton<GameManager>.Instance.EventManager.CallOnChronicleRuneInit(eventData);
    }

    private void SendRuneCollected(Cell cell, GameData.ItemType rune, bool noAnim)
    {
        Vector3 screenPos = _board.ConvertPositionFromLocalToScreenSpace(cell.transform.position);
        EventData eventData = new EventData("OnChronicleRuneCollectEvent");
        eventData.Data["x"] = screenPos.x;
        eventData.Data["y"] = screenPos.y;
        eventData.Data["itemName"] = GameData.GetStringFromInventoryItem(rune);
        if (noAnim)
        {
            eventData.Data["NoAnim"] = true;
        }
        Singleton<GameManager>.Instance.EventManager.CallOnChronicleRuneCollectEvent(eventData);
    }

    /// <summary>
    /// After a restore the saved cells tell which rocks are broken: their runes go back into the
    /// level's list and, without animation, into their dock slots; with no rune left the arrows go.
    /// </summary>
    private void RestoreCollectedRunes()
    {
        List<Cell> collected = new List<Cell>();
        foreach (KeyValuePair<Cell, GameData.ItemType> pair in _runes)
        {
            if (pair.Key.CellType != CellType.CT_Rune)
            {
                collected.Add(pair.Key);
            }
        }
        if (collected.Count == 0)
        {
            return;
        }
        if (!HasRuneLeft())
        {
            DropTutorials();
        }

        _worker.AddParalelAction(new ExecuteAction(() =>
        {
            foreach (Cell cell in collected)
            {
                Singleton<GameManager>.Instance.Player.ChronicleRunesOnlvl.Add((int)_runes[cell]);
                SendRuneCollected(cell, _runes[cell], true);
            }
        }, UI_EVENTS_DELAY * 2f));
    }

    /// <summary>
    /// The first levels' arrows to the first rune, while tutorials are on. They are UI objects on
    /// the scene's canvas and are dropped when the level unloads.
    /// </summary>
    private void StartTutorials()
    {
        int level = Singleton<GameManager>.Instance.Player.CurrentLevelNumber;
        if ((level != Consts.ONE && level != Consts.TWO) || _board.itemsInRock.Count == 0
            || !Singleton<GameManager>.Instance.Player.Tutorials)
        {
            return;
        }

        // Their positions are canvas-centred (UICreator.ConvertBoardPositionToScreenSpace).
        Transform canvas = Singleton<GameManager>.Instance.GameFlow.GetUICreator().CurrentCanvas.transform;
        Cell rune = _board.itemsInRock[0];

        _scrollingTutorial = new GameObject("ScrollingBoardTutorial", typeof(RectTransform));
        _scrollingTutorial.transform.SetParent(canvas, false);
        _scrollingTutorial.AddComponent<ScrollingBoardTutorial>().InitTutorial(_board, rune);

        if (level == Consts.ONE)
        {
            _itemRockTutorial = new GameObject("ItemRockArrowTutorial", typeof(RectTransform));
            _itemRockTutorial.transform.SetParent(canvas, false);
            _itemRockTutorial.AddComponent<ItemRockArrowTutorial>().InitTutorial(_board, new List<Cell>(_board.itemsInRock), rune);
        }
    }
}
