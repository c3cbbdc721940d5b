/*
 * Debug cheats for a match board, all gated by the static IsCheatEnabled flag. CheckMatchCheats
 * reads touch counts and keyboard state: three or four fingers unlock power-ups or finish the
 * level with a full badge, and most keyboard shortcuts apply only while a cell is under the
 * pointer. The shortcuts change chips, save, scale time, grant resources, gems or map progress,
 * clear tiles and set stars. GetKeyDown is true only during the frame a key goes down, so a press
 * is seen only if this runs in that frame. CheckCheatcode builds a typed code one character at a
 * time.
 */
using System;
using static GameData;
using UnityEngine;

public class MatchCheats
{
	/// <summary>
	/// Static and false by default, so CheckMatchCheats returns at once until something sets it.
	/// </summary>
	public static bool IsCheatEnabled = false;

	public static string InputCheatcode;

	private static string UnlockCheatcode = "orvalis";

	private BoardMoveStrategy board23;

	/// <summary>
	/// Appends the character, then compares it with the unlock code at the same position. If it
	/// does not match, or the buffer grows past the code's length, only the newest character is
	/// kept to begin a new attempt. For example, two correct characters followed by a wrong one
	/// leave just that wrong character.
	/// </summary>
	private static void CheckCheatcode(string ch)
	{
		MatchCheats.InputCheatcode += ch;
		int length = MatchCheats.InputCheatcode.Length;
		if (length > MatchCheats.UnlockCheatcode.Length)
		{
			MatchCheats.InputCheatcode = (MatchCheats.InputCheatcode[length - 1].ToString() ?? "");
			return;
		}
		int index = length - 1;
		if (MatchCheats.InputCheatcode[index] != MatchCheats.UnlockCheatcode[index])
		{
			MatchCheats.InputCheatcode = (MatchCheats.InputCheatcode[length - 1].ToString() ?? "");
		}
	}

