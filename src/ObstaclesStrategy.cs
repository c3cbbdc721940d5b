/*
 * Builds and drives the locked obstacles of a match board. OnInit registers one
 * ObstacleUnlockingData per "Obstacle" or "Portal" tile layer, fills it from map properties and
 * the Data/Obstacles XML, assigns cells and connected areas, computes a center and creates a
 * hidden lock button. After that, board values (mouse down, eye button, unlock requests) and
 * global events show a popup or move button, queue unlock sequences on a ZActionWorker, deduct
 * resources, reveal cells and open areas. Popup flags and timers are shared between these handlers
 * and Update. Update must run every frame so that queued delayed actions fire. OnInit must run
 * before any other member, and OnUnInit removes exactly the handlers OnInit adds.
 */
using System;
using System.Linq;
using TObject.Shared;
using UnityEngine;
using System.Collections.Generic;
using X_UniTMX;

public class ObstaclesStrategy : IBoardStrategy
{
	/// <summary>
	/// Set by ShowPopup and cleared by ClosePopup or the hide event; Update opens a new popup only
	/// while this is false.
	/// </summary>
	private bool _popupVisible;
	/// <summary>
	/// Obstacle whose popup is showing, or -1; a repeated press on that same obstacle is ignored in
	/// OnSetValue.
	/// </summary>
	private int _popupObId;
	/// <summary>
	/// Obstacle cell pressed while locked; Update turns it into a popup once _overTimer reaches
	/// 0.02 s.
	/// </summary>
	private Cell _overCell;
	private bool _moveButtonVisible;
	private float _overTimer;
	/// <summary>
	/// Accumulates only while _blinkPadlock is set; every 5 s the blinking lock buttons pulse.
	/// Unlocks and eye presses reset it.
	/// </summary>
	private float _lockedBlinkTimer;
	/// <summary>
	/// Counts down to exactly 0 in Update; the move button is offered only when it equals 0.
	/// </summary>
	private float _dontShowMoveButtonTimer;
	private MatchBoard _board;
	private ZActionWorker _actionWorker;
	private GameObject _boardGameObject;
	/// <summary>
	/// Set when an item is used or a non-portal unlock starts; cleared by EnablePopupShowing 2 s
	/// after UnlockObstacle.
	/// </summary>
	private bool _popupBlocked;
	private bool _blinkPadlock;

	/// <summary>
	/// Resource costs are single fields shared by all obstacles of a kind, so the last matching
	/// obstacle processed in OnInit sets the value that popups show and unlocks deduct.
	/// </summary>
	private int woodCount;
	private int goldCount;
	private int stoneCount;

	/// <summary>
	/// Set 0.5 s after the camera moves to an obstacle; OnMatch zooms back in on the next human
	/// match and clears it.
	/// </summary>
	private bool zoomed;
	/// <summary>
	/// Item chosen in OnObstacleItemUsedEvent, removed from the player's lists by
	/// RemoveItemAfterUnlock once an area opens.
	/// </summary>
	private GameData.ItemType _itemToRemoveAfterUnlock;

	#region ==== Init And Obstacles_XML_Parse ====
	/// <summary>
	/// Only sets defaults; event subscriptions and board data come later in OnInit.
	/// </summary>
	public ObstaclesStrategy(GameObject boardObject)
	{
		_popupBlocked = false;
		_lockedBlinkTimer = 0f;
		_overTimer = 0f;
		_overCell = null;
		_moveButtonVisible = false;
		_boardGameObject = boardObject;
		_actionWorker = new ZActionWorker();
		_popupVisible = false;
		_blinkPadlock = false;
		_dontShowMoveButtonTimer = 0f;
		_popupObId = -1;

		_itemToRemoveAfterUnlock = GameData.ItemType.None;
	}

