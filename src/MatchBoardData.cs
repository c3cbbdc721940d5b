/*
 * Holds the serializable state of one match board level: area bounds and badge counters, obstacle
 * locks, treasure chests, resource veins, star thresholds, and move, match and resource tallies.
 * MatchBoardData.InitData resets all of it and creates fresh containers, seeding collected
 * resources from the player's saved level when one exists, so it must run before the collections
 * are used. The badge counters in BadgeStatistic feed CheckBadge, which records when the badge
 * state flips.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

[System.Serializable]
public class FieldAreaData : object
{
    public int Index;
    public BoardPos Center;
    public BoardPos BoundRectTL;
    public BoardPos BoundRectRB;
    public BadgeStatistic BadgeStatistic;
    public bool PlayedLevelTilesClearedSound;
    public bool PlayedBoardClearedSound;
    public int PortalGems;
    public bool Active= false;

    /// <summary>
    /// Starts the top-left corner at FIELD_SIZE on both axes and gives the area its own empty
    /// statistics.
    /// </summary>
    public FieldAreaData()
    {
        BoundRectTL.x = MatchConsts.FIELD_SIZE;
        BoundRectTL.y = MatchConsts.FIELD_SIZE;
        BadgeStatistic = new BadgeStatistic();
        PlayedBoardClearedSound = false;
        PlayedLevelTilesClearedSound = false;
        this.PortalGems = 0;
    }

    /// <summary>
    /// Center is the truncated midpoint of the bounds: TL (2,3) and RB (9,8) give delta (7,5),
    /// midpoint (5.5,5.5) and center (5,5).
    /// </summary>
    public void CalcCenter()
    {
        var delta = new Vector2(BoundRectRB.x - BoundRectTL.x, BoundRectRB.y - BoundRectTL.y);
        var c = new Vector2(BoundRectTL.x, BoundRectTL.y) + delta / 2;
        Center = new BoardPos((int)c.x, (int)c.y);
    }
}

/// <summary>
/// A lock over a group of cells. It records what unlocks it, its position and icon, whether it is
/// locked, unlocking or unlocked, and which areas it connects.
/// </summary>
public class ObstacleUnlockingData : System.Object
{
    public int Id;
    public int MinimapIconId;
    public int ResourceCount;
    public int UnlockedFromArea;
    public bool Flipped;
    public ResourceType ResourceType;
    public string Type;
    public string Item;
    public string Required;
    public string UnlockSound;
    public List<Cell> Cells; //te cells, ktoryi sa sa lockuju
    public BoardPos Center;
    public BoardPos CellPosWithType;
    public bool Unlocked;
    public bool Unlocking;
    public GameObject LockedButton;
    public HashSet<int> ConnectedAreas;

    public bool BlinkingLock = false;
    /// <summary>
    /// Portal obstacles never qualify; any other type needs the item named by Item in the player's
    /// obstacle items.
    /// </summary>
    public bool CouldBeUnlocked()
    {
        return Type != "portal"
            && Singleton<GameManager>.Instance.Player.ObstacleItems.Contains(GameData.GetInventoryItemFromString(Item));
    }

    public ObstacleUnlockingData()
    {
        Cells = new List<Cell>();
        ConnectedAreas = new HashSet<int>();
        // -1 marks an obstacle with no id and no unlocking area yet.
        Id = -1;
        UnlockedFromArea = -1;
        Required = AchievementConsts.BadgeType.Item.ToString();
        Unlocked = false;
        Unlocking = false;
        Flipped = false;
        CellPosWithType = BoardPos.Zero;
        BlinkingLock = false;
    }
}

/// <summary>
/// A chest covering Cells at Pos in one area; it defaults to the puzzle-game type.
/// </summary>
public class TreasureChest : System.Object
{
    public int Id;
    public TreasureChestType Type;
    public List<Cell> Cells;
    public BoardPos Pos;
    public bool IsOpened;
    public int AreaIndex;
    public bool Flipped;

    public TreasureChest()
    {
        // An Id and AreaIndex of -1 mean the chest is not placed yet.
        AreaIndex = -1;
        Id = -1;
        Cells = new List<Cell>();
        Pos = BoardPos.Zero;
        IsOpened = false;
        Type = TreasureChestType.TCT_PuzzleGame;
        Flipped = false;
    }
}

/// <summary>
/// A resource deposit spanning Cells. Capacity is checked by IsEmpty, and ShakeStrength and
/// ShakeTime hold its shake settings.
/// </summary>
public class ResourceVein
{
    public int Id;
    public ResourceType Type;
    public List<Cell> Cells;
    public BoardPos Pos;
    public float ShakeStrength;
    public float ShakeTime;
    public int Capacity;
    public bool Flipped;
    public int AreaIndex;
    public ResourceVein()
    {
        Cells = new List<Cell>();
        ShakeTime = 0;
        ShakeStrength = 0;
        Capacity = 0;
        AreaIndex = -1;
        Flipped = false;
        Id = -1;
    }


    /// <summary>
    /// Zero and negative capacity both count as empty.
    /// </summary>
    public bool IsEmpty()
    {
        return Capacity <= 0;
    }

    public BoardPos CenterPos()
    {
        return Pos + MatchConsts.ResourceVeinSize / 3;
    }
}
/// <summary>
/// Cleared-versus-total badge counters. Dirt, grass, sand, item totals, runes and map exploration
/// are kept here but play no part in CheckBadge.
/// </summary>
[Serializable]
public class BadgeStatistic
{
    public int TrasureChestsTotal;
    public int TrasureChestsOpened;
    public int ResourceVeinsTotal;
    public int ResourceVeinsDepleted;
    public int ClearedCrates;
    public int TotalCrates;
    public int ClearedDirt;
    public int TotalDirt;
    public int ClearedGrass;
    public int TotalGrass;
    public int ClearedSand;
    public int TotalSand;
    public int ClearedLevelTiles;
    public int TotalLevelTiles;
    public int TotalItems;
    public int CollectedItems;
    public int ItemsInStonesTotal;
    public int ItemsInStonesCollected;
    public int GroundTilesTotal;
    public int GroundTilesCollected;

    public bool Badge;
    public bool TriggeredBadge;

    public bool TriggeredLevelTilesCleared;


    public int RuneCount = 0;
    public int MapExplored = 0;
    public bool BonusGoal = false;

    /// <summary>
    /// Resets every counter and flag to zero or false.
    /// </summary>
    public void InitData()
    {
        Badge = false;
        ClearedLevelTiles = 0;
        TotalLevelTiles = 0;
        ClearedCrates = 0;
        TotalCrates = 0;
        TrasureChestsTotal = 0;
        TrasureChestsOpened = 0;
        TotalItems = 0;
        CollectedItems = 0;
        ClearedDirt = 0;
        TotalDirt = 0;
        ClearedGrass = 0;
        TotalGrass = 0;
        ClearedSand = 0;
        TotalSand = 0;
        ItemsInStonesCollected = 0;
        ItemsInStonesTotal = 0;
        ResourceVeinsTotal = 0;
        ResourceVeinsDepleted = 0;
        GroundTilesTotal = 0;
        GroundTilesCollected = 0;
        TriggeredBadge = false;
        TriggeredLevelTilesCleared = false;

        RuneCount = 0;
        MapExplored = 0;
        BonusGoal = false;
    }

    /// <summary>
    /// True while any level tile is still uncleared.
    /// </summary>
    public bool ContainsLevelTile() => ClearedLevelTiles < TotalLevelTiles;

    /// <summary>
    /// The badge holds only when all six pairs (level tiles, chests, veins, items in stones,
    /// crates, ground tiles) reach their totals, and a total of zero counts as done. TriggeredBadge
    /// is set when the result flips either way and is cleared only by InitData.
    /// </summary>
    public void CheckBadge()
    {
        bool allLevelTilesFinished = (ClearedLevelTiles >= TotalLevelTiles);
        bool allTrasureChestsOpened = (TrasureChestsOpened >= TrasureChestsTotal);
        bool allResourceVeinsDepleted = (ResourceVeinsDepleted >= ResourceVeinsTotal);
        bool allItemsCollected = (ItemsInStonesCollected >= ItemsInStonesTotal);
        bool allCratesCleared = (ClearedCrates >= TotalCrates);
        bool allGroundTilesConnected = (GroundTilesCollected >= GroundTilesTotal);
        var prevShow = Badge;
        Badge = allLevelTilesFinished && allTrasureChestsOpened && allResourceVeinsDepleted && allItemsCollected && allCratesCleared && allGroundTilesConnected;
        if (Badge != prevShow)
            TriggeredBadge = true;
    }
}

[Serializable]
public class ScoresData
{
    public int Stars;
    public int StarPoints;
    public int[] StarPointsNeeded;

    /// <summary>
    /// Star thresholds come from a target score. A value of zero or less becomes 2000, giving 1300,
    /// 1600 and 2000.
    /// </summary>
    public ScoresData(int scores)
    {
        StarPoints = 0;
        StarPointsNeeded = new int[3];

        // if scores isn't set, set it to default values
        if (scores <= 0)
            scores = 2000;

        // set to 1st star value to 65% 
        float fScoresPercent = scores * 0.65f;
        // to make it a multiple of 10
        fScoresPercent /= 10;
        // The cast truncates before scaling. For 1234 this gives 802.1, then 80.21, so the first
        // star needs 800. The second gives 987.2, then 98.72, so it needs 980. The third needs
        // 1234.
        StarPointsNeeded[0] = (int)fScoresPercent * 10;

        // set to 2nd star value to 80% 
        fScoresPercent = scores * 0.80f;
        // to make it a multiple of 10
        fScoresPercent /= 10;
        StarPointsNeeded[1] = (int)fScoresPercent * 10;

        // set to 3nd star value to 100% 
        StarPointsNeeded[2] = scores;

        Stars = 0;
    }
}

public class MatchBoardData
{
    public bool FlyingItemToInventory = false;
    public bool RestoreLevelFromSavedState = false;
    public LevelType LevelType;
    [Serializable]
    public class DictAreaData : SerializableDictionary<int, FieldAreaData> { }
    [Serializable]
    public class DictObstaclesData : SerializableDictionary<int, ObstacleUnlockingData> { }
    [Serializable]
    public class DictCollectedResources : SerializableDictionary<ResourceType, float> { }
    [Serializable]
    public class DictStartResources : SerializableDictionary<ResourceType, float> { }
    /// <summary>
    /// Timer state saved with the board: remaining time, the resource it applies to, and flags for
    /// freezing and for whether its window was shown.
    /// </summary>
    [Serializable]
    public class DoubleResouceTimer
    {
        public bool isPowerUpRefillTimer = false;
        public float timeLeft = 0.0f;
        public ResourceType resourceType = ResourceType.Gold;
        public bool timeFreezed = false,WindowShowed =false;
    }
    public DictAreaData AreaData;
    public DictObstaclesData ObstaclesData;
    public List<TreasureChest> TreasureChestsData;
    public List<ResourceVein> ResourceVeinsData;
    public DictCollectedResources CollectedResources;
    public DictStartResources StartResources;
    public List<GameData.PowerUpType> UsedPowerupsHistory;
    public bool IsChestWorks = false;

    /// <summary>
    /// Returns null when ActiveArea is at or past the number of areas. This getter resets a
    /// negative ActiveArea to 0, so reading it can change the field. ActiveArea is used as a
    /// dictionary key.
    /// </summary>
    public FieldAreaData ActiveAreaData
    {
        get
        {
            if (ActiveArea < AreaData.Count)
            {
                if (ActiveArea < 0)
                {
                    ActiveArea = 0;
                }
                return AreaData[ActiveArea];
            }

            return null;
        }
    }

    public ScoresData Scores;
    public int ExtraMoveCount;
    [NonSerialized]
    public int MovesLimit;
    public int MoveCount;
    public int JumpUsed;
    public float BoardMoveAdditionalSpeed;
    public int MovesUsed;
    public int PrevArea;
    public int ActiveArea;
    public int GoldTreasureChestKeysAvailable;
    public int SilverTreasureChestKeysAvailable;
    public BadgeStatistic BadgeStatistic;
    public int Match3;
    public int Match4;
    public int Match5;
    public int Match6;
    public int Match7;
    public int Timer;

    public bool ButtonResurrect;
    public bool ButtonWatchAd;

    public int FewestMoves;

    [NonSerialized]
    public bool AddedLastLevelTilesHint = false;

    public bool Initialized = false;

    public int visibleCellsOnMap;

    public List<GameData.ItemType> ObstacleItemsRemained;

    public DoubleResouceTimer doubleResouceTimerData;

    /// <summary>
    /// Creates every container, so it must run before they are used. Gold, stone and wood carry
    /// over from the player's saved level data when it exists; otherwise they start at zero.
    /// Power-up starts at zero, shields come from user settings, and the move count starts at 1000.
    /// </summary>
    public void InitData(int scores)
    {
        Initialized = true;
        FlyingItemToInventory = false;

        BadgeStatistic = new BadgeStatistic();
        BadgeStatistic.InitData();

        Scores = new ScoresData(scores);

        CollectedResources = new DictCollectedResources();

        if (Singleton<GameManager>.Instance.Player.SavedActiveLevelData != null)
        {
            CollectedResources.Add(ResourceType.Gold, Singleton<GameManager>.Instance.Player.SavedActiveLevelData.BoardData.CollectedResources[ResourceType.Gold]);
            CollectedResources.Add(ResourceType.Stone, Singleton<GameManager>.Instance.Player.SavedActiveLevelData.BoardData.CollectedResources[ResourceType.Stone]);
            CollectedResources.Add(ResourceType.Wood, Singleton<GameManager>.Instance.Player.SavedActiveLevelData.BoardData.CollectedResources[ResourceType.Wood]);
        }
        else
        {
            CollectedResources.Add(ResourceType.Gold, 0);
            CollectedResources.Add(ResourceType.Stone, 0);
            CollectedResources.Add(ResourceType.Wood, 0);
        }
        CollectedResources.Add(ResourceType.Powerup, 0);
        CollectedResources.Add(ResourceType.Shield, Singleton<GameManager>.Instance.Settings.User.Shields);


        AreaData = new DictAreaData();
        ObstaclesData = new DictObstaclesData();
        TreasureChestsData = new List<TreasureChest>();
        ResourceVeinsData = new List<ResourceVein>();
        MoveCount = 1000;
        MovesUsed = 0;
        JumpUsed = 0;
        BoardMoveAdditionalSpeed = 1.0f;
        ActiveArea = 0;
        GoldTreasureChestKeysAvailable = 0;
        SilverTreasureChestKeysAvailable = 0;
        Match3 = 0;
        Match4 = 0;
        Match5 = 0;
        Match6 = 0;
        Match7 = 0;
        ExtraMoveCount = 0;
        FewestMoves = 0;
        LevelType = LevelType.Normal;
        UsedPowerupsHistory = new List<GameData.PowerUpType>();
        IsChestWorks = false;
        RestoreLevelFromSavedState = false;
        AddedLastLevelTilesHint = false;
        visibleCellsOnMap = 0;
        ObstacleItemsRemained = new List<GameData.ItemType>();
        doubleResouceTimerData = new DoubleResouceTimer();
    }

    /// <summary>
    /// Checks the board-level statistics, not any area's own BadgeStatistic.
    /// </summary>
    public void CheckBadge()
    {
        this.BadgeStatistic.CheckBadge();
    }
}
