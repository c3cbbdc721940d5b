/*
 * Builds and tracks one square of a tile-based match board: its terrain and blocker kinds, chip
 * value, ice and chain counts, area, lock and visibility flags, and the sprite objects that show
 * them. Initialize resets every field, then OnAddTileToCell is called once per map tile on this
 * square, so state builds up across layers and later layers read what earlier ones set. Update
 * methods destroy and rebuild sprites after the counts change. Save and Load copy the state to and
 * from CellSaveData and rebuild visuals, and UnInit releases the shine material and tweens.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[SelectionBase]
public class Cell : MonoBehaviour
{
	public bool Visible = false;
	public bool VisibleOnMiniMap = false;

	public CellType CellType;

	public int Obstacleid;
	public int AreaIndex;

	public int ChipType = 0;
	public int Chain = 0;
	public int Ice = 0;
	/// <summary>
	/// Set only in Initialize and read through GetUniqueId.
	/// </summary>
	private int _uniqueID;
	public bool RemoveIceWithBomb = false;

	public TileType TileType;
	public GameData.ItemType HiddenItem;
	public bool ContainsUnderBlockerTile = false;
	public TileType UnderBlockerTileType;
	public bool Locked = false;
	public bool Enabled = false;
	public bool Highlighted = false;

	public BoardPos BoardPos { get; private set; }

	public ZAction MouseOverAction = null;
	public ZAction FallingAction = null;
	public bool FallingIntoThisCell = false;

	/// <summary>
	/// Added only for level-tile cells; it owns a material created per cell, which UnInit destroys.
	/// </summary>
	private MatchBoardTilesShining _shine = null;

	public bool ContainsObstacleArt = false;

	public CellAttributes ChipAttributes;
	public CellAttributes TileAttributes;

	public GameObject ChipGameObject = null;
	public GameObject TileGameObject = null;
	public GameObject BaseTileObject = null;
	public GameObject CellGameObject = null;
	public GameObject ChestGameObject = null;
	public GameObject EdgeGameObject = null;
	public GameObject FixedCellGameObject = null;
	public GameObject BlockerGameObject = null;
	public GameObject ItemInRockGameObject = null;
	public GameObject HighlightEffect = null;
	public List<GameObject> RuneBordersObjects = null;
	public List<GameObject> BorderGameObjects;
	public List<GameObject> BorderEmbelishmentGameObjects;

	public CellTremble ChipTremble = null;

	public bool DestroyedWithBombOrPowerup = false;
	public bool ContainedChip = false;

	public List<BoardPos> HighlightedCells;
	public bool GlowEffect = false;

	public GameObject MiniMapTile = null;
	public GameObject MiniMapRune = null;

	/// <summary>
	/// Must run before OnAddTileToCell, because the tile handlers append to the border lists and
	/// attribute sets created here.
	/// </summary>
	public void Initialize(BoardPos boardPos)
	{
		ContainedChip = false;
		ContainsObstacleArt = false;
		UnderBlockerTileType = TileType.TT_None;
		BoardPos = boardPos;
		Visible = false;
		VisibleOnMiniMap = false;
		CellType = CellType.CT_Empty;
		Obstacleid = -1;
		AreaIndex = -1;
		ChipType = 0;
		Chain = 0;
		Ice = 0;
		// Packs the position into one integer, for example (3, 7) gives 30007; the values stay
		// distinct only while y stays below 10000.
		_uniqueID = boardPos.x * 10000 + boardPos.y;
		RemoveIceWithBomb = false;
		TileType = TileType.TT_None;
		HiddenItem = GameData.ItemType.None;
		ContainsUnderBlockerTile = false;
		Locked = false;
		Enabled = false;
		Highlighted = false;
		DestroyedWithBombOrPowerup = false;
		MouseOverAction = null;
		FallingAction = null;
		FallingIntoThisCell = false;
		TileAttributes = new CellAttributes();
		ChipAttributes = new CellAttributes();
		ChipGameObject = null;
		BaseTileObject = null;
		TileGameObject = null;
		CellGameObject = null;
		ChestGameObject = null;
		EdgeGameObject = null;
		FixedCellGameObject = null;
		BlockerGameObject = null;
		ItemInRockGameObject = null;
		BorderGameObjects = new List<GameObject>();
		BorderEmbelishmentGameObjects = new List<GameObject>();
		RuneBordersObjects = null;
		ChipTremble = null;
		HighlightedCells = new List<BoardPos>();
		GlowEffect = false;
		MiniMapRune = null;
		_shine = null;
	}

	public int GetUniqueId()
	{
		return _uniqueID;
	}

	/// <summary>
	/// Turns the cell off when the tile lacks an "accessible" property or carries an "obstacletype"
	/// property.
	/// </summary>
	private void CheckCellAccessible(X_UniTMX.Tile tile)
	{
		if (!tile.HasProperty("accessible") || tile.HasProperty("obstacletype"))
		{
			ChipType = 0;
			Enabled = false;
		}
	}

	/// <summary>
	/// Acts only on disabled cells whose tile type is a blocker kind. An accessible tile without an
	/// obstacle type becomes a crate cell holding a chip (ChipType -1 keeps the main layer from
	/// handing it a chip); any other tile falls back to TT_Normal_2.
	/// </summary>
	private void CheckForCrate(X_UniTMX.Tile tile)
	{
		if (!Enabled && (TileType == TileType.TT_Crate || TileType == TileType.TT_Dirt || TileType == TileType.TT_TopDirt))
		{
			if (tile.HasProperty("accessible") && !tile.HasProperty("obstacletype"))
			{
				CellType = CellType.CT_Crate;
				Enabled = false;
				ChipType = -1;
				ContainedChip = true;
			}
			else
			{
				TileType = TileType.TT_Normal_2;
			}
		}
	}

	public void Shine()
	{
		if (_shine != null)
		{
			_shine.Shine();
		}
	}

	/// <summary>
	/// Delays each tile's shine by its distance from the area's top-left corner, so the shine moves
	/// as a diagonal wave. For example, an offset of dx 3 and dy 2 gives 5 / 15, about 0.33.
	/// </summary>
	public void InitShineDelay(FieldAreaData area)
	{
		if (_shine != null)
		{
			int dx = BoardPos.x - area.BoundRectTL.x;
			int dy = BoardPos.y - area.BoundRectTL.y;
			_shine.Delay = (dx + dy) / (float)15;
		}
	}

	/// <summary>
	/// Dispatches on the layer name without its index. The main-type layers set terrain first, so
	/// the blocker branch can record the terrain that lies under a crate or dirt.
	/// </summary>
	public void OnAddTileToCell(X_UniTMX.Tile tile, X_UniTMX.TileLayer layer)
	{
		string layerName = layer.NameWithoutIndex;
		int index = layer.Index;
		if (layerName == MatchConsts.CELL_MAIN || layerName == MatchConsts.CELL_NEW || layerName == MatchConsts.CELL_HIDDENAREA)
		{
			// The main layer gives area 0 and the new-area layer gives its layer index. The
			// hidden-area layer gives -2, which still counts as visible below because only values
			// above 0 lock the cell.
			int areaIndex = 0;
			if (layerName == MatchConsts.CELL_NEW)
			{
				areaIndex = index;
			}
			else if (layerName == MatchConsts.CELL_HIDDENAREA)
			{
				areaIndex = -2;
			}
			if (tile.HasProperty(MatchConsts.CELL_TYPE))
			{
				// Records whether the earlier terrain must survive under a blocker that this tile
				// may place.
				bool wasNormalTile = (TileType > TileType.TT_Normal_2 && TileType < TileType.TT_Crate) || TileType == TileType.TT_LevelTile;
				TileType previousTileType = TileType;
				string cellType = tile.GetPropertyAsString(MatchConsts.CELL_TYPE);
				bool isCrate = false;
				Enabled = true;
				AreaIndex = areaIndex;
				if (cellType == MatchConsts.CELL_EMPTY || !Enabled)
				{
					TileType = TileType.TT_Normal_2;
					BaseTileObject = tile.TileGameObject;
					BaseTileObject.name = MatchConsts.CELL_BASETILE;
				}
				else
				{
					// Non-empty cells get a fresh empty base tile, and the map tile becomes the
					// overlay in TileGameObject.
					BaseTileObject = MatchAnimFabrik.InstantiateEmptyTileObject(BoardPos, gameObject);
					TileGameObject = tile.TileGameObject;
					if (cellType == MatchConsts.CELL_DIRT)
					{
						TileType = TileType.TT_Ground;
					}
					else if (cellType == MatchConsts.CELL_GRASS)
					{
						TileType = TileType.TT_Grass;
					}
					else if (cellType == MatchConsts.CELL_SAND)
					{
						TileType = TileType.TT_Sand;
					}
					else if (cellType == MatchConsts.CELL_LEVELTILE)
					{
						TileType = TileType.TT_LevelTile;
						SpriteRenderer tileRenderer = TileGameObject.GetComponent<SpriteRenderer>();
						// Each level tile gets its own copy of the shining material, so one shine
						// delay doesn't affect other tiles.
						tileRenderer.material = new Material(layer.BaseMap.ShiningMaterial);
						_shine = gameObject.AddComponent<MatchBoardTilesShining>();
						_shine.Material = tileRenderer.material;
					}
					else if (cellType == MatchConsts.CELL_CRATE)
					{
						TileType = TileType.TT_Crate;
						isCrate = true;
					}
				}
				if (isCrate)
				{
					CellType = CellType.CT_Crate;
					Enabled = false;
					ChipType = -1;
					if (wasNormalTile)
					{
						ContainsUnderBlockerTile = wasNormalTile;
						UnderBlockerTileType = previousTileType;
					}
					// Crate art is only shown when the cell lies in the main or hidden area.
					BlockerGameObject = tile.TileGameObject;
					BlockerGameObject.AddComponent<Blocker>().BlockerType = TileType;
					BlockerGameObject.SetActive(AreaIndex <= 0);
				}
				else
				{
					CellType = CellType.CT_Normal;
				}
				BaseTileObject.GetComponent<SpriteRenderer>().sortingLayerName = MatchConsts.CELL_CELLS;
				// Gives a chip slot only to cells still at 0; crates were set to -1 just above and
				// keep that value.
				if (ChipType == 0)
				{
					ChipType = MatchConsts.ChipAvailableValue;
				}
			}
			else
			{
				Enabled = false;
			}
			// For example, a new-area layer with index 3 leaves the cell locked and hidden until
			// it is revealed.
			if (areaIndex > 0)
			{
				Locked = true;
				Visible = false;
			}
			else
			{
				Visible = true;
			}
			if (TileGameObject != null)
			{
				TileGameObject.SetActive(Visible);
			}
			if (BaseTileObject != null)
			{
				BaseTileObject.SetActive(Visible);
				MiniMapTile = MatchAnimFabrik.InstantiateObjectWithName(MatchConsts.CELL_MINIMAPTILE, BaseTileObject, true, false);
			}
		}
		else if (layerName == MatchConsts.CELL_EDGES || layerName == MatchConsts.CELL_EDGES_OVERLAY || layerName == MatchConsts.CELL_EDGES_EMBELISHMENTS)
		{
			if (layerName == MatchConsts.CELL_EDGES)
			{
				// Adds a black copy of the edge as a child on the minimap layer, with local
				// rotation and scale reset so it matches its parent.
				EdgeGameObject = UnityEngine.Object.Instantiate(tile.TileGameObject, tile.TileGameObject.transform);
				EdgeGameObject.transform.localRotation = Quaternion.Euler(Vector3.zero);
				EdgeGameObject.transform.localScale = Vector3.one;
				SpriteRenderer edgeRenderer = EdgeGameObject.GetComponent<SpriteRenderer>();
				edgeRenderer.color = Color.black;
				edgeRenderer.sortingOrder = 0;
				EdgeGameObject.layer = Consts.MINI_MAP_LAYER;
			}
			AreaIndex = index;
			tile.TileGameObject.SetActive(AreaIndex <= 0);
			if (layerName == MatchConsts.CELL_EDGES)
			{
				BorderGameObjects.Add(tile.TileGameObject);
			}
			else
			{
				BorderEmbelishmentGameObjects.Add(tile.TileGameObject);
			}
		}
		else if (layerName == MatchConsts.CELL_GRID_EMBELISHMENTS)
		{
			tile.TileGameObject.GetComponent<SpriteRenderer>().sortingLayerName = "Grid_embelishments";
			AreaIndex = index;
			if (tile.HasProperty("LayerSubIndex"))
			{
				AreaIndex = index;
			}
			BorderEmbelishmentGameObjects.Add(tile.TileGameObject);
			tile.TileGameObject.SetActive(AreaIndex <= 0);
			CheckCellAccessible(tile);
			CellType = CellType.CT_Embelishment;
			CheckForCrate(tile);
		}
		else if (layerName == MatchConsts.CELL_BLOCKERS)
		{
			ContainedChip = true;
			// Same under-tile capture as in the main branch; it relies on the main layer having
			// set TileType first.
			bool wasNormalTile = (TileType > TileType.TT_Normal_2 && TileType < TileType.TT_Crate) || TileType == TileType.TT_LevelTile;
			TileType previousTileType = TileType;
			string blockerType = tile.GetPropertyAsString("cell_type");
			bool isBlocker = false;
			if (blockerType == "crate")
			{
				TileType = TileType.TT_Crate;
				isBlocker = true;
			}
			else if (blockerType == "ground")
			{
				TileType = TileType.TT_Dirt;
				isBlocker = true;
			}
			else if (blockerType == "topground")
			{
				TileType = TileType.TT_TopDirt;
				isBlocker = true;
			}
			if (isBlocker)
			{
				CellType = CellType.CT_Crate;
				Enabled = false;
				ChipType = -1;
				if (wasNormalTile)
				{
					ContainsUnderBlockerTile = wasNormalTile;
					UnderBlockerTileType = previousTileType;
				}
			}
			else
			{
				// Tiles that aren't blockers, such as ice and chain, are drawn on the "IceChain"
				// sorting layer.
				tile.TileGameObject.GetComponent<SpriteRenderer>().sortingLayerName = "IceChain";
			}
			if (blockerType == "ice")
			{
				Ice = tile.GetPropertyAsInt("broken");
			}
			else if (blockerType == "chain")
			{
				string chainType = tile.GetPropertyAsString("type");
				// Any chain type other than "single" or "double" leaves Chain unchanged.
				if (chainType == "single")
				{
					Chain = 1;
				}
				if (chainType == "double")
				{
					Chain = 2;
				}
			}
			BlockerGameObject = tile.TileGameObject;
			BlockerGameObject.AddComponent<Blocker>().BlockerType = TileType;
			BlockerGameObject.SetActive(AreaIndex <= 0);
		}
		else if (layerName == MatchConsts.CELL_OBSTACLE || layerName == MatchConsts.CELL_PORTAL)
		{
			// A tile with an "Accessible" property does not replace a rune already placed on this
			// square.
			if (tile.HasProperty("Accessible") && CellType == CellType.CT_Rune)
			{
				return;
			}
			ContainsObstacleArt = true;
			CellGameObject = tile.TileGameObject;
			CheckCellAccessible(tile);
			CellType = CellType.CT_Obstacle;
			int obstacleId = index;
			if (layerName == "Portal")
			{
				// For example, a GemsAreaIndex of 2 gives obstacle id 1002.
				obstacleId = layer.GetPropertyAsInt("GemsAreaIndex") + 1000;
			}
			if (CellGameObject != null)
			{
				// Obstacle art starts hidden.
				CellGameObject.SetActive(false);
			}
			Obstacleid = obstacleId;
			if (tile.HasProperty("Unlockable"))
			{
				TileAttributes.AddAttr(CellAttribute.CA_OB_OpenOnRepair);
			}
			if (tile.HasProperty("Accessible"))
			{
				TileAttributes.AddAttr(CellAttribute.CA_OB_Accessible);
			}
			if (tile.HasProperty("NoPopup"))
			{
				TileAttributes.AddAttr(CellAttribute.CA_NoPopup);
			}
			CheckForCrate(tile);
		}
		else if (layerName == MatchConsts.CELL_RESOURCE_VEINS)
		{
			CellGameObject = tile.TileGameObject;
			CheckCellAccessible(tile);
			CellType = CellType.CT_ResourceVein;
			CheckForCrate(tile);
			// Builds a hidden sibling sprite with the same sorting as the vein art, so it can be
			// swapped in later in the same draw slot.
			FixedCellGameObject = new GameObject("RV-depleted");
			FixedCellGameObject.transform.localPosition = transform.position;
			FixedCellGameObject.transform.parent = transform;
			SpriteRenderer depletedRenderer = FixedCellGameObject.AddComponent<SpriteRenderer>();
			SpriteRenderer cellRenderer = CellGameObject.GetComponent<SpriteRenderer>();
			depletedRenderer.sortingLayerName = cellRenderer.sortingLayerName;
			depletedRenderer.sortingOrder = cellRenderer.sortingOrder;
			// The depleted sprite is taken from the tile six entries after this one in the same
			// tileset.
			depletedRenderer.sprite = tile.TileSet.Tiles[tile.OriginalID + 6].TileSprite;
			FixedCellGameObject.SetActive(false);
			if (tile.HasProperty("accessible"))
			{
				TileAttributes.AddAttr(CellAttribute.CA_RV_Accessible);
			}
		}
		else if (layerName == MatchConsts.CELL_TREASURECHESTS)
		{
			ChestGameObject = tile.TileGameObject;
			if (tile.HasProperty("ChestType"))
			{
				TileAttributes.AddAttr(CellAttribute.CA_TC_Start);
			}
			CheckCellAccessible(tile);
			CellType = CellType.CT_TreasureChest;
			CheckForCrate(tile);
		}
		else if (layerName == MatchConsts.CELL_RUNES)
		{
			if (tile.HasProperty("isRune"))
			{
				CellType = CellType.CT_Rune;
				TileType = TileType.TT_Normal_2;
				ChipType = -1;
				Enabled = false;
			}
			// Rune and game-piece tiles only carry data; their map art is always destroyed.
			UnityEngine.Object.Destroy(tile.TileGameObject);
		}
		else if (layerName == MatchConsts.CELL_GAME_PIECES)
		{
			if (tile.HasProperty(MatchConsts.CELL_CHIPTYPE))
			{
				ChipType = tile.GetPropertyAsInt(MatchConsts.CELL_CHIPTYPE);
				UpdateChipObject();
			}
			UnityEngine.Object.Destroy(tile.TileGameObject);
		}
	}

	public bool IsChip()
	{
		return ChipType > 0;
	}

	public bool IsIce()
	{
		return Ice > 0;
	}

	public bool IsChain()
	{
		return Chain > 0;
	}

	/// <summary>
	/// Counts as a gem only above the regular and special chip ranges combined.
	/// </summary>
	public bool IsGem()
	{
		return ChipType > 0 && ChipType > MatchConsts.MaxChipsCount + MatchConsts.MaxSpecialChips;
	}

	public bool IsBorder()
	{
		return BorderGameObjects.Count > 0;
	}

	/// <summary>
	/// Uses the same test as IsBorder.
	/// </summary>
	public bool IsEdge()
	{
		return BorderGameObjects.Count > 0;
	}

	public bool IsCellGeometry()
	{
		return CellGameObject != null;
	}

	public bool IsBlocker()
	{
		return TileType == TileType.TT_Crate || TileType == TileType.TT_Dirt || TileType == TileType.TT_TopDirt;
	}

	public bool IsGlowingChip()
	{
		return ChipType == 6 || ChipType == 7;
	}

	/// <summary>
	/// Moves the chip by the tremble offset each tick. Once the tremble finishes it puts the chip
	/// back at zero and drops the tremble, so later ticks do nothing.
	/// </summary>
	public void UpdateAnimations(float dt)
	{
		if (ChipTremble != null)
		{
			ChipTremble.Update(dt);
			if (ChipGameObject != null)
			{
				ChipGameObject.transform.localPosition = ChipTremble.Offset;
			}
			if (ChipTremble.IsDone())
			{
				if (ChipGameObject != null)
				{
					ChipGameObject.transform.localPosition = Vector3.zero;
				}
				ChipTremble = null;
			}
		}
	}

	/// <summary>
	/// Always destroys the old chip art. New art is built only for values from 1 up to the sum of
	/// the regular, special and gem maxima, so 0, -1 or larger values leave no chip object. Chip
	/// attributes are cleared in every case.
	/// </summary>
	public void UpdateChipObject()
	{
		UnityEngine.Object.Destroy(ChipGameObject);
		if (ChipType > 0 && ChipType <= MatchConsts.MaxChipsCount + MatchConsts.MaxSpecialChips + MatchConsts.MaxGemsChipCount)
		{
			ChipGameObject = MatchAnimFabrik.InstantiateChipObject(ChipType, gameObject);
			ChipGameObject.SetActive(Visible);
			ContainedChip = true;
		}
		ChipAttributes.Reset();
	}

	/// <summary>
	/// Only removes the overlay once the terrain is back to none or TT_Normal_2. With anim true the
	/// overlay is destroyed at once; otherwise it fades to zero alpha over 0.2 seconds and then
	/// destroys itself.
	/// </summary>
	public void UpdateTileObject(bool anim = false)
	{
		if (TileGameObject != null && (TileType == TileType.TT_None || TileType == TileType.TT_Normal_2))
		{
			if (anim)
			{
				UnityEngine.Object.Destroy(TileGameObject);
			}
			else
			{
				LeanTween.alpha(TileGameObject, 0f, 0.2f).setDestroyOnComplete(true);
			}
			// Cleared at once, even while the fade is still running, so later calls don't touch
			// the fading object.
			TileGameObject = null;
		}
	}

	/// <summary>
	/// Replaces whatever BlockerGameObject holds with art for the current Ice count. At 0 no ice is
	/// rebuilt, and the break sound plays only when an object was there and effects are on.
	/// </summary>
	public void UpdateIceObject(MatchBoard board, bool playEffect = false)
	{
		if (playEffect)
		{
			GameObject effect = UnityEngine.Object.Instantiate(Singleton<GameManager>.Instance.PrefabsCache.GetPrefab("ice_destroy_anim"), base.gameObject.transform.position, Quaternion.identity);
			effect.transform.parent = base.gameObject.transform;
			UnityEngine.Object.Destroy(effect, 5f);
		}
		if (Ice == 0 && BlockerGameObject != null && playEffect)
		{
			MusicManager.playSingleSound("ice_break");
		}
		UnityEngine.Object.Destroy(BlockerGameObject);
		BlockerGameObject = null;
		if (Ice > 0)
		{
			if (playEffect)
			{
				MusicManager.playSingleSound("ice_crack");
			}
			BlockerGameObject = MatchAnimFabrik.InstantiateIceObject(board, Ice, gameObject);
		}
		if (BlockerGameObject != null)
		{
			BlockerGameObject.SetActive(Visible);
		}
	}

	public void UpdateChainObject(MatchBoard board, bool playEffect = false)
	{
		if (playEffect)
		{
			// A single chain uses the Unlock_1 effect; any other count uses Unlock_2.
			string path = "Prefabs/Match3/Board/Effects/Unlock_2_particle";
			if (Chain == 1)
			{
				path = "Prefabs/Match3/Board/Effects/Unlock_1_particle";
				UnityEngine.Debug.Log("Double chain particle");
			}
			GameObject effect = UnityEngine.Object.Instantiate((Resources.Load(path, typeof(GameObject)) as GameObject), base.gameObject.transform.position, Quaternion.identity);
			effect.transform.parent = base.gameObject.transform;
			UnityEngine.Object.Destroy(effect, 5f);
			MusicManager.playSingleSound("chain_break");
		}
		// Whatever object sits in the blocker slot is destroyed and rebuilt from the current Chain
		// count.
		UnityEngine.Object.Destroy(BlockerGameObject);
		BlockerGameObject = null;
		if (Chain > 0)
		{
			BlockerGameObject = MatchAnimFabrik.InstantiateChainObject(board, Chain, gameObject);
		}
		if (BlockerGameObject != null)
		{
			BlockerGameObject.SetActive(Visible);
		}
	}

	/// <summary>
	/// Rebuilds the hidden-item sprite. Rune cells also get a 0.7 scale and a minimap marker copied
	/// from that sprite.
	/// </summary>
	public void UpdateItemInRock()
	{
		UnityEngine.Object.Destroy(ItemInRockGameObject);
		ItemInRockGameObject = null;
		if (HiddenItem != GameData.ItemType.None)
		{
			ItemInRockGameObject = MatchAnimFabrik.InstantiateInventoryItem(HiddenItem, gameObject);
			ItemInRockGameObject.GetComponent<SpriteRenderer>().sortingLayerName = "Blockers";

			if(CellType == CellType.CT_Rune)
			{
				ItemInRockGameObject.transform.localScale = new Vector3(0.7f, 0.7f, 1.0f);
				MiniMapRune = MatchAnimFabrik.InstantiateObjectWithName("MapRune", ItemInRockGameObject, true, false);
			}

			ItemInRockGameObject.SetActive(Visible);

		}
	}

	/// <summary>
	/// Applies the Visible flag to every visual this cell owns. Obstacle art never fades because
	/// animation is forced off when ContainsObstacleArt is set.
	/// </summary>
	public void UpdateVisible(bool animated)
	{
		UpdateVisibleGameObject(ChipGameObject, animated);
		UpdateVisibleGameObject(BaseTileObject, animated);
		UpdateVisibleGameObject(TileGameObject, animated);
		UpdateVisibleGameObject(CellGameObject, !ContainsObstacleArt && animated);
		UpdateVisibleGameObject(BlockerGameObject, animated);
		UpdateVisibleGameObject(ItemInRockGameObject, animated);
		UpdateVisibleGameObject(ChestGameObject, animated);
		foreach (GameObject borderGameObject in BorderGameObjects)
		{
			UpdateVisibleGameObject(borderGameObject, animated);
		}
		foreach (GameObject borderEmbelishmentGameObject in BorderEmbelishmentGameObjects)
		{
			UpdateVisibleGameObject(borderEmbelishmentGameObject, animated);
		}
		if (RuneBordersObjects != null)
		{
			foreach (GameObject runeBordersObject in RuneBordersObjects)
			{
				UpdateVisibleGameObject(runeBordersObject, animated);
			}
		}
	}

	private void UpdateVisibleGameObject(GameObject obj, bool animated)
	{
		// Unity's overloaded null check also skips objects that have already been destroyed.
		if (!(obj != null))
		{
			return;
		}
		SpriteRenderer spriteRenderer = obj.GetComponent<SpriteRenderer>();
		if (spriteRenderer != null)
		{
			Color color = spriteRenderer.color;
			// When animated, alpha is faded up to 1 over 0.7 seconds only if the sprite isn't
			// already fully transparent. The object's active state still follows Visible right
			// away.
			if (animated)
			{
				if (color.a > 0f)
				{
					StartCoroutine(DoAlphaOnSprite(spriteRenderer, 1f, 0.7f));
				}
			}
			else if (Visible)
			{
				color.a = 1f;
				spriteRenderer.color = color;
			}
		}
		obj.SetActive(Visible);
	}

	/// <summary>
	/// Reads the start alpha once, then clamps the timer so the final frame lands exactly on
	/// toAlpha. For example, with a 0.7 second fade and a timer that overshoots to 0.72, the timer
	/// is clamped to 0.7 and the ratio is 1.
	/// </summary>
	private IEnumerator DoAlphaOnSprite(SpriteRenderer rend, float toAlpha, float time)
	{
		float timer = 0f;
		float fromAlpha = ((rend != null) ? rend.color.a : 0f);
		while (timer < time)
		{
			timer += Time.deltaTime;
			if (timer > time)
			{
				timer = time;
			}
			if (rend != null)
			{
				Color color = rend.color;
				color.a = Mathf.Lerp(fromAlpha, toAlpha, timer / time);
				rend.color = color;
			}
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// Searches direct children only and returns the first whose name starts with the given prefix,
	/// or null if none does.
	/// </summary>
	public GameObject GetGameObjectFromLayer(string layerName)
	{
		foreach (Transform item in base.transform)
		{
			if (item.gameObject.name.StartsWith(layerName))
			{
				return item.gameObject;
			}
		}
		return null;
	}

	public void CreateGlowEffect(MatchBoard board)
	{
		GameObject highlightEffect = MatchAnimFabrik.InstantiateBoardEffect(board, "TilesWithItems_outline", TileGameObject);
		HighlightEffect = highlightEffect;
	}

	/// <summary>
	/// For example, board position (2, 5) maps to (2 × CELL_SIZE.x, 5 × CELL_SIZE.y).
	/// </summary>
	public Vector2 GetScreenPosition()
	{
		return new Vector2(BoardPos.x * MatchConsts.CELL_SIZE.x, BoardPos.y * MatchConsts.CELL_SIZE.y);
	}

	/// <summary>
	/// Swaps chip values, objects and attributes between two cells. The objects are reparented to
	/// the other cell and their local position is reset to zero.
	/// </summary>
	public void SwapChip(Cell otherCell)
	{
		int chipType = ChipType;
		ChipType = otherCell.ChipType;
		otherCell.ChipType = chipType;
		if (ChipGameObject != null)
		{
			ChipGameObject.transform.parent = otherCell.gameObject.transform;
		}
		if (otherCell.ChipGameObject != null)
		{
			otherCell.ChipGameObject.transform.parent = base.gameObject.transform;
		}
		GameObject chipGameObject = ChipGameObject;
		ChipGameObject = otherCell.ChipGameObject;
		otherCell.ChipGameObject = chipGameObject;
		// Copies this cell's attributes before the reset, so the other cell receives the original
		// values and not an empty set.
		CellAttributes chipAttributes = new CellAttributes(ChipAttributes);
		ChipAttributes.Reset();
		ChipAttributes.AddAttr(otherCell.ChipAttributes);
		otherCell.ChipAttributes.Reset();
		otherCell.ChipAttributes.AddAttr(chipAttributes);
		if ((bool)ChipGameObject)
		{
			ChipGameObject.transform.localPosition = Vector3.zero;
		}
		if ((bool)otherCell.ChipGameObject)
		{
			otherCell.ChipGameObject.transform.localPosition = Vector3.zero;
		}
	}

	public void PlayExplodeEffect(MatchBoard board)
	{
		GameObject boardEffect = MatchAnimFabrik.InstantiateBoardEffect(board, "ChipExplosion_3", base.gameObject);
		UnityEngine.Object.Destroy(boardEffect, 0.6f);
	}

	/// <summary>
	/// A cell can take a chip only if it is enabled and unlocked, has no ice or chain, and its
	/// terrain is in the range from none to sand or is a level tile.
	/// </summary>
	public bool WillHaveChip()
	{
		if (Enabled && !Locked && !IsChain() && !IsIce() && ((TileType >= TileType.TT_None && TileType <= TileType.TT_Sand) || TileType == TileType.TT_LevelTile))
		{
			return true;
		}
		return false;
	}

	public void Save(CellSaveData data)
	{
		data.Visible = Visible;
		data.CellType = CellType;
		data.Obstacleid = Obstacleid;
		data.AreaIndex = AreaIndex;
		data.ChipType = ChipType;
		data.Chain = Chain;
		data.Ice = Ice;
		data.TileType = TileType;
		data.HiddenItem = HiddenItem;
		data.ContainsUnderBlockerTile = ContainsUnderBlockerTile;
		data.UnderBlockerTileType = UnderBlockerTileType;
		data.Locked = Locked;
		data.Enabled = Enabled;
		data.ContainsObstacleArt = ContainsObstacleArt;
		data.BoardPos = BoardPos;
		data.VisibleOnMiniMap = VisibleOnMiniMap;
		// An empty list is not written, so the data keeps whatever list it already held; a
		// non-empty list is shared with the data, not copied.
		if (HighlightedCells.Count > 0)
		{
			data.HighlightedCells = HighlightedCells;
		}
		data.GlowEffect = GlowEffect;
	}

	public void Load(MatchBoard board, CellSaveData data)
	{
		// Samples the pre-load state so the old ice, chain and crate art can be torn down or
		// rebuilt after the fields are overwritten.
		bool wasCrate = CellType == CellType.CT_Crate;
		bool hadIce = Ice > 0;
		bool hadChain = Chain > 0;
		Visible = data.Visible;
		CellType = data.CellType;
		Obstacleid = data.Obstacleid;
		AreaIndex = data.AreaIndex;
		ChipType = data.ChipType;
		Chain = data.Chain;
		Ice = data.Ice;
		TileType = data.TileType;
		HiddenItem = data.HiddenItem;
		ContainsUnderBlockerTile = data.ContainsUnderBlockerTile;
		UnderBlockerTileType = data.UnderBlockerTileType;
		Locked = data.Locked;
		Enabled = data.Enabled;
		ContainsObstacleArt = data.ContainsObstacleArt;
		VisibleOnMiniMap = data.VisibleOnMiniMap;
		if (data.HighlightedCells.Count > 0)
		{
			HighlightedCells = data.HighlightedCells;
		}
		GlowEffect = data.GlowEffect;
		// A cell that is enabled and visible can no longer stay locked, so the lock is dropped on
		// load.
		if (Locked && Enabled && Visible)
		{
			Locked = false;
		}
		if (GlowEffect)
		{
			CreateGlowEffect(board);
		}
		UpdateChipObject();
		// Passing true makes any overlay that should be gone disappear at once, without a fade.
		UpdateTileObject(anim: true);
		if (CellType == CellType.CT_Normal && ItemInRockGameObject != null)
		{
			UnityEngine.Object.Destroy(ItemInRockGameObject);
			ItemInRockGameObject = null;
		}
		// The ice and chain rebuilds run only when the cell had that blocker before the load, and
		// the new counts decide what art is drawn.
		if (hadIce)
		{
			UpdateIceObject(board);
		}
		if (hadChain)
		{
			UpdateChainObject(board);
		}
		if (CellType == CellType.CT_Rune)
		{
			UpdateItemInRock();
		}
		// Removes the crate art left from before the load when the saved cell is no longer a
		// crate.
		if (CellType != CellType.CT_Crate && wasCrate && BlockerGameObject != null)
		{
			UnityEngine.Object.Destroy(BlockerGameObject);
			BlockerGameObject = null;
		}
		if (Visible)
		{
			UpdateVisible(animated: false);
		}
		if (VisibleOnMiniMap)
		{
			MakeVisibleOnMap();
		}
	}

	/// <summary>
	/// Moves the cell's visuals onto the map camera layers. When a chest is present, its map icon
	/// child is also hidden.
	/// </summary>
	private void MakeVisibleOnMap()
	{
		if (MiniMapTile != null)
		{
			MiniMapTile.layer = Consts.MAP_TILE_LAYER;
		}
		if (MiniMapRune != null)
		{
			MiniMapRune.layer = Consts.SUPER_MAP_ONLY_LAYER;
		}
		SetLayer(TileGameObject);
		SetLayer(CellGameObject);
		SetLayer(BlockerGameObject);
		SetLayer(ItemInRockGameObject);
		SetLayer(ChestGameObject);
		if (ChestGameObject != null)
		{
			Transform chestOnMap = base.transform.Find("TreasureChestOnMap(Clone)");
			if (chestOnMap != null)
			{
				chestOnMap.gameObject.SetActive(false);
			}
		}
		SetLayer(EdgeGameObject);
	}

	private void SetLayer(GameObject obj)
	{
		if (obj != null)
		{
			obj.layer = Consts.SUPER_MAP_LAYER;
		}
	}

	private void TryToCancelTweenOnGameObject(GameObject go)
	{
		if (go != null)
		{
			LeanTween.cancel(go);
		}
	}

	/// <summary>
	/// Destroys the per-cell shine material and component first, then cancels any tweens on the
	/// cell and on its visuals.
	/// </summary>
	public void UnInit()
	{
		if (_shine != null)
		{
			UnityEngine.Object.Destroy(_shine.Material);
			UnityEngine.Object.Destroy(_shine);
		}
		TryToCancelTweenOnGameObject(base.gameObject);
		TryToCancelTweenOnGameObject(ChipGameObject);
		TryToCancelTweenOnGameObject(TileGameObject);
		TryToCancelTweenOnGameObject(BaseTileObject);
		TryToCancelTweenOnGameObject(CellGameObject);
		TryToCancelTweenOnGameObject(ChestGameObject);
		TryToCancelTweenOnGameObject(FixedCellGameObject);
		TryToCancelTweenOnGameObject(BlockerGameObject);
		TryToCancelTweenOnGameObject(ItemInRockGameObject);
	}
}
