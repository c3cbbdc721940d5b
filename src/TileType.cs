/// <summary>
/// Lists the tile kinds with fixed values; TT_None is -1 and the rest run from 0 to 9.
/// </summary>
public enum TileType
{
    TT_None = -1,
    TT_Normal_1 = 0,
    TT_Normal_2 = 1,
    TT_Ground = 2,
    TT_Grass = 3,
    TT_Sand = 4,
    TT_Crate = 5,
    TT_Dirt = 6,
    TT_TopDirt = 7,
    TT_LevelTile = 8,
    TT_ItemRock = 9
};