	/// <summary>
	/// Must mirror the subscriptions in OnInit, or the static events keep calling into this
	/// strategy after its board is gone.
	/// </summary>
	public void OnUnInit()
	{
		EventManager.OnObstacleItemUsedEvent -= OnObstacleItemUsedEvent;
		EventManager.OnHideObstaclePopupEvent -= OnHideObstaclePopupEvent;
		EventManager.OnPlayObstacleUnlockAnimEvent -= OnPlayObstacleUnlockAnimEvent;
		EventManager.OnObstacleMoveButtonClickedEvent -= OnObstacleMoveButtonClickedEvent;
		EventManager.OnShowLevelTilesClearedNotify -= OnShowLevelTilesClearedNotify;
		EventManager.OnNeedTutor28Event -= OnNeedTutor28Event;

	}
	public void OnInit(MatchBoard board)
	{
		EventManager.OnObstacleItemUsedEvent += OnObstacleItemUsedEvent;
		EventManager.OnHideObstaclePopupEvent += OnHideObstaclePopupEvent;
		EventManager.OnPlayObstacleUnlockAnimEvent += OnPlayObstacleUnlockAnimEvent;
		EventManager.OnObstacleMoveButtonClickedEvent += OnObstacleMoveButtonClickedEvent;
		EventManager.OnShowLevelTilesClearedNotify += OnShowLevelTilesClearedNotify;
		EventManager.OnNeedTutor28Event += OnNeedTutor28Event;
		_board = board;
		// Cleared so that a repeated init does not keep entries from an earlier map.
		_board.MatchBoardData.ObstaclesData.Clear();

		foreach (TileLayer layer in board.MapData.Layers)
		{
			if (layer.NameWithoutIndex == "Obstacle" || layer.NameWithoutIndex == "Portal")
			{
				ObstacleUnlockingData ouData = new ObstacleUnlockingData();
				for (int k = 0; k < layer.Tiles.Width; k++)
				{
					for (int l = 0; l < layer.Tiles.Height; l++)
					{
						Tile tt = layer.Tiles[k, l];
						if (tt != null)
						{
							// If several tiles in the layer carry obstacletype, the last one in
							// scan order (column by column) supplies both the type and the
							// position.
							if (tt.HasProperty("obstacletype"))
							{
								ouData.Type = tt.GetPropertyAsString("obstacletype");
								ouData.CellPosWithType = new BoardPos(k, l);
							}
						}
					}
				}
				// Layers whose Type is still empty are not registered.
				if (ouData.Type != "")
				{
					if (ouData.Type != "portal")
					{
						ouData.Id = layer.Index;
					}
					else
					{
						// Portal ids are offset by 1000, so gemsareaindex 3 gives id 1003, which
						// keeps them apart from layer indices below 1000.
						ouData.Id = layer.GetPropertyAsInt("gemsareaindex") + 1000;
					}
					ouData.Required = layer.GetPropertyAsString("unlockaction");

					// Assigning through the indexer means a later layer with the same id replaces
					// the earlier entry.
					board.MatchBoardData.ObstaclesData[ouData.Id] = ouData;
				}

			}
		}

		// Now we have obstacles data with ids and types. Fill additional data like 'Item', 'Minigame', etc
		TObject.Shared.NanoXMLDocument doc = new TObject.Shared.NanoXMLDocument(Resources.Load<TextAsset>("Data/Obstacles").text);
		// Every Obstacle node copies its item name and unlock sound into all registered obstacles
		// of the same type.
		foreach (NanoXMLNode node in doc.RootNode.SubNodes)
		{
			if (node.Name.Equals("Obstacle"))
			{
				string obstacleType = node.GetAttribute("type").Value;
				foreach (KeyValuePair<int, ObstacleUnlockingData> pair in board.MatchBoardData.ObstaclesData)
				{
					ObstacleUnlockingData data = pair.Value;
					if (data.Type == obstacleType)
					{
						data.Item = node.GetAttribute("itemName").Value;
						data.UnlockSound = node.GetAttribute("unlockSound").Value;
						if(data.Type == "river" && data.Required == "item+resource")
                        {
							// A river that needs item+resource always uses the rope item, whatever
							// the XML says.
							data.Item = "OB_rope";
                        }
					}
				}
			}
		}

		//---
		// Now we need to understand to what area the obstacle is (locked with keywords or item or something else)
		//---
		for (int k = 0; k < _board.BoardSize.x; k++)
		{
			for (int l = 0; l < _board.BoardSize.y; l++)
			{
				Cell cell = board.GetCell(k, l);
				if (cell != null)
				{
					if (cell.ContainsObstacleArt)
					{
						// Cells are linked to obstacles through cell.Obstacleid, so each id placed
						// in the map must have been registered by the layer pass above.
						ObstacleUnlockingData ouData = _board.MatchBoardData.ObstaclesData[cell.Obstacleid];
						ouData.Cells.Add(cell);
						
						if (!cell.TileAttributes.ContainsAttr(CellAttribute.CA_OB_Accessible)) // if tile is innacesable
						{
							if (cell.AreaIndex >= 0) // if cell have area
							{
								ouData.ConnectedAreas.Add(cell.AreaIndex); // add area to obstacle data
								// UnlockedFromArea ends as the smallest area index among
								// inaccessible cells, with -1 meaning none yet; inaccessible cells
								// in areas 4, 2 and 5 give 2.
								if (cell.AreaIndex < ouData.UnlockedFromArea || ouData.UnlockedFromArea == -1)
								{
									ouData.UnlockedFromArea = cell.AreaIndex;
								}
							}
						}
					}
				}
			}
		}

		//--- 
		// Go throught obstacles
		//---
		foreach (KeyValuePair<int, ObstacleUnlockingData> pair in _board.MatchBoardData.ObstaclesData)
		{
			ObstacleUnlockingData ouData = pair.Value;
			// Holds min x, min y, max x and max y, starting with mins at the board size and maxes
			// at 0 so the first counted cell sets them. Portals count only their inaccessible
			// cells.
			Vector4 bounds = new Vector4(board.BoardSize.x, board.BoardSize.y, 0, 0);
			foreach (Cell cell in ouData.Cells)
			{
				if ((ouData.Type == "portal" && !cell.TileAttributes.ContainsAttr(CellAttribute.CA_OB_Accessible)) ||
					(ouData.Type != "portal"))
				{
					if (cell.BoardPos.x < bounds.x)
					{
						bounds.x = cell.BoardPos.x;
					}
					if (cell.BoardPos.x > bounds.z)
					{
						bounds.z = cell.BoardPos.x;
					}
					if (cell.BoardPos.y < bounds.y)
					{
						bounds.y = cell.BoardPos.y;
					}
					if (cell.BoardPos.y > bounds.w)
					{
						bounds.w = cell.BoardPos.y;
					}
				}
			}


			// Cells spanning x 3..8 and y 2..5 give center (5.5, 3.5); cell (6, 4) is probed for a
			// mirrored sprite, and the center becomes (5, 3) if mirrored, else (6, 3).
			Vector2 centerf = new Vector2(bounds.x + (bounds.z - bounds.x) / 2, bounds.y + (bounds.w - bounds.y) / 2);
			Cell cell2 = _board.GetCell(new BoardPos((int)(Math.Ceiling(centerf.x)), (int)(Math.Ceiling(centerf.y))));

			if (cell2 && cell2.CellGameObject && cell2.CellGameObject.transform.localScale.x < 0)
			{
				ouData.Center = new BoardPos(Mathf.FloorToInt(centerf.x), (int)(centerf.y));
			}
			else
			{
				ouData.Center = new BoardPos(Mathf.CeilToInt(centerf.x), (int)(centerf.y));
			}

			// Waterfalls move the center two rows down; waterfalls and wood bridges then move it
			// one column left.
			if(ouData.Type == "waterfall")
            {
				ouData.Center.y += 2;
            }
		
			if (ouData.Type == "woodbridge" || ouData.Type == "waterfall")
			{
				ouData.Center.x--;

				// Level five uses a fixed cost of 25. Otherwise Unity's integer Random.Range
				// excludes its upper bound, so level 10 gives 70 to 89.
				if (Singleton<GameManager>.Instance.Player.CurrentLevelNumber == Consts.FIVE)
                {
					woodCount = 25;
                }
				else
				{
					woodCount = UnityEngine.Random.Range(60 + Singleton<GameManager>.Instance.Player.CurrentLevelNumber, 80 + Singleton<GameManager>.Instance.Player.CurrentLevelNumber);
				}
			}

			if(ouData.Type == "stonebridge")
			{
				stoneCount = UnityEngine.Random.Range(80 + Singleton<GameManager>.Instance.Player.CurrentLevelNumber, 100 + Singleton<GameManager>.Instance.Player.CurrentLevelNumber);
			}

		

			if (ouData.Type == "river")
            {
				if (ouData.Required == "resource")
				{
					goldCount = UnityEngine.Random.Range(80 + Singleton<GameManager>.Instance.Player.CurrentLevelNumber, 100 + Singleton<GameManager>.Instance.Player.CurrentLevelNumber);
				}
				else if (ouData.Required == "item+resource")
				{
					woodCount = UnityEngine.Random.Range(60 + Singleton<GameManager>.Instance.Player.CurrentLevelNumber, 80 + Singleton<GameManager>.Instance.Player.CurrentLevelNumber);
				}
			}

			// Flipped later mirrors the gate unlock effect.
			Cell cellCenter = _board.GetCell(ouData.Center);
			if (cellCenter.CellGameObject != null)
				ouData.Flipped = cellCenter.CellGameObject.transform.localScale.x < 0;

			// Create eye button
			GameObject eyeBtn = MatchAnimFabrik.InstantiateObjectWithName("ObstacleLock", _board.EffectsContainer, true, false);
			BoardPos eyeBtnCell = _board.MatchBoardData.AreaData[ouData.UnlockedFromArea].Center;
			eyeBtn.transform.position = GetBestVisibleOBCell(board, ouData.Id, eyeBtnCell);

			ouData.LockedButton = eyeBtn;
			ouData.LockedButton.SetActive(false);
		}
		zoomed = false;
		// Area 0 is the starting area, so its obstacles get their cells and lock buttons shown
		// now.
		CheckUnlockedAreaForObstacles(0); // check obstacles and activate area btns

		//--- 
		// Now lets handle if this was loaded from saved game, make all opened visible, enabled and unlocked
		//--- 
		if (Singleton<GameManager>.Instance.Player.IsCurrentLevelSaved())
		{
			foreach (int savedObstacleId in Singleton<GameManager>.Instance.Player.SavedActiveLevelData.BoardData.OpenedObstacles)
			{
				ObstacleUnlockingData ouData = board.MatchBoardData.ObstaclesData[savedObstacleId];
				SwapUnlockedTexture(ouData, false);
				ouData.Unlocked = true;
				UnityEngine.Object.Destroy(ouData.LockedButton);

				foreach (Cell cell in ouData.Cells)
				{
					cell.Visible = true;
					cell.UpdateVisible(false);
				}


				// The obstacle id is also passed as the area id, matching what
				// CreateUnlockingSequence does for non-portal obstacles.
				UnlockLockedArea(savedObstacleId, savedObstacleId, false);
			}
		}
	}

