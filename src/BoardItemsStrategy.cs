/*
 * Hides items under the board's ground tiles (dirt, grass, sand) and crates, as Cell.HiddenItem,
 * and hands them out when their tile breaks (BVT_TileGet). A new level hides: the item each
 * item-locked obstacle needs (in the area it is opened from where it can; these are the board
 * data's ObstacleItemsRemained), a gold key for each gold-key chest, one resource pot, one
 * insta-charge (once a power-up is unlocked) and a few collectibles from the items data's ground
 * and crate lists (the statistic's TotalItems). A restored level has its items back from the save.
 * A found item: obstacle items, keys and collectibles go into the level's inventory (the player's
 * ObstacleItems and the inventory bar); a pot pays its resource; an insta-charge charges a
 * power-up that is empty. Each find is reported as BVT_HiddenItemFound.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoardItemsStrategy : IBoardStrategy
{
    private const int COLLECTIBLES_COUNT = 2;

    private MatchBoard _board;
    private bool _reloaded;
    private List<Cell> _groundHosts;
    private List<Cell> _crateHosts;

    public BoardItemsStrategy(bool reloaded)
    {
        _reloaded = reloaded;
        _groundHosts = new List<Cell>();
        _crateHosts = new List<Cell>();
    }

    public void OnInit(MatchBoard board)
    {
        _board = board;
        if (_reloaded && Singleton<GameManager>.Instance.Player.IsCurrentLevelSaved())
        {
            return;
        }
        HideItems();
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
        if (_board == null)
        {
            return;
        }

        if (type == BoardValueType.BVT_TileGet)
        {
            Cell cell = board.GetCell(boardPos);
            if (cell != null && cell.HiddenItem != GameData.ItemType.None && cell.CellType != CellType.CT_Rune)
            {
                FoundItem(cell);
            }
        }
        else if (type == BoardValueType.BVT_RestoreLevel)
        {
            RestoreRemainedItems();
        }
    }

    public void OnLevelComplete(MatchBoard board)
    {
    }

    private void HideItems()
    {
        _groundHosts.Clear();
        _crateHosts.Clear();
        for (int y = 0; y < _board.BoardSize.y; y++)
        {
            for (int x = 0; x < _board.BoardSize.x; x++)
            {
                Cell cell = _board.GetCell(x, y);
                if (cell == null || cell.AreaIndex < 0 || cell.HiddenItem != GameData.ItemType.None)
                {
                    continue;
                }
                if (cell.CellType == CellType.CT_Normal
                    && (cell.TileType == TileType.TT_Ground || cell.TileType == TileType.TT_Grass || cell.TileType == TileType.TT_Sand))
                {
                    _groundHosts.Add(cell);
                }
                else if (cell.CellType == CellType.CT_Crate && cell.IsBlocker())
                {
                    _crateHosts.Add(cell);
                }
            }
        }
        SharpTools.Shuffle(_groundHosts);
        SharpTools.Shuffle(_crateHosts);

        MatchBoardData data = _board.MatchBoardData;
        foreach (KeyValuePair<int, ObstacleUnlockingData> pair in data.ObstaclesData)
        {
            ObstacleUnlockingData obstacle = pair.Value;
            if (obstacle.Type == "portal" || string.IsNullOrEmpty(obstacle.Item) || obstacle.Required == null || !obstacle.Required.StartsWith("item"))
            {
                continue;
            }
            GameData.ItemType item = GameData.GetInventoryItemFromString(obstacle.Item);
            if (item != GameData.ItemType.None && HideItem(item, obstacle.UnlockedFromArea, true) != null)
            {
                data.ObstacleItemsRemained.Add(item);
            }
        }

        foreach (TreasureChest chest in data.TreasureChestsData)
        {
            if (chest.Type == TreasureChestType.TCT_ItemKey)
            {
                HideItem(GameData.ItemType.gold_treasure_chest_key, chest.AreaIndex, true);
            }
        }

        HideItem(MatchHelperTools.GetRandomResourcePot(), -1, false);
        if (MatchHelperTools.IsAnyPowerupUnlocked())
        {
            HideItem(MatchHelperTools.GetUniversalInstacharger(), -1, false);
        }

        CollectibleItemsData itemsData = Singleton<GameManager>.Instance.GameData.XMLItemsData;
        for (int i = 0; i < COLLECTIBLES_COUNT; i++)
        {
            // Collectibles take turns between ground tiles and crates.
            bool inCrate = (i % 2 == 1 && _crateHosts.Count > 0) || _groundHosts.Count == 0;
            List<GameData.ItemType> candidates = inCrate ? itemsData.ItemsInCrates : itemsData.ItemsInGroundTiles;
            List<Cell> hosts = inCrate ? _crateHosts : _groundHosts;
            if (candidates.Count == 0 || hosts.Count == 0)
            {
                continue;
            }
            Cell host = hosts[0];
            hosts.RemoveAt(0);
            host.HiddenItem = candidates[Random.Range(0, candidates.Count)];

            data.BadgeStatistic.TotalItems++;
            if (data.AreaData.ContainsKey(host.AreaIndex))
            {
                data.AreaData[host.AreaIndex].BadgeStatistic.TotalItems++;
            }
        }
    }

    /// <summary>
    /// Puts the item under a ground tile, or else a crate, of the given area (any area for -1). An
    /// item the level needs may go to another area when its own has no cell left, and is warned
    /// about when the board has none. Null when no cell is left.
    /// </summary>
    private Cell HideItem(GameData.ItemType item, int areaIndex, bool needed)
    {
        Cell host = TakeHost(_groundHosts, areaIndex) ?? TakeHost(_crateHosts, areaIndex);
        if (host == null && needed && areaIndex != -1)
        {
            host = TakeHost(_groundHosts, -1) ?? TakeHost(_crateHosts, -1);
        }
        if (host == null)
        {
            if (needed)
            {
                Debug.LogWarning("BoardItemsStrategy: no ground tile or crate left for " + item);
            }
            return null;
        }
        host.HiddenItem = item;
        return host;
    }

    private static Cell TakeHost(List<Cell> hosts, int areaIndex)
    {
        for (int i = 0; i < hosts.Count; i++)
        {
            if (areaIndex == -1 || hosts[i].AreaIndex == areaIndex)
            {
                Cell host = hosts[i];
                hosts.RemoveAt(i);
                return host;
            }
        }
        return null;
    }

    private void FoundItem(Cell cell)
    {
        GameData.ItemType item = cell.HiddenItem;
        cell.HiddenItem = GameData.ItemType.None;
        cell.GlowEffect = false;
        if (cell.HighlightEffect != null)
        {
            Object.Destroy(cell.HighlightEffect);
            cell.HighlightEffect = null;
        }

        Vector3 screenPos = _board.ConvertPositionFromLocalToScreenSpace(cell.transform.position);
        string itemName = GameData.GetStringFromInventoryItem(item);

        if (itemName.StartsWith("RP_"))
        {
            PayResourcePot(item, screenPos);
        }
        else if (itemName.StartsWith("Insta_"))
        {
            ChargePowerUp(item, screenPos);
        }
        else
        {
            AddToLevelInventory(cell, item, screenPos);
        }

        _board.SetBoardValue(BoardValueType.BVT_HiddenItemFound, (int)item, 0f, cell.BoardPos);
    }

    private void AddToLevelInventory(Cell cell, GameData.ItemType item, Vector3 screenPos)
    {
        string itemName = GameData.GetStringFromInventoryItem(item);
        MatchBoardData data = _board.MatchBoardData;

        data.ObstacleItemsRemained.Remove(item);
        if (!itemName.StartsWith("OB_") && item != GameData.ItemType.gold_treasure_chest_key)
        {
            data.BadgeStatistic.CollectedItems++;
            if (data.AreaData.ContainsKey(cell.AreaIndex))
            {
                data.AreaData[cell.AreaIndex].BadgeStatistic.CollectedItems++;
            }
        }

        PutInLevelInventory(item, screenPos);
    }

    /// <summary>
    /// The item goes into the level's inventory (the player's ObstacleItems and the inventory bar),
    /// shown flying up from screenPos; a chest's item goes in this way too.
    /// </summary>
    public static void PutInLevelInventory(GameData.ItemType item, Vector3 screenPos)
    {
        Singleton<GameManager>.Instance.Player.ObstacleItems.Add(item);

        EventData collected = new EventData("OnObstacleItemCollectedEvent");
        collected.Data["itemName"] = GameData.GetStringFromInventoryItem(item);
        collected.Data["x"] = screenPos.x;
        collected.Data["y"] = screenPos.y;
        Singleton<GameManager>.Instance.EventManager.CallOnObstacleItemCollectedEvent(collected);

        ShowItemAnimation(item, screenPos);
    }

    private void PayResourcePot(GameData.ItemType pot, Vector3 screenPos)
    {
        ResourceType resource = ResourceType.Gold;
        if (pot == GameData.ItemType.RP_stone)
        {
            resource = ResourceType.Stone;
        }
        else if (pot == GameData.ItemType.RP_wood)
        {
            resource = ResourceType.Wood;
        }
        int count = MatchHelperTools.GetResourceCountForPot();

        EventData eventData = new EventData("OnResourcePotCollectedEvent");
        eventData.Data["type"] = pot.ToString();
        eventData.Data["count"] = count;
        eventData.Data["x"] = screenPos.x;
        eventData.Data["y"] = screenPos.y;
        Singleton<GameManager>.Instance.EventManager.CallOnResourcePotCollectedEvent(eventData);

        _board.SetBoardValue(BoardValueType.BVT_ReceiveResource, (int)resource, count, BoardPos.Zero);
    }

    /// <summary>
    /// The universal insta-charge charges the first unlocked power-up that is empty; with none
    /// empty it gives nothing.
    /// </summary>
    private void ChargePowerUp(GameData.ItemType insta, Vector3 screenPos)
    {
        UserData player = Singleton<GameManager>.Instance.Player;
        GameData.PowerUpType powerUp = MatchHelperTools.GetPowerUpForInsta(insta);
        if (powerUp == GameData.PowerUpType.None || player.PowerUpsState[powerUp] <= 0)
        {
            powerUp = GameData.PowerUpType.None;
            foreach (GameData.PowerUpType candidate in MatchHelperTools.GetUnfilledPowerups())
            {
                if (player.PowerUpsState[candidate] > 0)
                {
                    powerUp = candidate;
                    break;
                }
            }
        }
        if (powerUp == GameData.PowerUpType.None)
        {
            return;
        }

        GameData.ItemType charge = MatchHelperTools.GetInstaForPowerUp(powerUp);
        player.PowerUpCounter[powerUp] = 1;
        player.PowerUpMeter[powerUp] = 1f;

        EventData eventData = new EventData("OnInstaChargeCollectedEvent");
        eventData.Data["itemName"] = GameData.GetStringFromInventoryItem(charge);
        eventData.Data["x"] = screenPos.x;
        eventData.Data["y"] = screenPos.y;
        Singleton<GameManager>.Instance.EventManager.CallOnInstaChargeCollectedEvent(eventData);

        ShowItemAnimation(charge, screenPos);
        Singleton<GameManager>.Instance.EventManager.CallOnPowerUpChangedEvent(new EventData("OnPowerUpChangedEvent"));
        Singleton<GameManager>.Instance.EventManager.CallOnRepaintPowerUpsMeter(new EventData("OnRepaintPowerUpsMeter"));
    }

    private static void ShowItemAnimation(GameData.ItemType item, Vector3 screenPos)
    {
        EventData anim = new EventData("OnItemCollectedShowAnimaion");
        anim.Data["x"] = screenPos.x;
        anim.Data["y"] = screenPos.y;
        anim.Data["item"] = item;
        anim.Data["moveup"] = true;
        anim.Data["count"] = 1;
        Singleton<GameManager>.Instance.EventManager.CallOnItemCollectedShowAnimaion(anim);
    }

    /// <summary>
    /// The obstacle items still hidden after a restore are the ones the saved cells hold.
    /// </summary>
    private void RestoreRemainedItems()
    {
        List<GameData.ItemType> remained = _board.MatchBoardData.ObstacleItemsRemained;
        remained.Clear();
        for (int y = 0; y < _board.BoardSize.y; y++)
        {
            for (int x = 0; x < _board.BoardSize.x; x++)
            {
                Cell cell = _board.GetCell(x, y);
                if (cell != null && cell.CellType != CellType.CT_Rune
                    && GameData.GetStringFromInventoryItem(cell.HiddenItem).StartsWith("OB_"))
                {
                    remained.Add(cell.HiddenItem);
                }
            }
        }
    }
}
