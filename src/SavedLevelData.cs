/*
 * A level left in the middle, as the player's profile keeps it: every cell by its unique id
 * (x * 10000 + y), the board's counters and collected resources, and the obstacle items held in
 * the level's inventory. A new one is empty and ready to be written.
 */
using System;

[Serializable]
public class SavedLevelData
{
    [Serializable]
    public class DictCells : SerializableDictionary<int, CellSaveData> { }

    public DictCells Cells;
    public MatchBoardSaveData BoardData;
    public UserData.DictInventoryItems InGameInventoryItems;

    public SavedLevelData()
    {
        Cells = new DictCells();
        BoardData = new MatchBoardSaveData();
        InGameInventoryItems = new UserData.DictInventoryItems();
    }
}
