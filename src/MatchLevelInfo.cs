/*
 * A serializable record of a level's summary counts and settings, with the same fields that
 * MatchMapDataLoader fills.
 */
using UnityEngine;

[System.Serializable]
public class MatchLevelInfo
{
    public int ResourseVeinsCount;

    public int RocksCount;

    public int GroundTilesCount;

    public bool IsGoldChest;

    public int TreasureChestsCount;

    public int CratesAndDirts;

    public LevelType LevelType;

	public ScoresData Scores;

    public int LevelNumber;

    public int FewestMoves;
}