	public static void CheckMatchCheats(MatchBoard board)
	{
		if (!IsCheatEnabled)
		{
			return;
		}
		if (MatchCheats.IsCheatEnabled)
		{
			// touchCount reports the fingers currently down, so these branches repeat on every
			// call while the gesture is held, not once per gesture.
			if (Input.touchCount == 3)
			{
				Debug.Log("powerupsunlocked");
				UnlockPowerUp(PowerUpType.Bomb);
				UnlockPowerUp(PowerUpType.Boots);
				UnlockPowerUp(PowerUpType.Lightning);
				UnlockPowerUp(PowerUpType.Morningstar);
				UnlockPowerUp(PowerUpType.Tornado);
				UnlockPowerUp(PowerUpType.Wind);
				UnlockPowerUp(PowerUpType.Zoom);
			}
			else if (Input.touchCount == 4)
			{
				// Four fingers force three stars, fill every badge counter to its total, set
				// exploration to 100, take 250 star points and move the board into its finishing
				// state.
				int stars = (board.MatchBoardData.Scores.Stars = 3);
				board.MatchBoardData.BadgeStatistic.Badge = true;
				board.MatchBoardData.BadgeStatistic.GroundTilesCollected = board.MatchBoardData.BadgeStatistic.GroundTilesTotal;
				board.MatchBoardData.BadgeStatistic.TrasureChestsOpened = board.MatchBoardData.BadgeStatistic.TrasureChestsTotal;
				board.MatchBoardData.BadgeStatistic.ResourceVeinsDepleted = board.MatchBoardData.BadgeStatistic.ResourceVeinsTotal;
				board.MatchBoardData.BadgeStatistic.ItemsInStonesCollected = board.MatchBoardData.BadgeStatistic.ItemsInStonesTotal;
				board.MatchBoardData.BadgeStatistic.ClearedCrates = board.MatchBoardData.BadgeStatistic.TotalCrates;
				board.MatchBoardData.BadgeStatistic.GroundTilesCollected = board.MatchBoardData.BadgeStatistic.GroundTilesTotal;
				board.MatchBoardData.BadgeStatistic.ClearedLevelTiles = board.MatchBoardData.BadgeStatistic.TotalLevelTiles;
				board.MatchBoardData.BadgeStatistic.ItemsInStonesCollected = board.MatchBoardData.BadgeStatistic.ItemsInStonesTotal;
				board.MatchBoardData.BadgeStatistic.MapExplored = 100;
				board.MatchBoardData.Scores.StarPoints -= 250;
				board.BoardState = GameBoardState.GBS_BlowingAllBeforeFinish;
				board.SetBoardValue(BoardValueType.BVT_AllLevelStuffCleared);
			}
		}
		// Every keyboard cheat below requires a cell under the pointer.
		Cell cellOnMouse = board.CellOnMouse;
		if (cellOnMouse != null)
		{
			// Chip types 6 and 7 are applied only to unlocked, enabled chip cells and also get an
			// idle effect; keys 1 to 4 below skip these checks.
			if (!cellOnMouse.Locked && cellOnMouse.IsChip() && cellOnMouse.Enabled)
			{
				if (Input.GetKeyDown(KeyCode.Alpha5))
				{
					cellOnMouse.ChipType = 6;
					cellOnMouse.UpdateChipObject();
					MatchAnimFabrik.InstantiateBoardEffect(board, "SpecialChipIdleEffect", cellOnMouse.ChipGameObject);
				}
				if (Input.GetKeyDown(KeyCode.Alpha6))
				{
					cellOnMouse.ChipType = 7;
					cellOnMouse.UpdateChipObject();
					MatchAnimFabrik.InstantiateBoardEffect(board, "SpecialChipIdleEffect", cellOnMouse.ChipGameObject);
				}
			}
			if (Input.GetKeyDown(KeyCode.S))
			{
				// Saves the level and then the settings; the callback only logs when saving fails.
				board.SaveCurrentLevel();
				GameManager.Instance.Settings.Save(delegate(bool success)
				{
					if (!success)
					{
						Debug.LogError("Success=false");
					}
				}, true, false);
			}
			if (Input.GetKeyDown(KeyCode.K))
			{
				cellOnMouse.HiddenItem = ItemType.OB_crank_wheel;
			}
			if (Input.GetKeyDown(KeyCode.O))
			{
				ShowOutOfTimeWindow();
			}
			if (Input.GetKeyDown(KeyCode.P))
			{
				board.MatchCore.NoMoreMove(board);
			}
			if (Input.GetKeyDown(KeyCode.Alpha1))
			{
				cellOnMouse.ChipType = 1;
				cellOnMouse.UpdateChipObject();
			}
			if (Input.GetKeyDown(KeyCode.Alpha2))
			{
				cellOnMouse.ChipType = 2;
				cellOnMouse.UpdateChipObject();
			}
			if (Input.GetKeyDown(KeyCode.Alpha3))
			{
				cellOnMouse.ChipType = 3;
				cellOnMouse.UpdateChipObject();
			}
			if (Input.GetKeyDown(KeyCode.Alpha4))
			{
				cellOnMouse.ChipType = 4;
				cellOnMouse.UpdateChipObject();
			}
			// The arrows use GetKey, so they repeat every call while held. Each one moves toward
			// the board cell at screen centre shifted by 3 cells, with Up lowering y.
			if (Input.GetKey(KeyCode.UpArrow))
			{
				BoardPos boardPos = board.ScreenPosToBoardPos(new Vector2(Screen.width / 2f, Screen.height / 2f));
				boardPos.y -= 3;
				board.SetBoardValue(BoardValueType.BVT_MoveByArrows, 0, 0f, boardPos);
			}
			if (Input.GetKey(KeyCode.DownArrow))
			{
				BoardPos boardPos2 = board.ScreenPosToBoardPos(new Vector2(Screen.width / 2f, Screen.height / 2f));
				boardPos2.y += 3;
				board.SetBoardValue(BoardValueType.BVT_MoveByArrows, 0, 0f, boardPos2);
			}
			if (Input.GetKey(KeyCode.LeftArrow))
			{
				BoardPos boardPos3 = board.ScreenPosToBoardPos(new Vector2(Screen.width / 2f, Screen.height / 2f));
				boardPos3.x -= 3;
				board.SetBoardValue(BoardValueType.BVT_MoveByArrows, 0, 0f, boardPos3);
			}
			if (Input.GetKey(KeyCode.RightArrow))
			{
				BoardPos boardPos4 = board.ScreenPosToBoardPos(new Vector2(Screen.width / 2f, Screen.height / 2f));
				boardPos4.x += 3;
				board.SetBoardValue(BoardValueType.BVT_MoveByArrows, 0, 0f, boardPos4);
			}
			if (Input.GetKeyDown(KeyCode.KeypadEnter))
			{
				board.MatchOnCheat();
			}
			Input.GetKeyDown(KeyCode.Space);
			if (Input.GetKeyDown(KeyCode.Home) || Input.GetKeyDown(KeyCode.Backslash))
			{
				// The time scale is reset to 1 and then stepped by 0.1, so two PageDown presses
				// from 1.0 give 0.8.
				Time.timeScale = 1f;
			}
			if (Input.GetKeyDown(KeyCode.PageUp) || Input.GetKeyDown(KeyCode.RightBracket))
			{
				Time.timeScale += 0.1f;
			}
			if (Input.GetKeyDown(KeyCode.PageDown) || Input.GetKeyDown(KeyCode.LeftBracket))
			{
				Time.timeScale -= 0.1f;
			}
			if (Input.GetKeyDown(KeyCode.F1))
			{
				// F1 to F7 each unlock one power-up; the keys are not in the same order as the
				// three-finger list.
				UnlockPowerUp(PowerUpType.Bomb);
			}
			if (Input.GetKeyDown(KeyCode.F2))
			{
				UnlockPowerUp(PowerUpType.Boots);
			}
			if (Input.GetKeyDown(KeyCode.F3))
			{
				UnlockPowerUp(PowerUpType.Lightning);
			}
			if (Input.GetKeyDown(KeyCode.F7))
			{
				UnlockPowerUp(PowerUpType.Morningstar);
			}
			if (Input.GetKeyDown(KeyCode.F6))
			{
				UnlockPowerUp(PowerUpType.Tornado);
			}
			if (Input.GetKeyDown(KeyCode.F4))
			{
				UnlockPowerUp(PowerUpType.Wind);
			}
			if (Input.GetKeyDown(KeyCode.F5))
			{
				UnlockPowerUp(PowerUpType.Zoom);
			}
			if (Input.GetKeyDown(KeyCode.Equals))
			{
				// Adds 1000 each of gold, wood and stone to the saved active level's collected
				// resources.
				SavedLevelData savedActiveLevelData = GameManager.Instance.Player.SavedActiveLevelData;
				savedActiveLevelData.BoardData.CollectedResources[ResourceType.Gold] += 1000f;
				SavedLevelData savedActiveLevelData2 = GameManager.Instance.Player.SavedActiveLevelData;
				savedActiveLevelData2.BoardData.CollectedResources[ResourceType.Wood] += 1000f;
				SavedLevelData savedActiveLevelData3 = GameManager.Instance.Player.SavedActiveLevelData;
				savedActiveLevelData3.BoardData.CollectedResources[ResourceType.Stone] += 1000f;
			}
			if (Input.GetKeyDown(KeyCode.H))
			{
				// Marks map points 1 to 200 as completed with three stars and their animation
				// shown, giving a badge to every point except point 1. Existing entries are reused
				// and missing ones are created.
				for (int i = 1; i <= 200; i++)
				{
					MapPointData value;
					GameManager.Instance.Player.MapPointsData.TryGetValue(i.ToString(), out value);
					if (value == null)
					{
						value = new MapPointData();
					}
					value.Id = i.ToString();
					value.Stars = 3;
					value.State = MapPointState.COMPLETED;
					if (i == 1)
					{
						value.Badge = false;
					}
					else
					{
						value.Badge = true;
					}
					value.AnimationShowed = true;
					GameManager.Instance.Player.MapPointsData[value.Id] = value;
				}
				// Holding LeftControl also gives point 1 its badge.
				if (Input.GetKey(KeyCode.LeftControl))
				{
					MapPointData value2;
					GameManager.Instance.Player.MapPointsData.TryGetValue("1", out value2);
					value2.Badge = true;
					GameManager.Instance.Player.MapPointsData[value2.Id] = value2;
				}
				// Clears the three final tutorials from the shown set so they can appear again.
				if (GameManager.Instance.Player.IsTutorialShowed("final_king"))
				{
					GameManager.Instance.Player.TutorialsShowed.Remove("final_king");
				}
				if (GameManager.Instance.Player.IsTutorialShowed("final_200"))
				{
					GameManager.Instance.Player.TutorialsShowed.Remove("final_200");
				}
				if (GameManager.Instance.Player.IsTutorialShowed("final_not_200"))
				{
					GameManager.Instance.Player.TutorialsShowed.Remove("final_not_200");
				}
			}
			if (Input.GetKeyDown(KeyCode.R))
			{
				Vector4 activeRect = board.ActiveRect;
				// Visits only the interior of ActiveRect with the edges excluded: a rect of
				// (0,0,5,4) covers x 1..4 and y 1..3.
				for (int j = (int)activeRect.y + 1; j < activeRect.w; j++)
				{
					for (int k = (int)activeRect.x + 1; k < activeRect.z; k++)
					{
						Cell cell = board.GetCell(k, j);
						if (cell != null && cell.TileType == TileType.TT_LevelTile && cell.AreaIndex == board.MatchBoardData.ActiveArea)
						{
							board.AddParalelAction(new GetTileAction(board, cell));
						}
					}
				}
				// Refreshes the board one second after the tile actions are queued.
				board.AddParalelAction(new ExecuteAction(delegate
				{
					board.SetMustRefresh(RefreshType.RT_Normal);
				}, 1f));
			}
			if (Input.GetKeyDown(KeyCode.A))
			{
				Vector4 activeRect2 = board.ActiveRect;
				for (int l = (int)activeRect2.y + 1; l < activeRect2.w; l++)
				{
					for (int m = (int)activeRect2.x + 1; m < activeRect2.z; m++)
					{
						Cell cell2 = board.GetCell(m, l);
						// Selects cells whose tile type has a numeric value from 2 to 7 inside the
						// active area.
						if (cell2 != null && (int)cell2.TileType > 1 && (int)cell2.TileType < 8 && cell2.AreaIndex == board.MatchBoardData.ActiveArea)
						{
							board.AddParalelAction(new GetTileAction(board, cell2));
						}
					}
				}
				board.AddParalelAction(new ExecuteAction(delegate
				{
					board.SetMustRefresh(RefreshType.RT_Normal);
				}, 1f));
			}
			if (Input.GetKeyDown(KeyCode.W))
			{
				Vector4 activeRect3 = board.ActiveRect;
				float num = 0f;
				float num2 = 0f;
				for (int n = (int)activeRect3.y + 1; n < activeRect3.w; n++)
				{
					for (int num3 = (int)activeRect3.x + 1; num3 < activeRect3.z; num3++)
					{
						// cell3 is declared inside the loop, so each queued delegate captures its
						// own cell.
						Cell cell3 = board.GetCell(num3, n);
						if (cell3 == null || cell3.AreaIndex != board.MatchBoardData.ActiveArea)
						{
							continue;
						}
						if (cell3.CellType == CellType.CT_TreasureChest)
						{
							// Chests and veins are staggered on separate 0.1 s clocks; the third
							// chest fires at 0.2 s.
							board.AddParalelAction(new ExecuteAction(delegate
							{
								board.SetBoardValue(BoardValueType.BVT_UnlockTreasureChestByCheat, 0, 0f, cell3.BoardPos);
							}, num));
							num += 0.1f;
						}
						if (cell3.CellType == CellType.CT_ResourceVein)
						{
							board.AddParalelAction(new ExecuteAction(delegate
							{
								board.SetBoardValue(BoardValueType.BVT_DepleteVeinByCheat, 0, 0f, cell3.BoardPos);
							}, num2));
							num2 += 0.1f;
						}
						if (cell3.TileType == TileType.TT_ItemRock)
						{
							// Queues one extra refresh for each item rock.
							board.AddParalelAction(new ExecuteAction(delegate
							{
								board.SetMustRefresh(RefreshType.RT_Normal);
							}, 1f));
						}
					}
				}
				board.AddParalelAction(new ExecuteAction(delegate
				{
					board.SetMustRefresh(RefreshType.RT_Normal);
				}, 1f));
			}
			if (Input.GetKeyDown(KeyCode.G))
			{
				GameManager.Instance.Settings.User.AddGems(100);
			}
			if (Input.GetKeyDown(KeyCode.F9) || Input.GetKeyDown(KeyCode.F10) || Input.GetKeyDown(KeyCode.F11) || Input.GetKeyDown(KeyCode.F12))
			{
				// F9 to F12 map to 0 to 3, and when several are pressed in the same frame the
				// later check wins. A 0 zeroes star points; any other value sets the star count
				// directly.
				int num4 = 0;
				if (Input.GetKeyDown(KeyCode.F9))
				{
					num4 = 0;
				}
				if (Input.GetKeyDown(KeyCode.F10))
				{
					num4 = 1;
				}
				if (Input.GetKeyDown(KeyCode.F11))
				{
					num4 = 2;
				}
				if (Input.GetKeyDown(KeyCode.F12))
				{
					num4 = 3;
				}
				if (num4 == 0)
				{
					board.MatchBoardData.Scores.StarPoints = 0;
				}
				else
				{
					board.MatchBoardData.Scores.Stars = num4;
				}
				// Holding LeftControl also fills the badge counters and takes 250 star points
				// before the level is finished.
				if (Input.GetKey(KeyCode.LeftControl))
				{
					board.MatchBoardData.BadgeStatistic.Badge = true;
					board.MatchBoardData.BadgeStatistic.GroundTilesCollected = board.MatchBoardData.BadgeStatistic.GroundTilesTotal;
					board.MatchBoardData.BadgeStatistic.TrasureChestsOpened = board.MatchBoardData.BadgeStatistic.TrasureChestsTotal;
					board.MatchBoardData.BadgeStatistic.ResourceVeinsDepleted = board.MatchBoardData.BadgeStatistic.ResourceVeinsTotal;
					board.MatchBoardData.BadgeStatistic.ItemsInStonesCollected = board.MatchBoardData.BadgeStatistic.ItemsInStonesTotal;
					board.MatchBoardData.BadgeStatistic.ClearedCrates = board.MatchBoardData.BadgeStatistic.TotalCrates;
					board.MatchBoardData.BadgeStatistic.GroundTilesCollected = board.MatchBoardData.BadgeStatistic.GroundTilesTotal;
					board.MatchBoardData.Scores.StarPoints -= 250;
				}
				board.BoardState = GameBoardState.GBS_BlowingAllBeforeFinish;
				board.SetBoardValue(BoardValueType.BVT_AllLevelStuffCleared);
			}
			// Only outside timed mode, this sets the move count to 16 and sends a move-change
			// event.
			if (Input.GetKeyDown(KeyCode.M) && !GameManager.Instance.Player.TimedMode)
			{
				board.MatchBoardData.MoveCount = 16;
				EventData eventData = new EventData("OnChangeMovesEvent");
				GameManager.Instance.EventManager.CallOnChangeMovesEvent(eventData);
			}
		}
	}

