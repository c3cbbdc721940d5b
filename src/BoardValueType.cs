/// <summary>
/// Names the board events and values sent to IBoardStrategy.OnSetValue, each fixed to an integer,
/// so an implementation branches on the type and reads the id, float and board position as that
/// event needs.
/// </summary>
public enum BoardValueType
{
    BVT_Null = 0,

    BVT_OnMouseDown = 1,
    BVT_CheckGems = 2,
    BVT_OnCellMouseLeave = 3,
    BVT_OnCellMouseEnter = 4,
    BVT_AllLevelStuffCleared = 5,
    BVT_CascadesFinished = 6,

    BVT_OutOfMoves = 7,

	BVT_ChipGet = 8,
	BVT_ChipFall = 9,
	BVT_TileGet = 10,
    BVT_CheckLevel = 11,
    BVT_CheckCrate = 12,
    BVT_CameraMoves = 13,

	BVT_GlowChipExplosion = 14,
	BVT_HiddenItemFound = 15,
    BVT_CollectItem = 16,

    BVT_CellBecomeVisibleOnMap = 17,
	BVT_RevealVeinsOnMap = 18,
    BVT_NewAreaUnlocked = 19,
    BVT_ObstacleEyeButtonPress = 20,
    BVT_FlyUsingPortal = 21,
    BVT_UnlockObstacle = 22,
    BVT_UnlockPortalLockedArea = 23,
    BVT_UnlockTreasureChest = 24,
    BVT_MouseLeaveOnUI = 25,
    BVT_ReceiveResource = 26,
    BVT_CaveLevelFinished = 27,
	BVT_NoMoreMove = 28,
    BVT_AllChipsCleared = 29,
    BVT_PowerUpUsed = 30,
    BVT_UpdateGemsCounter = 31,
    BVT_EndBonus = 32,
    BVT_OnUIClicked = 33,
    BVT_ReturnPowerUp = 34,
    BVT_AllLevelTilesCleared = 35,
    BVT_CollectPortalGem = 36,
    BVT_QuickReloadLevel = 37,
    BVT_MouseLeaveFromUI = 38,
    BVT_UnloadLevel = 39,
    BVT_ShineLevelTiles = 40,
    BVT_SaveLevel = 41,
    BVT_RestoreLevel = 42,
    BVT_UnlockTreasureChestByCheat = 43,
    BVT_DepleteVeinByCheat = 44,
    BVT_MovingToNewBoard = 45,
    BVT_ShowPortalSlots = 46,
    BVT_OnMouseDownOnCell = 47,
    /// <summary>
    /// Shares 47 with BVT_OnMouseDownOnCell, so the two are one value: a switch cannot list both as
    /// separate case labels, and ToString on 47 may give either name.
    /// </summary>
    BVT_OnMouseDownOnCell_37 = 47,
    BVT_MoveByArrows = 48,
    BVT_RecreateGlowingPiece = 49,
    BVT_CascadeWith5MatchesCreated = 50,

    BVT_EnitreMapOpened = 51,

    /// <summary>
    /// Has no number, so it takes 52, one past the largest value, and can bound a loop or size an
    /// array over all types.
    /// </summary>
    BVT_LastValue
};