    /// <summary>
    /// Returns a world position from the obstacle's Center, dividing pixel sizes by 100. With
    /// CELL_SIZE 100×100 and HALF_CELL_SIZE.x 50, center (6, 3) gives (5.5, -4), because the y
    /// offset uses a full cell height.
    /// </summary>
    public Vector2 GetBestVisibleOBCell(MatchBoard board, int obstacleId, BoardPos boardPos)
    {
        Vector2 wCell = new Vector2(MatchConsts.CELL_SIZE.x / 100f, MatchConsts.CELL_SIZE.y / 100f);// Get cell state in world
        Vector2 wCellCenter = new Vector2(MatchConsts.HALF_CELL_SIZE.x / 100f, MatchConsts.CELL_SIZE.y / 100f); // Get cell center

        Vector2 eyeBtnPos = new Vector2(board.MatchBoardData.ObstaclesData[obstacleId].Center.x * wCell.x, -board.MatchBoardData.ObstaclesData[obstacleId].Center.y * wCell.y) - wCellCenter;
        Vector2 eyeBtnPos2 = new Vector2(eyeBtnPos.x, eyeBtnPos.y);
        return eyeBtnPos2;

    }
    #endregion

    #region ==== EVENT HANDLERS ====
    /// <summary>
    /// Portals never get a popup. Other obstacles send a screen position, the requirement and, for
    /// resource requirements, one cost: stone for stone bridges, gold or wood for rivers by
    /// requirement, and wood for everything else.
    /// </summary>
    private void ShowPopup(int obsctacleId)
	{
		ObstacleUnlockingData ouData = _board.MatchBoardData.ObstaclesData[obsctacleId];
		if(ouData.Type != "portal")
        {
			Vector3 screenPos = _board.ConvertPositionFromLocalToScreenSpace(_board.CellOnMouse.transform.position);
			EventData data = new EventData("OnShowObstaclePopupEvent");
			data.Data["x"] = screenPos.x;
			data.Data["y"] = screenPos.y;
			data.Data["obstacleId"] = obsctacleId;
			data.Data["required"] = ouData.Required;
			if(ouData.Required == "resource" || ouData.Required == "item+resource")
            {
				if (ouData.Type == "stonebridge")
				{
					data.Data["stoneCount"] = stoneCount;
				}
                else if(ouData.Type == "river")
                {
                    if (ouData.Required == "resource")
                    {
						data.Data["goldCount"] = goldCount;
					}
                    else if(ouData.Required == "item+resource")
                    {
						data.Data["woodCount"] = woodCount;
					}
                }
				else
                {
					data.Data["woodCount"] = woodCount;
                }
				
			}
			string typeBox = (ouData.Type).ToString();
			data.Data["type"] = typeBox;
			Singleton<GameManager>.Instance.EventManager.CallOnShowObstaclePopupEvent(data);
			_popupVisible = true;
			_popupObId = obsctacleId;
		}
	}

	/// <summary>
	/// The hide event is always raised; the move-button hide event is raised only if that button
	/// was shown.
	/// </summary>
	private void ClosePopup()
	{
		EventData data = new EventData("OnHideObstaclePopupEvent");
		Singleton<GameManager>.Instance.EventManager.CallOnHideObstaclePopupEvent(data);
		_popupVisible = false;
		_popupObId = -1;
		_overCell = null;
		if (_moveButtonVisible)
		{
			EventData data2 = new EventData("OnHideObstacleMoveButtonEvent");
			Singleton<GameManager>.Instance.EventManager.CallOnHideObstacleMoveButtonEvent(data2);
			_moveButtonVisible = false;
		}
	}
	/// <summary>
	/// Board clearing waits 3 s through the action worker before flagging padlocks to blink.
	/// </summary>
	private void OnShowLevelTilesClearedNotify(EventData e)
	{
		if ((ClearedTilesNotification.NotifyType)e.Data["Type"] == ClearedTilesNotification.NotifyType.BoardCleared)
		{
			_actionWorker.AddParalelAction(new ExecuteAction(() =>
			{
				OnShowLevelTilesClearedNotifyDelayed();
			}, 3f));
		}
	}
	private void OnShowLevelTilesClearedNotifyDelayed()
	{
		HashSet<int> obInArea = GetObstaclesInArea(_board.MatchBoardData.ActiveArea);
		foreach (int obstacleId in obInArea)
		{
			ObstacleUnlockingData ouData = _board.MatchBoardData.ObstaclesData[obstacleId];
			// Only locked obstacles that are not mid-unlock and report CouldBeUnlocked start
			// blinking; the Update loop then pulses them.
			if (!ouData.Unlocked && !ouData.Unlocking && ouData.CouldBeUnlocked())
			{
				ouData.BlinkingLock = true;
				_blinkPadlock = true;
			}
		}
	}

