/// <summary>
/// Lists the kinds of board cell, numbered 0 for CT_Empty to 9 for CT_Crate.
/// </summary>
public enum CellType
{
    CT_Empty,
    CT_Normal,
    CT_Obstacle,
    CT_ResourceVein,
    CT_TreasureChest,
    CT_Border,
    CT_Embelishment,
    CT_DrawTileAboveCell,
    CT_Rune,
    CT_Crate,
};
