/*
 * Puts the treasure chests on the board and opens them, as ResourceVeinStrategy does for veins. A
 * chest starts at each "TreasureChests" layer tile with a ChestType ("goldenkey" needs the gold key,
 * any other type a puzzle) and covers MatchConsts.TreasureChestSize cells, shifted left when its
 * art is flipped; it belongs to the area of its centre cell. The chests are the board data's
 * TreasureChestsData, indexed by Id, and count in the chest statistic.
 * A tap on a closed chest shows the chest pop-up; the pop-up's key or the won puzzle comes back as
 * OnChestKeyUsedEvent, and the chest opens once the key has flown to it: it pays gems and one chest
 * item into the level's inventory, counts as opened and its art goes. The cheat opens a chest at
 * once. Chests opened before a save stay open on restore, without paying again.
 */
using System.Collections.Generic;
using UnityEngine;

public class TreasureChestStrategy : IBoardStrategy
{
    private const string GOLDEN_KEY_CHEST = "goldenkey";
    private const float PUZZLE_OPEN_DELAY = 0.5f;

    private MatchBoard _board;
    private List<TreasureChest> _chests;
    private ZActionWorker _actionWorker;

    public TreasureChestStrategy()
    {
        _chests = null;
        _actionWorker = new ZActionWorker();
    }

    public void OnInit(MatchBoard board)
    {
        _board = board;
        _chests = board.MatchBoardData.TreasureChestsData;
        _chests.Clear();

        foreach (var layer in board.MapData.Layers)
        {
            if (layer.NameWithoutIndex != MatchConsts.CELL_TREASURECHESTS)
            {
                continue;
            }
            for (int x = 0; x < layer.Tiles.Width; x++)
            {
                for (int y = 0; y < layer.Tiles.Height; y++)
                {
                    var tile = layer.Tiles[x, y];
                    if (tile != null && tile.HasProperty("ChestType"))
                    {
                        AddChest(board, x, y, tile.GetPropertyAsString("ChestType"));
                    }
                }
            }
        }

        EventManager.OnChestKeyUsedEvent += OnChestKeyUsedEvent;

        if (Singleton<GameManager>.Instance.Player.IsCurrentLevelSaved())
        {
            foreach (int id in Singleton<GameManager>.Instance.Player.SavedActiveLevelData.BoardData.OpenedTreasureChests)
            {
                if (id >= 0 && id < _chests.Count)
                {
                    _chests[id].IsOpened = true;
                    HideChestArt(_chests[id], false);
                }
            }
        }
    }

    private void AddChest(MatchBoard board, int x, int y, string chestType)
    {
        TreasureChest chest = new TreasureChest();
        chest.Type = chestType == GOLDEN_KEY_CHEST ? TreasureChestType.TCT_ItemKey : TreasureChestType.TCT_PuzzleGame;
        chest.Pos = new BoardPos(x, y);

        Cell startCell = board.GetCell(x, y);
        if (startCell != null && startCell.ChestGameObject != null && startCell.ChestGameObject.transform.localScale.x < 0)
        {
            chest.Flipped = true;
            chest.Pos.x -= MatchConsts.TreasureChestSize.x - 1;
        }

        for (int x1 = 0; x1 < MatchConsts.TreasureChestSize.x; x1++)
        {
            for (int y1 = 0; y1 < MatchConsts.TreasureChestSize.y; y1++)
            {
                Cell chestCell = board.GetCell(chest.Pos.x + x1, chest.Pos.y + y1);
                if (chestCell != null)
                {
                    chest.Cells.Add(chestCell);
                }
            }
        }

        Cell centerCell = GetCenterCell(chest);
        int areaIndex = centerCell != null ? centerCell.AreaIndex : -1;
        if (areaIndex == -1)
        {
            foreach (Cell cell in chest.Cells)
            {
                if (cell.AreaIndex != -1)
                {
                    areaIndex = cell.AreaIndex;
                    break;
                }
            }
        }
        chest.AreaIndex = areaIndex == -2 ? 0 : areaIndex;

        chest.Id = _chests.Count;
        _chests.Add(chest);

        board.MatchBoardData.BadgeStatistic.TrasureChestsTotal++;
        if (board.MatchBoardData.AreaData.ContainsKey(chest.AreaIndex))
        {
            board.MatchBoardData.AreaData[chest.AreaIndex].BadgeStatistic.TrasureChestsTotal++;
        }
    }

    public void OnUnInit()
    {
        EventManager.OnChestKeyUsedEvent -= OnChestKeyUsedEvent;
    }