	// Tutor 7 0
	private void OnPlayObstacleUnlockAnimEvent(EventData e)
	{
		bool noAnim = false;
		int id = (int)e.Data["obstacleId"];
		// The mere presence of the noAnim key enables that path, whatever its value.
		if (e.Data.ContainsKey("noAnim"))
        {
			noAnim = true;
        }
		CreateUnlockingSequence(id, noAnim);
	}

	/// <summary>
	/// Only the visibility flag is cleared here; _popupObId keeps its value until ClosePopup.
	/// </summary>
	private void OnHideObstaclePopupEvent(EventData e)
	{
		_popupVisible = false;
	}
	/// <summary>
	/// Popups stay blocked until the unlock finishes, and the item is removed only after an area
	/// opens.
	/// </summary>
	private void OnObstacleItemUsedEvent(EventData e)
	{
		_popupBlocked = true;
		string itemName = (string)e.Data["itemName"];
		int obstacleId = (int)e.Data["obstacleId"];

		// Convert string to GameData.ItemType
		GameData.ItemType tempItem = GameData.GetInventoryItemFromString(itemName);
		_itemToRemoveAfterUnlock = tempItem;

		// Move camera to obstacle	
		MoveBoardToObstacle(obstacleId);
	}
	/// <summary>
	/// While a chest is running the press is ignored. Otherwise the press is stored as a board
	/// value at the obstacle center, and the move button stays suppressed for 1 s.
	/// </summary>
	private void OnObstacleMoveButtonClickedEvent(EventData e)
	{
		if (_board.MatchBoardData.IsChestWorks == true)
		{
			return; // Tutor 7 0 fix
		}
		int obstacleId = (int)e.Data["obstacleId"];
		ObstacleUnlockingData ouData = _board.MatchBoardData.ObstaclesData[obstacleId];

		// set value for tutor 7 0
		_board.SetBoardValue(BoardValueType.BVT_ObstacleEyeButtonPress, 0, 0, ouData.Center);

		ClosePopup();
		_dontShowMoveButtonTimer = 1f;
	}

	// Tutor 8 0
	private void SetObstacleEyeButtonPressed(int id)
	{
		int obstacleId = id;
		ObstacleUnlockingData ouData = _board.MatchBoardData.ObstaclesData[obstacleId];
	
		MoveBoardToObstacle(id);
		ClosePopup();
		_dontShowMoveButtonTimer = 1f;
	}
	#endregion

	#region ==== CHECK OBSTACLE IN AREA ====
	/// <summary>
	/// Matches against ConnectedAreas built in OnInit from inaccessible obstacle cells.
	/// </summary>
	private HashSet<int> GetObstaclesInArea(int areaIndex)
	{
		HashSet<int> result = new HashSet<int>();
		foreach (KeyValuePair<int, ObstacleUnlockingData> pair in _board.MatchBoardData.ObstaclesData)
		{
			if (pair.Value.ConnectedAreas.Contains(areaIndex))
			{
				result.Add(pair.Key);
			}
		}
		return result;
	}

	/// <summary>
	/// Every obstacle touching the area has all of its cells activated, but only the cells that
	/// belong to this area become visible. Each obstacle's lock button is shown, and portals get
	/// their slots shown after a short delay.
	/// </summary>
	private void CheckUnlockedAreaForObstacles(int areaIndex)
	{
		HashSet<int> obInArea = GetObstaclesInArea(areaIndex);
		foreach (int obstacleId in obInArea)
		{
			// Scans the whole board once per obstacle, so cost grows with obstacle count times
			// board cells.
			for (int i = 0; i < _board.BoardSize.y; i++)
			{
				for (int j = 0; j < _board.BoardSize.x; j++)
				{
					Cell cell = _board.GetCell(j, i);

					if (cell.Obstacleid == obstacleId)
					{
						cell.CellGameObject.SetActive(true);
						if (cell.AreaIndex == areaIndex)
						{
							cell.Visible = true;
							cell.UpdateVisible(false);
						}
					}
				}
			}
			GameObject getBtn = _board.MatchBoardData.ObstaclesData[obstacleId].LockedButton;
			if (getBtn != null)
			{
				getBtn.SetActive(true);
			}
            if (_board.MatchBoardData.ObstaclesData[obstacleId].Type == "portal")
            {
				_actionWorker.AddParalelAction(new ExecuteAction(() => {
					_board.SetBoardValue(BoardValueType.BVT_ShowPortalSlots, obstacleId, 0f, BoardPos.Zero);
				}, 0.01f));
			}
		}
	}
	#endregion

