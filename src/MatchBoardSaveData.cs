/*
 * The board's part of a saved level: the counters of MatchBoardData, the camera's board position,
 * the resources collected so far (every resource kind present, from 0), the area data, and which
 * chests, veins, obstacles and portals were opened or used.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class MatchBoardSaveData
{
    [Serializable]
    public class DictPortalsData : SerializableDictionary<int, int> { }

    public MatchBoardData.DoubleResouceTimer doubleResouceTimerData;
    public BoardPos BoardPosition;
    public ScoresData Scores;
    public int MoveCount;
    public int ExtraMoveCount;
    public int MovesUsed;
    public int ActiveArea;
    public int ActiveAreaIndex;
    public int GoldTreasureChestKeysAvailable;
    public int SilverTreasureChestKeysAvailable;
    public BadgeStatistic BadgeStatistic;
    public int Match3;
    public int Match4;
    public int Match5;
    public int Match6;
    public int Match7;
    public int FewestMoves;
    public int visibleCellsOnMap;
    public int Timer;
    public bool ButtonWatchAd;
    public bool ButtonResurrect;
    public MatchBoardData.DictCollectedResources CollectedResources;
    public MatchBoardData.DictAreaData AreaData;
    public List<int> OpenedTreasureChests;
    public List<ResourceVeinSaveData> OpenedResourceVeins;
    public List<int> OpenedObstacles;
    /// <summary>
    /// Gems collected in each portal, by portal id.
    /// </summary>
    public DictPortalsData PortalsData;

    public MatchBoardSaveData()
    {
        doubleResouceTimerData = new MatchBoardData.DoubleResouceTimer();
        BoardPosition = BoardPos.Zero;
        Scores = new ScoresData(0);
        BadgeStatistic = new BadgeStatistic();
        CollectedResources = new MatchBoardData.DictCollectedResources();
        foreach (ResourceType type in Enum.GetValues(typeof(ResourceType)))
        {
            CollectedResources[type] = 0f;
        }
        AreaData = new MatchBoardData.DictAreaData();
        OpenedTreasureChests = new List<int>();
        OpenedResourceVeins = new List<ResourceVeinSaveData>();
        OpenedObstacles = new List<int>();
        PortalsData = new DictPortalsData();
    }
}
