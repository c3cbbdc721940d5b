/*
 * Loads a level's Tiled map text from Resources and counts its features: resource vein tiles, rune
 * items, ground tiles, treasure chests, and crates with ground blockers. It also records whether a
 * golden-key chest exists, plus the level type, scores and fewest moves. The constructor resets
 * the counters and starts parsing, with OnMapLoaded as the Map callback. OnMapLoaded fills the
 * fields and then passes this instance to the caller's callback.
 */
using  X_UniTMX;
using UnityEngine;

public class MatchMapDataLoader
{
    /// <summary>
    /// This is called once, after every layer has been scanned.
    /// </summary>
    private System.Action<MatchMapDataLoader> _readCompleteCallback;

    public int ResourseVeinsCount;

    public int RocksCount;

    public int GroundTilesCount;

    public int TreasureChestsCount;

    public bool IsGoldChest = false;

    public int CratesAndDirts;

    public LevelType LevelType;

	public ScoresData Scores;

    public int LevelNumber;

    public int FewestMoves;

    /// <summary>
    /// levelNumber defaults to -1 and is only stored; the map does not set it.
    /// </summary>
    public MatchMapDataLoader(string levelName, System.Action<MatchMapDataLoader> readCompleteCallback, int levelNumber = -1)
    {
        _readCompleteCallback = readCompleteCallback;

        ResourseVeinsCount = 0;
        RocksCount = 0;
        GroundTilesCount = 0;
        TreasureChestsCount = 0;
        CratesAndDirts = 0;

        LevelNumber = levelNumber;

        FewestMoves = 0;

        IsGoldChest = false;

        // The asset must exist at "Data/Levels/" plus levelName. Resources.Load returns null for a
        // missing asset, and the next line dereferences the result.
        TextAsset levelData = Resources.Load<TextAsset>("Data/Levels/" + levelName);
        // The Map instance is not kept; its results arrive only through OnMapLoaded.
        new Map(levelData.name, levelData.text, true, OnMapLoaded);
    }

    private void OnMapLoaded (Map map)
    {
        LevelType = LevelType.Normal;
		
		// The "scores" property is read unconditionally. FewestMoves stays 0 when "fewestmoves" is
		// absent.
		Scores = new ScoresData(map.GetPropertyAsInt("scores"));

        if(map.HasProperty("fewestmoves"))
            FewestMoves = map.GetPropertyAsInt("fewestmoves");

        if (map.HasProperty("leveltype"))
        {
            string leveltype = map.GetPropertyAsString("leveltype");
            if (leveltype == "cave")
                LevelType = LevelType.Cave;
            else if (leveltype == "challenge")
                LevelType = LevelType.Challenge;
        }

        // Each layer is matched by NameWithoutIndex. Layers with other names are ignored, and
        // layers with the same name add into the same counter.
        foreach (var _mapLayer in map.Layers)
	    {
	        switch (_mapLayer.NameWithoutIndex)
	        {
	            // This literal equals MatchConsts.CELL_RESOURCE_VEINS. Each tile with "veintype"
	            // counts once, so a vein tagged on several tiles counts several times.
	            case "Resource veins":
	            {
	                for (int x = 0; x < _mapLayer.Tiles.Width; x++)
	                {
	                    for (int y = 0; y < _mapLayer.Tiles.Height; y++)
	                    {
	                        Tile mapTile = _mapLayer.Tiles[x, y];
	                        if (mapTile != null && mapTile.HasProperty("veintype"))
	                        {
	                            ResourseVeinsCount += 1;
	                        }
	                    }
	                }
	                break;
	            }
	            case "TreasureChests":
	            {
	                for (int x = 0; x < _mapLayer.Tiles.Width; x++)
	                {
	                    for (int y = 0; y < _mapLayer.Tiles.Height; y++)
	                    {
	                        Tile mapTile = _mapLayer.Tiles[x, y];
                            if (mapTile != null && mapTile.HasProperty("ChestType"))
	                        {
                                TreasureChestsCount += 1;
                                // One golden-key chest is enough to set IsGoldChest, and every
                                // chest still adds to the count.
                                if (mapTile.GetPropertyAsString("ChestType") == "goldenkey")
                                    IsGoldChest = true;
                            }
	                    }
	                }
	                break;
	            }
	            // Tiles in the "Items" layer that carry "isRune" are tallied in RocksCount.
	            case "Items":
	            {
	                for (int x = 0; x < _mapLayer.Tiles.Width; x++)
	                {
	                    for (int y = 0; y < _mapLayer.Tiles.Height; y++)
	                    {
	                        Tile mapTile = _mapLayer.Tiles[x, y];
	                        if (mapTile != null && mapTile.HasProperty("isRune"))
	                        {
	                            RocksCount += 1;
	                        }
	                    }
	                }
	                break;
	            }
	            // Main and New share one counter. For example, a grass cell in Main and a sand
	            // cell in New give GroundTilesCount 2.
	            case "Main":
                case "New":
	            {
	                for (int x = 0; x < _mapLayer.Tiles.Width; x++)
	                {
	                    for (int y = 0; y < _mapLayer.Tiles.Height; y++)
	                    {
	                        Tile mapTile = _mapLayer.Tiles[x, y];
	                        if (mapTile != null && mapTile.HasProperty(MatchConsts.CELL_TYPE))
	                        {
	                            string cell_type = mapTile.GetPropertyAsString(MatchConsts.CELL_TYPE);
                                if (cell_type == MatchConsts.CELL_DIRT || cell_type == MatchConsts.CELL_GRASS || cell_type == MatchConsts.CELL_SAND)
                                {
                                    GroundTilesCount += 1;
                                }
	                        }
	                    }
	                }
	                break;
	            }
                // In Blockers, crate, "ground" and "topground" cell types all count toward
                // CratesAndDirts.
                case "Blockers":
	            {
	                for (int x = 0; x < _mapLayer.Tiles.Width; x++)
	                {
	                    for (int y = 0; y < _mapLayer.Tiles.Height; y++)
	                    {
	                        Tile mapTile = _mapLayer.Tiles[x, y];
	                        if (mapTile != null && mapTile.HasProperty(MatchConsts.CELL_TYPE))
	                        {
	                            string cell_type = mapTile.GetPropertyAsString(MatchConsts.CELL_TYPE);
                                if (cell_type == MatchConsts.CELL_CRATE || cell_type == "ground" || cell_type == "topground")
                                {
                                    CratesAndDirts += 1;
                                }
	                        }
	                    }
	                }
	                break;
	            }
            }
        }

        // The callback receives this loader only after all counts and properties are set.
        _readCompleteCallback(this);
    }
}
