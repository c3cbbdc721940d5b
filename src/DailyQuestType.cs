/*
 * Lists the daily quest kinds that Unity can serialize, from the None placeholder to
 * Complete_X_BonusGoals.
 */
using Random = System.Random;

[System.Serializable]
public enum DailyQuestType
{
    /// <summary>
    /// None is -1, so the first real quest, Win_X_levels, is 0 and the last, Complete_X_BonusGoals,
    /// is 23.
    /// </summary>
    None = -1,

    Win_X_levels,
    Collect_X_Gold,
    Collect_X_Stone,
    Collect_X_Wood,
    Match_X_GoldPieces,
    Match_X_StonePieces,
    Match_X_WoodPieces,
    Match_X_ShiledPieces,
    Match_X_BlueBottlePieces,
    Create_X_Match4,
    Create_X_Match5,
    SwapBombsOrAmphorasTogether_X_Times,
    Destroy_X_ExplosivesViaOtherCreatedExplosives,
    Destroy_X_Crates,
    Destroy_X_CratesWithCreatedExplosives,
    Destroy_X_CratesWithPowerUps,
    Create_X_Sequences,
    Jump_X_Times,
    Clear_X_ResourceVeins,
    Open_X_TreasureChests,
    Find_X_HiddenAreas,
    Use_X_PowerUps,
    Complete_X_Quests,
    Complete_X_BonusGoals,
};