	private static void ShowOutOfTimeWindow()
	{
		// TimeEnded is set before the out-of-time form is requested.
		GameManager.Instance.Player.TimeEnded = true;
		EventData eventData = new EventData("OnOpenFormNeededEvent");
		eventData.Data["form"] = UIConsts.FORM_ID.OUT_OF_TIME_WINDOW;
		GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(eventData);
	}

	private static void UnlockPowerUp(PowerUpType type)
	{
		// A negative state means locked; it becomes 1 and the change event asks for the unlock
		// animation. In both paths the counter is set to exactly 1, not increased.
		if (GameManager.Instance.Settings.User.PowerUpsState[type] < 0)
		{
			GameManager.Instance.Settings.User.PowerUpsState[type] = 1;
			EventData eventData = new EventData("OnPowerUpChangedEvent");
			eventData.Data["ShowUnlockAnim"] = true;
			GameManager.Instance.EventManager.CallOnPowerUpChangedEvent(eventData);
			GameManager.Instance.Settings.User.PowerUpCounter[type] = 1;
			return;
		}
		GameManager.Instance.Settings.User.PowerUpCounter[type] = 1;
		EventData eventData2 = new EventData("OnPowerUpChangedEvent");
		GameManager.Instance.EventManager.CallOnPowerUpChangedEvent(eventData2);
	}
}