	#region ==== OnMatch Callback ====
	/// <summary>
	/// After the player's own match, zooms back to the matched cell once, if the camera is zoomed
	/// out for an obstacle rather than for a power-up.
	/// </summary>
	public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aDellCell)
	{
		if (board.Zoommer.ZoomedOut && _board.Zoommer.PowerUpZoom == false && zoomed && type == RefreshType.RT_Humman)
		{
			board.Zoommer.ZoomCamera(lastCell, true, false);
			zoomed = false;
		}
	}
	#endregion

	#region ==== UPDATE ====
	public void Update(MatchBoard board, float dt)
	{
		// Runs first so that delayed callbacks, such as popup re-enabling, take effect before this
		// frame's checks.
		_actionWorker.UpdateActions(dt);

		if (board.BoardState == BoardState.BS_Work) //Tutor 8 0
		{
			if (_overCell && !_popupBlocked && !_popupVisible)
			{
				_overTimer += dt;
				// With a 0.02 s threshold the popup normally appears one frame after the press;
				// the obstacle is rechecked so that an unlocked or unlocking one closes the popup
				// instead.
				if (_overTimer >= 0.02f)
				{
					int obId = GetObstacleIdByCell(_overCell);
					ObstacleUnlockingData ouData = _board.MatchBoardData.ObstaclesData[obId];
					if (obId >= 0 && !ouData.Unlocked && !ouData.Unlocking)
					{
						ShowPopup(obId);
					}
					else
					{
						ClosePopup();
					}
					_overTimer = 0f;
				}
			}
		} //Tutor 8 0

		if (_dontShowMoveButtonTimer > 0f)
		{
			_dontShowMoveButtonTimer -= dt;
			if (_dontShowMoveButtonTimer < 0f)
			{
				_dontShowMoveButtonTimer = 0f;
			}
		}
		if (_blinkPadlock)
		{
			_lockedBlinkTimer += dt;
			if (_lockedBlinkTimer >= 5f)
			{
				_lockedBlinkTimer = 0f;
				HashSet<int> obInArea = GetObstaclesInArea(_board.MatchBoardData.ActiveArea);
				foreach (int obstacleId in obInArea)
				{
					ObstacleUnlockingData ouData = _board.MatchBoardData.ObstaclesData[obstacleId];
					if (ouData.BlinkingLock)
					{
						BlinkObstacleLockButton(ouData);
					}
				}
			}
		}
	}
	/// <summary>
	/// Three pulses start at 0, 0.5 and 1 s; each fades to half alpha in 0.25 s and back in 0.25 s.
	/// </summary>
	private void BlinkObstacleLockButton(ObstacleUnlockingData ob)
	{
		for (int i = 0; i < 3; i++) 
		{
			GameObject lockObj = ob.LockedButton;
			LeanTween.alpha(lockObj, 0.5f, 0.25f).setOnComplete(() => { LeanTween.alpha(lockObj, 1f, 0.25f); }).setDelay(i / 2f);
		} 
	}
	#endregion

	#region ==== OnSetValue Callback ====
	/// <summary>
	/// Dispatches on the value type: eye press, obstacle unlock, portal area unlock and mouse down,
	/// returning after each handled case.
	/// </summary>
	public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
	{
		if (type == BoardValueType.BVT_ObstacleEyeButtonPress)
		{
			int obstacleId = GetObstacleIdByCell(board.GetCell(boardPos.x, boardPos.y));
			if (obstacleId >= 0)
			{
				ObstacleUnlockingData ouData = board.MatchBoardData.ObstaclesData[obstacleId];

				if (ouData.Type != "portal")
                {
					// Areas connected to the obstacle other than the active one; the camera move
					// and follow-up steps run only if at least one remains.
					List<int> areas = new List<int>();
					areas.AddRange(ouData.ConnectedAreas);
					areas.Remove(board.MatchBoardData.ActiveArea);

					if (areas.Count > 0)
					{
						int openAreaFirst = areas[0];
						if (_board.Zoommer.PowerUpZoom == false)
						{
							_board.Zoommer.ZoomCamera(ouData.Center, false, false); // Open locked side tiles
						}

						// Staggered steps: zoomed flag at 0.5 s, statistics and tile shine at 1 s,
						// active area recalculation at 2 s.
						_actionWorker.AddParalelAction(new ExecuteAction(() =>
						{
							zoomed = true;
						}, 0.5f));
						_actionWorker.AddParalelAction(new ExecuteAction(() =>
						{
							_board.UpdateBoardStatistic(true);
						}, 1f));
						_actionWorker.AddParalelAction(new ExecuteAction(() =>
						{
							_board.SetBoardValue(BoardValueType.BVT_ShineLevelTiles);
						}, 1f));
						_actionWorker.AddParalelAction(new ExecuteAction(() =>
						{
							_board.RecalcActiveArea();
						}, 2f));

						_lockedBlinkTimer = 0f;
					}
				}
                else
                {
					// For portals the eye press starts the portal flight instead of a camera move.
					board.SetBoardValue(BoardValueType.BVT_FlyUsingPortal, obstacleId, 0f, BoardPos.Zero); // Tutor 10
				}
		
			}
			return;
		}
		if (type == BoardValueType.BVT_UnlockObstacle)
		{
			int obstacleId = id;
			// An id of -1 means the obstacle is found from the cell at boardPos; if none is found,
			// the later branches test other value types, so nothing else runs.
			if (obstacleId == -1)
			{
				obstacleId = GetObstacleIdByCell(_board.GetCell(boardPos));
			}
			if (obstacleId >= 0)
			{
				CreateUnlockingSequence(obstacleId);
				return;
			}
		}
		if (type == BoardValueType.BVT_UnlockPortalLockedArea)
		{
			// The area index travels in value, and the reveal is animated only when boardPos is
			// BoardPos.Zero.
			UnlockLockedArea(id, (int)value, boardPos == BoardPos.Zero);
			return;
		}
		if (type == BoardValueType.BVT_OnMouseDownOnCell || type == BoardValueType.BVT_OnMouseDownOnCell)
		{
			Cell cell = board.GetCell(boardPos.x, boardPos.y);

			// A press counts only on an active, inaccessible, non-chip obstacle cell inside the
			// active rect while popups are not blocked; any other press closes the popup.
			if (cell != null &&
				MatchHelperTools.IsPointInRect(boardPos, board.ActiveRect) &&
				cell.CellType == CellType.CT_Obstacle &&
				!_popupBlocked &&
				cell.CellGameObject != null &&
				cell.CellGameObject.activeSelf &&
				!cell.TileAttributes.ContainsAttr(CellAttribute.CA_OB_Accessible) &&
				!cell.IsChip())
			{
				int obstacleId = GetObstacleIdByCell(_board.GetCell(boardPos));
				if (obstacleId >= 0)
				{
					ObstacleUnlockingData ouData = _board.MatchBoardData.ObstaclesData[obstacleId];
					if (_popupVisible || _moveButtonVisible)
					{
						if (obstacleId == _popupObId)
						{
							return;
						}
						else
						{
							ClosePopup();
						}
					}
					// 1 No popup yet && non unlocked obstacle
					if (!ouData.Unlocked)
					{
						// A locked obstacle opens a popup only when every existing neighbour in
						// the 3×3 block is an obstacle cell; the popup itself comes from Update.
						if (IsNeighbourCellsObstacles(board, cell))
						{
							_overCell = cell;
							_overTimer = 0f;
							return;

						}
					}
					else // 2 If obstacle unlocked - try to show move button
					{
						// For unlocked obstacles the move button is refused while zoomed out, and
						// on open-on-repair cells of every type except lians.
						if (
							_board.Zoommer.ZoomedOut ||
							(
								cell.TileAttributes.ContainsAttr(CellAttribute.CA_OB_OpenOnRepair) &&
								ouData.Type != "lians"
							)
						)
						{
							ClosePopup();
							return;
						}
						if (!_board.Zoommer.Zooming && !_moveButtonVisible && _dontShowMoveButtonTimer == 0f && ouData.Type != "portal")
						{
							BoardPos pos = _board.MatchBoardData.ActiveAreaData.Center;
							// The world position is scaled back to pixels by 100 and made relative
							// to the board position before being sent to the UI.
							Vector3 btnPos = GetBestVisibleOBCell(board, cell.Obstacleid, pos) * 100f;
							btnPos.x -= _board.GetBoardPos().x;
							btnPos.y -= _board.GetBoardPos().y;
							EventData data = new EventData("OnShowObstacleMoveButtonEvent");
							data.Data["x"] = btnPos.x;
							data.Data["y"] = btnPos.y;
							data.Data["obstacleId"] = ouData.Id;
							Singleton<GameManager>.Instance.EventManager.CallOnShowObstacleMoveButtonEvent(data);
							_moveButtonVisible = true;
							return;
						}
					}
				}
			}
			else
			{
				ClosePopup();
			}
		}
	}

	// Check obstacles neighbours
	private bool IsNeighbourCellsObstacles(MatchBoard board, Cell testCell)
	{
		bool canClick = true;
		BoardPos pos = testCell.BoardPos;
		for (int i = -1; i <= 1; i++)
		{
			for (int j = -1; j <= 1; j++)
			{
				Cell cell = board.GetCell(pos.x + i, pos.y + j);
				if (cell != null)
				{
					if (cell.CellType != CellType.CT_Obstacle)
						canClick = false;
				}
			}
		}
		return canClick;
	}

	public void OnLevelComplete(MatchBoard board)
	{
	}

	// Unlock Area by Portal
	private void UnlockLockedArea(int obstacleId, int areaId, bool animated = true)
	{

		foreach (Cell cell in _board.MatchBoardData.ObstaclesData[obstacleId].Cells)
		{
			if (cell.TileAttributes.ContainsAttr(CellAttribute.CA_OB_OpenOnRepair))
			{
				if (cell.BorderGameObjects.Count == 0)
				{
					if (cell.TileType > TileType.TT_None)
					{
						cell.Locked = false;
						cell.Enabled = true;
						cell.Visible = true;
						if (cell.AreaIndex != _board.MatchBoardData.ActiveArea)
						{
							cell.UpdateVisible(animated);
						}
						if (cell.IsBlocker())
						{
							cell.Enabled = false;
							cell.CellType = CellType.CT_Crate;
						}
					}
				}
			}
		}
		for (int i = 0; i < _board.BoardSize.y; i++)
		{
			for (int j = 0; j < _board.BoardSize.x; j++)
			{
				Cell cell = _board.GetCell(j, i);
				if (cell.AreaIndex == areaId)
				{
					cell.Locked = false;
					cell.Visible = true;
					if (_board.IsCellInActiveRect(cell))
					{
						cell.UpdateVisible(animated);
					}
					else
					{
						cell.UpdateVisible(false);
					}
				}
			}
		}
		_board.SetMustRefresh(RefreshType.RT_Normal);
		CheckUnlockedAreaForObstacles(areaId);
		_board.SetBoardValue(BoardValueType.BVT_NewAreaUnlocked, areaId, 0f, BoardPos.Zero);

		RemoveItemAfterUnlock();
	}
	#endregion

	#region ==== UNLOCKING ====
	private void EnablePopupShowing()
	{
		_popupBlocked = false;
	}
	private void UnlockObstacle(int id)
	{
		_lockedBlinkTimer = 0f;
		ObstacleUnlockingData ouData = _board.MatchBoardData.ObstaclesData[id];
		ClosePopup();

		// The listed requirements re-enable popups after 2 s, refresh the board after 0.21 s and
		// widen the active rect after 10 s.
		if (ouData.Required == "item" || ouData.Required == "minigame" || ouData.Required == "item+resource" || ouData.Required == "" || ouData.Required == "resource")
		{
			_actionWorker.AddParalelAction(new ExecuteAction(() =>
			{
				EnablePopupShowing();
			}, 2f));

			// Refresh board to show shine and action game requests

			_actionWorker.AddParalelAction(new ExecuteAction(() =>
			{
				_board.SetMustRefresh(RefreshType.RT_Normal);
			}, 0.21f));
			_actionWorker.AddParalelAction(new ExecuteAction(() =>
			{
				_board.ActiveRectExtender = 1;
				_board.RecalcActiveArea();
			}, 10f));
		}
		if (ouData.Type == "woodbridge" || ouData.Type  == "waterfall" || (ouData.Type == "river" && ouData.Required == "item+resource"))
		{
			// The cost is subtracted from the saved level's collected resources. The event's
			// amount is that saved total plus the player's overall stock of the same resource.
			Singleton<GameManager>.Instance.Player.SavedActiveLevelData.BoardData.CollectedResources[ResourceType.Wood] -= woodCount;

			EventData eventowood = new EventData("OnResourceCollectedEvent");
			eventowood.Data["type"] = ResourceType.Wood;
			eventowood.Data["amount"] = (int)Singleton<GameManager>.Instance.Settings.User.SavedActiveLevelData.BoardData.CollectedResources[ResourceType.Wood] + (int)Singleton<GameManager>.Instance.Player.Resources[ResourceType.Wood];
			Singleton<GameManager>.Instance.EventManager.CallOnResourceCollectedEvent(eventowood);
		}

		if (ouData.Type == "stonebridge")
		{
			Singleton<GameManager>.Instance.Player.SavedActiveLevelData.BoardData.CollectedResources[ResourceType.Stone] -= stoneCount;

			EventData eventostone = new EventData("OnResourceCollectedEvent");
			eventostone.Data["type"] = ResourceType.Stone;
			eventostone.Data["amount"] = (int)Singleton<GameManager>.Instance.Settings.User.SavedActiveLevelData.BoardData.CollectedResources[ResourceType.Stone] + (int)Singleton<GameManager>.Instance.Player.Resources[ResourceType.Stone];
			Singleton<GameManager>.Instance.EventManager.CallOnResourceCollectedEvent(eventostone);
		}

		if(ouData.Type == "river" && ouData.Required == "resource")
        {
			Singleton<GameManager>.Instance.Player.SavedActiveLevelData.BoardData.CollectedResources[ResourceType.Gold] -= goldCount;

			EventData eventogold = new EventData("OnResourceCollectedEvent");
			eventogold.Data["type"] = ResourceType.Gold;
			eventogold.Data["amount"] = (int)Singleton<GameManager>.Instance.Settings.User.SavedActiveLevelData.BoardData.CollectedResources[ResourceType.Gold] + (int)Singleton<GameManager>.Instance.Player.Resources[ResourceType.Gold];
			Singleton<GameManager>.Instance.EventManager.CallOnResourceCollectedEvent(eventogold);
		}

		// Forest and rockpile centers move down after unlocking, which shifts later camera moves
		// and move-button placement.
		if (ouData.Type == "forest")
		{
			ouData.Center.y += 2;
		}
		if (ouData.Type  == "rockpile")
		{
			ouData.Center.y += 1;
		}

		ouData.Unlocked = true;
		ouData.Unlocking = false;
		ouData.BlinkingLock = false;
		// State is flipped before the cell updates, and the move button is suppressed for half a
		// second.
		_dontShowMoveButtonTimer = 0.5f;

		foreach (Cell cell in ouData.Cells)
		{
			if (cell.TileAttributes.ContainsAttr(CellAttribute.CA_OB_OpenOnRepair))
			{
				if (cell.BorderGameObjects.Count == 0)
				{
					if (cell.TileType > TileType.TT_None)
					{
						// Cells with a blocker take the blocker's tile type, and crates also
						// become crate cells. Cells without a blocker get a new falling chip from
						// the match core.
						if (cell.BlockerGameObject != null)
						{
							if (cell.BlockerGameObject.GetComponent<Blocker>().BlockerType == TileType.TT_Crate)
							{
								cell.CellType = CellType.CT_Crate;
							}
							cell.TileType = cell.BlockerGameObject.GetComponent<Blocker>().BlockerType;
						}
						else
						{
							_board.MatchCore.InitChipAsFalling(_board, cell);
						}
					}
				}
			}
		}

		SwapUnlockedTexture(ouData, true);      
	}

	/// <summary>
	/// The chosen item is removed from the player's obstacle items, and from the remaining list
	/// only if it was present there. The field resets to None either way once set.
	/// </summary>
	private void RemoveItemAfterUnlock()
	{
        if (_itemToRemoveAfterUnlock != GameData.ItemType.None)
        {
			if (Singleton<GameManager>.Instance.Player.ObstacleItems.Contains(_itemToRemoveAfterUnlock))
			{
				Singleton<GameManager>.Instance.Player.ObstacleItems.Remove(_itemToRemoveAfterUnlock);
				if (Singleton<GameManager>.Instance.Player.MatchBoardData.ObstacleItemsRemained.Contains(_itemToRemoveAfterUnlock))
				{
					Singleton<GameManager>.Instance.Player.MatchBoardData.ObstacleItemsRemained.Remove(_itemToRemoveAfterUnlock);
				}
			}
			else
			{
				Debug.Log("Item not found");
			}
			_itemToRemoveAfterUnlock = GameData.ItemType.None; // Resetting
		}
        else
        {
			Debug.Log("Item is None");
        }		
	}

	/// <summary>
	/// Each sprite cell is overlaid with a copy of its locked sprite, then gets the unlocked
	/// texture underneath. The copy fades out over Consts.ONE seconds and is destroyed, or is
	/// destroyed at once when not animated.
	/// </summary>
	private void SwapUnlockedTexture(ObstacleUnlockingData obstacle, bool animated)
	{
		//The values of 'background_22_*' are number getting from the texture name(background_22_1,background_22_2, ...).
		int argorithmIndex = -1;
		foreach(var cell in obstacle.Cells)
        {
			if(cell.CellGameObject != null)
            {
				SpriteRenderer srObstacleLocked = cell.CellGameObject.GetComponent<SpriteRenderer>();
				if(srObstacleLocked != null && srObstacleLocked.sprite != null)
                {
					if(argorithmIndex == -1)
                    {
						// Computed once from the first sprite found: the third
						// underscore-separated part of its texture name, minus one, so a part
						// equal to 3 selects texture index 2.
						argorithmIndex = Convert.ToInt32(srObstacleLocked.sprite.texture.name.Split('_')[2]) - 1;
					}

					GameObject cloneObj = new GameObject();
					cloneObj.transform.position = srObstacleLocked.transform.position;
					cloneObj.transform.localScale = srObstacleLocked.transform.localScale;

					SpriteRenderer srClone = cloneObj.AddComponent<SpriteRenderer>();
					srClone.sprite = srObstacleLocked.sprite;
					srClone.sortingLayerName = srObstacleLocked.sortingLayerName;
					srClone.sortingOrder = srObstacleLocked.sortingOrder;

					Texture2D textureUnlocked = Singleton<GameManager>.Instance.PrefabsCache.UnlockedObstaclesTextures[argorithmIndex];
					// The new sprite keeps the old rect and pixels per unit with a centered pivot,
					// so it lines up with the overlaid copy.
					srObstacleLocked.sprite = Sprite.Create(textureUnlocked, srObstacleLocked.sprite.rect, new Vector2(0.5f, 0.5f), srObstacleLocked.sprite.pixelsPerUnit); // replace with white one

					if(animated)
                    {
						LeanTween.alpha(cloneObj, 0, Consts.ONE).setOnComplete(() => {
							UnityEngine.Object.Destroy(cloneObj);
						});
                    }
                    else
                    {
						UnityEngine.Object.Destroy(cloneObj);
					}
				}
			}
        }
	}

	#endregion

	#region ==== Utility ====
	/// <summary>
	/// Linear search over every obstacle's cells by board position; returns the first owning id, or
	/// -1 for a null cell or no owner.
	/// </summary>
	private int GetObstacleIdByCell(Cell cellToTest)
	{
		if (cellToTest != null)
		{
			foreach (KeyValuePair<int, ObstacleUnlockingData> pair in _board.MatchBoardData.ObstaclesData)
			{
				foreach (Cell cell in pair.Value.Cells)
				{
					if (cell.BoardPos == cellToTest.BoardPos)
					{
						return pair.Key;
					}
				}
			}
		}
		return -1;
	}
	/// <summary>
	/// Zooms out and centers the camera on the obstacle; the zoomed flag set after 0.5 s makes
	/// OnMatch zoom back in after the next human match.
	/// </summary>
	private void MoveBoardToObstacle(int id)
	{
		_board.Zoommer.ZoomOut(false);

		_actionWorker.AddParalelAction(new ExecuteAction(() =>
		{
			zoomed = true;
		}, 0.5f));

		_board.MoveCameraToPos(_board.MatchBoardData.ObstaclesData[id].Center, true, Vector3.zero, 0.85f);
	}
	#endregion

	#region ==== Tutorial Functions ===
	/// <summary>
	/// Marks the obstacle as unlocking and starts its effects at once. A chain then waits the
	/// returned animation length and runs UnlockObstacle, then the optional eye-button step after
	/// 0.8 s, and for non-portals the area unlock. Portal areas open through
	/// BVT_UnlockPortalLockedArea instead.
	/// </summary>
	private void CreateUnlockingSequence(int id, bool noAnim = false)
	{
		ObstacleUnlockingData ou = _board.MatchBoardData.ObstaclesData[id];
		ou.Unlocking = true;
		ZAction za = _actionWorker.AddParalelAction(new WaitAction(PlayUnlockObstacleAnimation(id))).AddAction(new ExecuteAction(() =>
		{
			UnlockObstacle(id);
		}, 0f));
		if (noAnim)
        {
			noAnim = false;
			za.AddAction(new ExecuteAction(() =>
			{
				SetObstacleEyeButtonPressed(id);
			}, 0.8f));
		}
        if (ou.Type != "portal")
        {
			// Popups stay blocked until UnlockObstacle re-enables them 2 s after it runs.
			_popupBlocked = true;
			za.AddAction(new ExecuteAction(() =>
			{
				UnlockLockedArea(id, id, true); // Tutor 11 0
			}, 0f));
		}		
	}

	private void PlayUnlockObstacleSound(int id)
	{
		ObstacleUnlockingData ou = _board.MatchBoardData.ObstaclesData[id];
		// Obstacles without a sound from the XML play nothing.
		if (ou.UnlockSound != string.Empty)
		{
			MusicManager.playSound(ou.UnlockSound);
		}
	}

	/// <summary>
	/// Returns how long the unlock sequence waits before UnlockObstacle, and starts the effects and
	/// delayed sound. Portals return 0.2 s with no effects. Minigames play their sound after 0.3 s
	/// and return 0.05 s. Wood and stone bridges play it after 0.2 s and return 2 s.
	/// </summary>
	private float PlayUnlockObstacleAnimation(int id)
	{
		ObstacleUnlockingData ou = _board.MatchBoardData.ObstaclesData[id];
		float delay = 0f;       // idle explosion effect or played during unlock animation
		float animLenght = 0.5f;   // idle explosion effect aplayed with unlock animation or unlock animation length

        if (ou.Type == "portal")
        {
			return 0.2f;
        }

		// Stops any running blink on the lock button before fading it out and destroying it in 0.2
		// s.
		LeanTween.cancel(ou.LockedButton);
		LeanTween.alpha(ou.LockedButton, 0f, 0.2f).setDestroyOnComplete(true);
		_lockedBlinkTimer = 0f;
		GameData.ItemType item = GameData.GetInventoryItemFromString(ou.Item);
		if (ou.Required == "minigame")
		{
			// CUSTOM DELAYS FOR MINIGAME
			switch (ou.Type)
			{
				case "watermill":
					delay = 0.3f;
					animLenght = 0.05f;
					break;
				case "cave":
					delay = 0.3f;
					animLenght = 0.05f;
					break;
				case "gate":
					delay = 0.3f;
					animLenght = 0.05f;
					break;
				case "castle":
					delay = 0.3f;
					animLenght = 0.05f;
					break;
				case "river":
					delay = 0.3f;
					animLenght = 0.05f;
					break;
				default:
					delay = 0.3f;
					animLenght = 0.05f;
					break;
			}
			_actionWorker
				.AddParalelAction(new WaitAction(delay))
				.AddAction(new ExecuteAction(() =>
				{
					PlayUnlockObstacleSound(id);
				}, 0f));
			return animLenght;
		}

		// CUSTOM DELAYS FOR 2-stage UNLOCK game
		if (ou.Type == "woodbridge" || ou.Type == "stonebridge")
		{
			_actionWorker
				.AddParalelAction(new WaitAction(0.2f))
				.AddAction(new ExecuteAction(() =>
				{
					PlayUnlockObstacleSound(id);
				}, 0f));
			animLenght = 2f;

			return animLenght;
		}

		// The remaining types spawn the required item at the board position, converted to world
		// units, as the anchor for their effect.
		GameObject itemInstance = MatchAnimFabrik.InstantiateInventoryItem(item, _boardGameObject);
		itemInstance.GetComponent<SpriteRenderer>().sortingLayerName = Consts.SORTING_LAYER_TOPEFFECTS;
		itemInstance.transform.position = (_board.GetBoardPos()) / 100f;

		switch (ou.Type)
		{
			case "lians":
				{
					// Delay of unlock animation (when i hero crosses cell)
					delay = 0.6f;

					// Var for settings position and freezing effect
					GameObject instance = MatchAnimFabrik.InstantiateObstacleUnlockAnim(_board, ou.Type, _boardGameObject);
					instance.transform.position = itemInstance.transform.position;

					animLenght = 2.7f;
				}
				break;
			case "gate":
				{
					// Custom delay
					delay = 0.2f;

					// Var for settings position and freezing effect
					GameObject instance = MatchAnimFabrik.InstantiateObstacleUnlockAnim(_board, ou.Type, _boardGameObject);
					instance.transform.position = itemInstance.transform.position;

					Vector3 newPos = itemInstance.transform.position;
					// Mirrored gates rotate the effect 180° around the vertical axis and slide it
					// right instead of left before its animation plays.
					if (ou.Flipped)
					{
						instance.transform.Rotate(Vector3.up, 180f, Space.Self);
						newPos += new Vector3(0.63f, -1.49f, 5.0f);
					}
					else
					{
						newPos += new Vector3(-0.63f, -1.49f, 0f);
					}

					LeanTween.value(instance, instance.transform.position, newPos, UIConsts.EFFECTS_RELOCATION_OBSTACLE_TWEEN_TIME)
						.setOnUpdate((Vector3 value) =>
						{
							instance.transform.position = value;
						})
						.setOnComplete(() =>
						{
							instance.transform.Find("container").GetComponent<UnlockObstacleAnimController>().Play();
						});
					animLenght = 1.55f;
				}
				break;
			case "rockpile":
				{
					// Custom delay
					delay = 0.8f;

					// Var for settings position
					GameObject instance = MatchAnimFabrik.InstantiateObstacleUnlockAnim(_board, ou.Type, _boardGameObject);
					instance.transform.position = itemInstance.transform.position;
					animLenght = 3f;
				}
				break;
			case "forest":
				{
					// Custom delay
					delay = 0.6f;

					// Var for settings position
					GameObject instance = MatchAnimFabrik.InstantiateObstacleUnlockAnim(_board, ou.Type, _boardGameObject);
					instance.transform.position = itemInstance.transform.position;
					animLenght = 2.8f;
				}
				break;
			case "woodbridge":
				{
					delay = 0.6f;
					animLenght = 0.05f;
				}
				break;
			case "river":
				{
					delay = 0.6f;
					animLenght = 0.05f;
				}
				break;

			case "cave":
				{
					delay = 0.2f;
					animLenght = 0.05f;
				}
				break;

			default:
				// Other types fade the item after 0.2 s; the null check covers the instance that
				// is destroyed at the end of this method.
				_actionWorker.AddParalelAction(new ExecuteAction(() =>
				{
					if (itemInstance != null)
					{
						LeanTween.alpha(itemInstance, 0f, 0.3f);
					}
				}, 0.2f));
				break;
		}
		// The unlock sound for these types plays after the per-type delay chosen in the switch.
		_actionWorker.AddParalelAction(new WaitAction(delay)).AddAction(new ExecuteAction(() =>
		{
			PlayUnlockObstacleSound(id);
		}, 0f));
		UnityEngine.Object.Destroy(itemInstance.gameObject);

		return animLenght;
	}
	#endregion

	
	
	// Tutorial Event 28
	private void OnNeedTutor28Event(EventData data)
    {
		// Tutorial event 28 always moves the camera to obstacle id 1.
		MoveBoardToObstacle(1);
	}
}