    public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aDellCell)
    {
    }

    public void Update(MatchBoard board, float dt)
    {
        _actionWorker.UpdateActions(dt);
    }

    public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
    {
        if (_chests == null)
        {
            return;
        }

        if (type == BoardValueType.BVT_OnMouseDownOnCell)
        {
            TreasureChest chest = GetChestByCell(board.GetCell(boardPos));
            if (chest != null && !chest.IsOpened && !board.MatchBoardData.IsChestWorks
                && MatchHelperTools.IsPointInRect(boardPos, board.ActiveRect))
            {
                ShowPopup(chest);
            }
        }
        else if (type == BoardValueType.BVT_UnlockTreasureChestByCheat)
        {
            TreasureChest chest = GetChestByCell(board.GetCell(boardPos));
            if (chest != null)
            {
                OpenChest(chest);
            }
        }
        else if (type == BoardValueType.BVT_UnlockTreasureChest)
        {
            if (id >= 0 && id < _chests.Count)
            {
                OpenChest(_chests[id]);
            }
        }
    }

    public void OnLevelComplete(MatchBoard board)
    {
    }

    private TreasureChest GetChestByCell(Cell cellToTest)
    {
        if (cellToTest != null && cellToTest.CellType == CellType.CT_TreasureChest)
        {
            foreach (TreasureChest chest in _chests)
            {
                if (chest.Cells.Contains(cellToTest))
                {
                    return chest;
                }
            }
        }
        return null;
    }

    private Cell GetCenterCell(TreasureChest chest)
    {
        return _board.GetCell(chest.Pos + MatchConsts.TreasureChestSize / 2);
    }

    private void ShowPopup(TreasureChest chest)
    {
        Cell centerCell = GetCenterCell(chest);
        Vector3 screenPos = _board.ConvertPositionFromLocalToScreenSpace(centerCell.transform.position);

        EventData eventData = new EventData("OnShowTreasureChestPopupEvent");
        eventData.Data["board"] = _board;
        eventData.Data["chestCenterCell"] = centerCell;
        eventData.Data["chestId"] = chest.Id;
        eventData.Data["x"] = screenPos.x;
        eventData.Data["y"] = screenPos.y;
        eventData.Data["finalX"] = screenPos.x;
        eventData.Data["finalY"] = screenPos.y;
        eventData.Data["flipped"] = chest.Flipped;
        Singleton<GameManager>.Instance.EventManager.CallOnShowTreasureChestPopupEvent(eventData);
    }

    /// <summary>
    /// The pop-up's key (itemType) or the won puzzle (puzzle). A key leaves the level's inventory
    /// at once; the chest opens when the key's flight is over.
    /// </summary>
    private void OnChestKeyUsedEvent(EventData e)
    {
        int chestId = (int)e.Data["chestId"];
        if (chestId < 0 || chestId >= _chests.Count)
        {
            return;
        }
        TreasureChest chest = _chests[chestId];

        float delay = PUZZLE_OPEN_DELAY;
        if (e.Data.ContainsKey("itemType"))
        {
            Singleton<GameManager>.Instance.Player.ObstacleItems.Remove((GameData.ItemType)(int)e.Data["itemType"]);
            delay = 0.4f + UIConsts.EFFECTS_FLY_OBSTACLE_DELAY_TIME + UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME;
        }

        _actionWorker.AddParalelAction(new ExecuteAction(() =>
        {
            OpenChest(chest);
        }, delay));
    }

    private void OpenChest(TreasureChest chest)
    {
        if (chest.IsOpened)
        {
            return;
        }
        chest.IsOpened = true;

        UserData player = Singleton<GameManager>.Instance.Player;
        Cell centerCell = GetCenterCell(chest);

        _board.MatchBoardData.BadgeStatistic.TrasureChestsOpened++;
        if (_board.MatchBoardData.AreaData.ContainsKey(chest.AreaIndex))
        {
            _board.MatchBoardData.AreaData[chest.AreaIndex].BadgeStatistic.TrasureChestsOpened++;
        }
        player.TreasureChestsUnlocked++;

        MapPointData mpdata = null;
        if (player.MapPointsData.TryGetValue(player.CurrentLevelNumber.ToString(), out mpdata))
        {
            if (!mpdata.OpenedTreasureChests.Contains(centerCell.GetUniqueId()))
            {
                mpdata.OpenedTreasureChests.Add(centerCell.GetUniqueId());
            }
        }

        MusicManager.playSound("treasure_chest_open");
        PayChest(centerCell);
        HideChestArt(chest, true);

        _board.AddScorePoints(centerCell, 50, false);
        _board.MatchBoardData.IsChestWorks = false;
        _board.UpdateBoardStatistic();
        DailyQuestManager.OnDailyQuestEvent(DailyQuestType.Open_X_TreasureChests, 1);
    }

    /// <summary>
    /// Gems in GameData.GemsInChest's range and one item of the gold chests' list, which goes into
    /// the level's inventory like a found item.
    /// </summary>
    private void PayChest(Cell centerCell)
    {
        UserData player = Singleton<GameManager>.Instance.Player;
        GameData gameData = Singleton<GameManager>.Instance.GameData;

        int gems = Random.Range((int)gameData.GemsInChest.x, (int)gameData.GemsInChest.y + 1);
        player.AddGems(gems);

        Vector3 screenPos = _board.ConvertPositionFromLocalToScreenSpace(centerCell.transform.position);
        List<GameData.ItemType> items = gameData.XMLItemsData.ItemsInGoldTreasureChest;
        if (items.Count == 0)
        {
            return;
        }
        BoardItemsStrategy.PutInLevelInventory(items[Random.Range(0, items.Count)], screenPos);
    }

    private void HideChestArt(TreasureChest chest, bool animated)
    {
        foreach (Cell cell in chest.Cells)
        {
            GameObject art = cell.ChestGameObject;
            if (art == null)
            {
                continue;
            }
            if (animated)
            {
                LeanTween.alpha(art, 0f, 0.5f).setOnComplete(() =>
                {
                    art.SetActive(false);
                });
            }
            else
            {
                art.SetActive(false);
            }
        }
    }
}
