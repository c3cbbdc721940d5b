/*
 * Handles one cell's tile being broken. Start updates the board-wide and per-area badge statistics
 * for ground, sand, grass and level tiles, and may raise bonus-goal or item-rock events or a
 * tutorial step; it also plays the tile sound, fades an unchained, unfrozen blocker, spawns a
 * destroy particle, resets the tile and completes at once. End turns a crate cell back into a
 * normal cell, re-checks the area badge, clears its trigger flags and reports the tile change to
 * the board using the type Start saved. End relies on that saved type and nulls the cell, so each
 * instance is used once.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// Do the step of breaking cell.
/// </summary>
public class GetTileAction : ZAction
{
    private MatchBoard _board;
    private Cell _cell;
    /// <summary>
    /// Tile type from before Start reset it. It stays TT_None when Start skips the cell, and End
    /// passes it to UpdateBoardStatistic and SetBoardValue.
    /// </summary>
    private TileType _cellPrevTileType;

    /// <summary>
    /// create the action to get the tile.
    /// </summary>
    public GetTileAction(MatchBoard board, Cell tc)
    {
        _board = board;
        _cell = tc;
        _cellPrevTileType = TileType.TT_None;
    }

    /// <summary>
    /// Plays one named sound for each destroyable tile type. TT_Dirt and TT_TopDirt share a sound,
    /// and any other type plays nothing.
    /// </summary>
    public static void PlaySoundEffectForTile(TileType tile)
    {
		if (tile == TileType.TT_Ground) 
		{
            //enable dirt sounds
            MusicManager.playSingleSound("dirt_destroy");
        }
        if (tile == TileType.TT_Sand)
        {
            //enable sand sounds
            MusicManager.playSingleSound("sand_destroy");
        }
        if (tile == TileType.TT_Grass)
        {
            //enable grass sounds
            MusicManager.playSingleSound("grass_destroy");
        }
        if (tile == TileType.TT_Crate)
        {
            //enable crate sounds
            MusicManager.playSingleSound("crate_destroy");
        }
        if (tile == TileType.TT_Dirt)
        {
            //enable dirt blocker sounds
            MusicManager.playSingleSound("dirt_blocker_cleared");
        }
        if (tile == TileType.TT_TopDirt)
        {
            //enable dirt blocker sounds
            MusicManager.playSingleSound("dirt_blocker_cleared");

        }
        if (tile == TileType.TT_LevelTile)
        {
            //enable goal tile sounds
            MusicManager.playSingleSound("goal_tile_remove");

        }
        if (tile == TileType.TT_ItemRock)
        {
            //enable rune rock sounds
            MusicManager.playSingleSound("rune_rock_destroy");

        }
    }

    public override void Start()
    {       
		// Only tile types whose enum value is above 1 are processed; any other cell goes straight
		// to SetComplete with statistics and tile untouched. This guard also keeps the particle
		// index below from going negative.
		if ((int)_cell.TileType > 1) 
		{
			BadgeStatistic levelBadgestatistic = _board.MatchBoardData.AreaData[_cell.AreaIndex].BadgeStatistic;
			if (_cell.TileType == TileType.TT_Ground || _cell.TileType == TileType.TT_Sand || _cell.TileType == TileType.TT_Grass ) 
			{
				// Ground, sand and grass all count toward GroundTilesCollected on both the
				// board-wide and the per-area statistic. The per-type cleared counters below are
				// kept only on the board-wide statistic.
				_board.MatchBoardData.BadgeStatistic.GroundTilesCollected++;
					
				levelBadgestatistic.GroundTilesCollected++;
					
				if ( _cell.TileType == TileType.TT_Ground ) 
				{
					_board.MatchBoardData.BadgeStatistic.ClearedDirt += 1;

                    // Dirt brought on this bonus goal.
                    if (_board.MatchBoardData.BadgeStatistic.ClearedDirt >= _board.MatchBoardData.BadgeStatistic.TotalDirt)
                    {                        
                        EventData newData = new EventData("OnBonusGoalAchieved");
                        newData.Data["type"] = "dirtCleared";
                        GameManager.Instance.EventManager.CallOnBonusGoalAchieved(newData);
                    }
				} 
				else if ( _cell.TileType == TileType.TT_Sand ) 
				{
					_board.MatchBoardData.BadgeStatistic.ClearedSand += 1;

                    // Sand brought on this bonus goal.
                    if (_board.MatchBoardData.BadgeStatistic.ClearedSand >= _board.MatchBoardData.BadgeStatistic.TotalSand)
                    {                        
                        EventData newData = new EventData("OnBonusGoalAchieved");
                        newData.Data["type"] = "sandCleared";
                        GameManager.Instance.EventManager.CallOnBonusGoalAchieved(newData);
                    }
				} 
				else if ( _cell.TileType == TileType.TT_Grass) 
				{
					_board.MatchBoardData.BadgeStatistic.ClearedGrass += 1;

                    // Grass brought on this bonus goal.
                    if (_board.MatchBoardData.BadgeStatistic.ClearedGrass >= _board.MatchBoardData.BadgeStatistic.TotalGrass)
                    {                        
                        EventData newData = new EventData("OnBonusGoalAchieved");
                        newData.Data["type"] = "grassCleared";
                        GameManager.Instance.EventManager.CallOnBonusGoalAchieved(newData);
                    }
				}
			}

			// Level tiles count on both statistics. When the area has none left,
			// TriggeredLevelTilesCleared is set, and End resets it after CheckBadge.
			if (_cell.TileType == TileType.TT_LevelTile)
            {
                _board.MatchBoardData.BadgeStatistic.ClearedLevelTiles += 1;
                levelBadgestatistic.ClearedLevelTiles++;
                if (!levelBadgestatistic.ContainsLevelTile())
                {
                    levelBadgestatistic.TriggeredLevelTilesCleared = true;
                }
                // Is this step I want to ask player to dig?
                if (GameManager.Instance.Settings.User.CurrentLevelNumber == 5 && _cell.AreaIndex == 0 && 
                    levelBadgestatistic.ClearedLevelTiles == 9 && !GameManager.Instance.Settings.User.IsTutorialShowed("14"))
                {
                    GameManager.Instance.ShowTutorial("14", false);
                    if (!GameManager.Instance.Settings.User.Tutorials)
                    {
                        GameManager.Instance.Settings.User.SetTutorialShowed("37");
                    }
                    else
                    {
                        _board.TryStartTutor37Sequence();
                    }
                }
            }

            PlaySoundEffectForTile(_cell.TileType); 

            // Event for Item Rocks.
            if (GameManager.Instance.Player.CurrentLevelNumber == Consts.ONE && _cell.TileType == TileType.TT_ItemRock)
            {
                EventData newData = new EventData("OnDestroyItemRock");
                newData.Data.Add("itemrock", _cell);
                GameManager.Instance.EventManager.CallOnDestroyItemRock(newData);
            }            
            
            // Decided before the blocker is removed below: a crate cell with no blocker object
            // gets no destroy particle.
            bool isCrateWithoutBlocker = false;
            if (_cell.CellType == CellType.CT_Crate 
                && _cell.BlockerGameObject == null)
            {       
                isCrateWithoutBlocker = true;
            }

            // Chained and iced cells keep their blocker. Otherwise the blocker fades out over 0.5
            // s and is destroyed when the tween ends; the reference is cleared at once, so the
            // cell no longer points to it while it fades.
            if (_cell.BlockerGameObject != null
				&& !_cell.IsChain() && !_cell.IsIce())
			{				
                LeanTween.alpha(_cell.BlockerGameObject, 0, 0.5f).setDestroyOnComplete(true);
                
                _cell.BlockerGameObject = null;

                if (_cell.TileType == TileType.TT_Dirt || _cell.TileType == TileType.TT_TopDirt)
                {
                    //enable dirt blocker sounds
                    MusicManager.playSingleSound("dirt_blocker_cleared");
                }
                if (_cell.TileType == TileType.TT_Crate)
                {
                    //enable crate sounds
                    MusicManager.playSingleSound("crate_destroy");
                }
            }
            
			string[] particleList = {
				"tile2_destroy_anim",
				"tile3_destroy_anim",
				"tile4_destroy_anim",
				"tile5_destroy_anim",
				"tile6_destroy_anim",
				"tile7_destroy_anim",
				"tile8_destroy_anim",
				"itemsinrock_destroy_anim"
			};

			// Maps tile type values to particles starting at value 2. Value 2 gives index 0,
			// tile2_destroy_anim, and value 9 gives index 7, itemsinrock_destroy_anim; values of
			// 10 and up have no particle.
			int index = (int)_cell.TileType - 2;		
			if (index < particleList.Length && isCrateWithoutBlocker == false)
			{
				string m_particleName = particleList [index];
				GameObject prefab = GameManager.Instance.PrefabsCache.GetPrefab(m_particleName);
				if (prefab != null)
				{ 
					// The particle is parented to the cell, moved onto its position and removed
					// after 1.5 s.
					GameObject inst = GameObject.Instantiate (prefab, _cell.transform, true);      
					inst.transform.position = _cell.transform.position;
					GameObject.Destroy (inst, 1.5f);
				}
			}

			// Saved before the reset so End can report what was broken. A tile hidden under a
			// blocker keeps its type here; otherwise the cell becomes TT_Normal_2 and its tile
			// object is redrawn.
			_cellPrevTileType = _cell.TileType;
			if (!_cell.ContainsUnderBlockerTile)
			{
				_cell.TileType = TileType.TT_Normal_2;
				_cell.UpdateTileObject (false);
			}
		}

        SetComplete();
    }

    /// <summary>
    /// Clear the tile with mask cleared logic.
    /// remove tile.
    /// </summary>
    public override void End()
    {
		// A cleared crate is counted on both statistics and turned into an enabled normal cell.
		// Any tile stored under it becomes the visible tile before the redraw, and one crate is
		// reported to the daily quests.
		if (_cell.CellType == CellType.CT_Crate)
        {
            // Crate data for bonus goal.
            _board.MatchBoardData.BadgeStatistic.ClearedCrates += 1;
            _board.MatchBoardData.AreaData[_cell.AreaIndex].BadgeStatistic.ClearedCrates += 1;

            _cell.CellType = CellType.CT_Normal;
            _cell.Enabled = true;

            if (_cell.ContainsUnderBlockerTile)
            {
                _cell.ContainsUnderBlockerTile = false;
                _cell.TileType = _cell.UnderBlockerTileType;
                _cell.UnderBlockerTileType = TileType.TT_None;
            }            

            _cell.BlockerGameObject = null;
			_cell.UpdateTileObject (false);


            DailyQuestManager.OnDailyQuestEvent(DailyQuestType.Destroy_X_Crates, 1);
        }
        
        // Check supplementary actions that affect from breaking tile.
        BadgeStatistic levelBadgestatistic = _board.MatchBoardData.AreaData[_cell.AreaIndex].BadgeStatistic;
        // CheckBadge may set TriggeredBadge. Both trigger flags are reset here after the check, so
        // a trigger lasts only until this action ends.
        levelBadgestatistic.CheckBadge();

        if (levelBadgestatistic.TriggeredBadge || levelBadgestatistic.TriggeredLevelTilesCleared)
        {
            // Game manager waits a result. If we get a badge result, we must reset the flag after usage.
            if (levelBadgestatistic.TriggeredBadge)
            {
                levelBadgestatistic.TriggeredBadge = false;
            }

            if (levelBadgestatistic.TriggeredLevelTilesCleared)
            {
                levelBadgestatistic.TriggeredLevelTilesCleared = false;
            }
        }

        // Update statistic about (tile or mask) broke (min, max, count).
		_board.UpdateBoardStatistic(_cellPrevTileType == TileType.TT_LevelTile ? true : false);
		_board.SetBoardValue (BoardValueType.BVT_TileGet,(int)_cell.TileType,(float)_cellPrevTileType,_cell.BoardPos);

        _cell = null;
    }
}
