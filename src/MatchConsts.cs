/*
 * Holds game-wide values for the match-3 board: board, cell and tile sizes, timings, score awards,
 * move bonuses, resource paths, and the layer and property names used to read Tiled maps. Apart
 * from the two float constants, every member is a public static field that is not readonly, so any
 * code can reassign it at runtime.
 */
using UnityEngine;

public class MatchConsts
{
    public static int FIELD_SIZE = 200;
    public static Vector2 CELL_SIZE = new Vector2(76, 76);

	/// <summary>
	/// Computed once, when the type is initialized: (76,76)/2 = (38,38). C# runs static
	/// initializers in textual order, so CELL_SIZE must stay above this line. Reassigning CELL_SIZE
	/// later does not update this value.
	/// </summary>
	public static Vector2 HALF_CELL_SIZE = CELL_SIZE / 2;
    /// <summary>
    /// Tiles are drawn larger than the 76-pixel cell pitch; half of (84,84) is (42,42).
    /// </summary>
    public static Vector2 TILE_SIZE = new Vector2(84, 84);
    public static Vector2 HALF_TILE_SIZE = TILE_SIZE / 2;

    public static Vector2 AREA_SIZE = new Vector2(20, 12);
	/// <summary>
	/// (20,12)/2 = (10,6). It has the same ordering rule as HALF_CELL_SIZE.
	/// </summary>
	public static Vector2 HALF_AREA_SIZE = AREA_SIZE / 2;

	public static Vector2 NewCellOffset = new Vector2 (0, 1f);
	/// <summary>
	/// Unlike the fields around them, these two are const, so their values are compiled into every
	/// caller.
	/// </summary>
	public const float BOARD_MOVE_TIME = 1.0f;
    public const float BOARD_MOVE_SPEED = 1.0f;

    public static BoardPos TreasureChestSize = new BoardPos(5, 3);
	public static BoardPos ResourceVeinSize = new BoardPos(6, 4);

	public static int ResourceVeinCapacity = 50;

    public static int MaxChipsCount = 5;
    public static int MaxSpecialChips = 2;
	public static int MaxGemsChipCount = 1;
    public static int ChipAvailableValue = 999;
    public static float HintTime = 15;
	public static float CheckMatchTime = 3.5f;
    public static float CheckChallengeMatchTime = 1.5f;
    public static int SwapDist = 30;
    public static int MORNING_STAR_START_HIT = 15;
    public static int POINTS_FOR_MOVE_BONUS = 20;
    public static int POINTS_FOR_DESTROY_COMPLETELE_ICE = 10;
    public static int POINTS_FOR_CRACK_ICE = 2;
    public static int POINTS_FOR_DESTROY_CHAIN = 5;
    public static int POINTS_FOR_BOMBAMPHORA_PER_PIECE = 5;
    public static int POINTS_FOR_POWERUP_PER_PIECE = 10;
    public static int POINTS_FOR_BLOCKER = 5;
    public static int POINTS_FOR_ITEM_IN_ROCK = 50;
	public static int POINTS_FOR_ADDITIONAL_MATCH_LENGTH = 5;
    public static string ITEMS_ATLAS = "Art/Items/ItemsAtlas";
    /// <summary>
    /// MatchManager.Start preloads this atlas and CHIPS_ATLAS before it loads the map.
    /// </summary>
    public static string CELLS_ATLAS = "art/match3/board/cells_sheet";
    public static string CHIPS_ATLAS = "art/match3/board/chips_sheet";
    public static string TILED_LAYER_CHEST = "TreasureChests";
    public static int HORSE_HEALTHY_MOVES_BONUS = 10;
    public static int HORSE_NORMAL_MOVES_BONUS = 0;
    public static int HORSE_MALNOURISHED_MOVES_BONUS = -10;
    public static int HORSE_DYING_MOVES_BONUS = -10;
    public static int OIL_CAN_MOVES_BONUS = 10;

    //Camera
    public static float CAMERA_Z = -5;

    //Board cell layers names
    public static string CELL_MAIN = "Main";
	/// <summary>
	/// These layer names match the literal "Main" and "New" cases that MatchMapDataLoader scans for
	/// ground tiles.
	/// </summary>
	public static string CELL_NEW = "New";
    public static string CELL_HIDDENAREA = "HiddenArea";

    /// <summary>
    /// This is the tile property key that MatchMapDataLoader reads on the Main, New and Blockers
    /// layers.
    /// </summary>
    public static string CELL_TYPE = "cell_type";
	public static string CELL_CHIPTYPE = "chip_type";

    public static string CELL_GAME_PIECES = "Game Pieces";
	public static string CELL_EMPTY = "empty";
    public static string CELL_BASETILE = "BaseTile";
    /// <summary>
    /// MatchMapDataLoader counts a cell whose type is dirt, grass or sand as a ground tile.
    /// </summary>
    public static string CELL_DIRT = "dirt";
    public static string CELL_GRASS = "grass";
	public static string CELL_SAND = "sand";
    public static string CELL_LEVELTILE = "leveltile";
    /// <summary>
    /// In the Blockers layer, crate is counted together with "ground" and "topground".
    /// </summary>
    public static string CELL_CRATE = "crate";
    public static string CELL_CELLS = "Cells";
    public static string CELL_EDGES = "Edges";
    public static string CELL_EDGES_OVERLAY = "Edges Overlay";
	public static string CELL_EDGES_EMBELISHMENTS = "Edges Embelishments";
    public static string CELL_MINIMAPTILE = "MiniMapTile";
	public static string CELL_RUNES = "Runes";
    public static string CELL_RESOURCE_VEINS = "Resource veins";
	public static string CELL_OBSTACLE = "Obstacle";
	public static string CELL_PORTAL = "Portal";

    /// <summary>
    /// This holds the same string as TILED_LAYER_CHEST.
    /// </summary>
    public static string CELL_TREASURECHESTS = "TreasureChests";
    public static string CELL_BLOCKERS = "Blockers";
    public static string CELL_GRID_EMBELISHMENTS = "Grid Embellishments";
}
