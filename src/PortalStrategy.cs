/*
 * Runs the portal mechanic on the match board. OnInit reads each "Portal" map layer, turns random
 * cells of the portal's gem area into gems, builds a hidden slot display, and restores collected
 * counts from a saved level. Gems are collected when the board sends BVT_CheckGems or
 * BVT_CollectPortalGem. When a portal's CollectedGems reaches SlotsCount, it unlocks together with
 * its linked portal, and clicking it then sends BVT_FlyUsingPortal to move the camera to the
 * linked area. Update ticks the shared ZActionWorker that runs every delayed step, and it spawns
 * falling-arrow hints below gems from time to time.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Per-portal state. Id is GemsAreaIndex + 1000 and matches an obstacle id in the board data. Slots
/// stays null for a portal that needs no gems.
/// </summary>
class PortalData
{
  public int Id;
  public int LinkedAreaIndex;
  public int GemsAreaIndex;
  public int SlotsCount;
  public int CollectedGems;

  public Cell CenterCell;

  public GameObject Slots; 
}


public class PortalStrategy : IBoardStrategy
{
  private MatchBoard _board;

  private ZActionWorker _actionWorker;

  private List<PortalData> _portals;

  private GameObject _unlockedPortalEffectPrefab;

  /// <summary>
  /// These are passed to the integer Random.Range overload, whose maximum is exclusive, so later
  /// pauses between hint waves are 7 to 11 seconds; only the first wave waits the full 12.
  /// </summary>
  private int GEMS_EFFECT_DELAY_MIN = 7;
  private int GEMS_EFFECT_DELAY_MAX = 12;

  private ArrowScript _arrowAtPortal;

  private float _gemsEffectTimer;
  private float _gemsEffectTime;

  /// <summary>
  /// Maps each cell showing a falling-arrow hint to its effect object. A cell holds at most one
  /// effect, and entries leave only through RemoveCellWithEffect.
  /// </summary>
  private Dictionary<Cell, GameObject> _cellsWithEffects;

  public PortalStrategy()
  {
    _portals = new List<PortalData>();
    _actionWorker = new ZActionWorker();
    _gemsEffectTimer = 0;
    _gemsEffectTime = GEMS_EFFECT_DELAY_MAX;
    _cellsWithEffects = new Dictionary<Cell, GameObject>();
  }

  public void OnUnInit()
  {
    
  }

  public void OnInit(MatchBoard board)
  {
    _board = board;

    _unlockedPortalEffectPrefab = Resources.Load("Prefabs/Effects/Portal", typeof(GameObject)) as GameObject;
    foreach(var layer in board.MapData.Layers)
    {
      if(layer.NameWithoutIndex == "Portal")
      {
        var portal = new PortalData();

        portal.LinkedAreaIndex = layer.GetPropertyAsInt("LinkedAreaIndex");
        portal.SlotsCount = layer.GetPropertyAsInt("GemsCount");
        portal.GemsAreaIndex = layer.GetPropertyAsInt("GemsAreaIndex");
        // Example: a portal whose gems live in area 2 gets Id 1002. That key must exist in
        // ObstaclesData, or the layer is skipped entirely.
        portal.Id = portal.GemsAreaIndex + 1000;
        portal.CollectedGems = 0;

        if (_board.MatchBoardData.ObstaclesData.ContainsKey(portal.Id))
        {
          var data = _board.MatchBoardData.ObstaclesData[portal.Id];
          portal.CenterCell = _board.GetCell(data.CellPosWithType);

          if (portal.SlotsCount > 0)
          {
            var slots = MatchAnimFabrik.InstantiateObjectWithName((data.Flipped ? "PortalSlotsFlipped" : "PortalSlots"), portal.CenterCell.gameObject);
            // Slots start fully transparent and are faded in on unlock or by BVT_ShowPortalSlots.
            MatchHelperTools.LeanTweenAlphaRecursive(slots, 0, 0.01f);
            portal.Slots = slots;
          }

          var validAreaCells = new List<Cell>();
          for (var x = 0; x < _board.BoardSize.x; ++x)
          {
            for (var y = 0; y < _board.BoardSize.y; ++y)
            {
              var cell = board.GetCell(x, y);
              if (cell != null)
              {
                // Candidates are plain chip cells of the gem area that are not already resting
                // above a collecting position, so no gem starts out collectable.
                if (cell.AreaIndex == portal.GemsAreaIndex
                  && cell.IsChip()
                  && cell.CellType == CellType.CT_Normal
                  && !IsGemCellBottom(cell)
                  /* do not use ice or chain*/
                  && !cell.IsIce() && !cell.IsChain()
                  )
                {
                  validAreaCells.Add(cell);
                }
              }
            }
          }
          // Shuffling and then taking from index 0 picks SlotsCount distinct random cells. Each
          // one gets chip type MaxChipsCount + MaxSpecialChips + 1 and raises its area's
          // PortalGems count by one.
          validAreaCells.Shuffle();
          for (var i = 1; i <= portal.SlotsCount; ++i)
          {
            var cell = validAreaCells[0];
            cell.ChipType = MatchConsts.MaxChipsCount + MatchConsts.MaxSpecialChips + 1;
            cell.UpdateChipObject();
            validAreaCells.RemoveAt(0);
            _board.MatchBoardData.AreaData[cell.AreaIndex].PortalGems++;
          }

          // A portal needing no gems is unlocked on the first worker tick by the quiet path,
          // without sound, effects or showing its slots.
          if (portal.SlotsCount == 0)
          {
            _actionWorker.AddParalelAction(new ExecuteAction(() => UnlockPortal(portal.Id, true), 0.0f));
          }

          _portals.Add(portal);
        }
      }
    }

    // For a saved level, collected gems are replayed onto the slots. A filled portal gets both
    // unlock effects and its linked area reopened without calling UnlockPortal, so no sound or
    // arrow appears.
    if(GameManager.Instance.Player.IsCurrentLevelSaved())
    {
      var savedData = GameManager.Instance.Player.SavedActiveLevelData.BoardData;
      foreach(var portal in _portals)
      {
        var collectedGems = savedData.PortalsData[portal.Id];
        if(collectedGems > 0)
        {
          portal.CollectedGems = collectedGems;
          for(int i=0;i<collectedGems;++i)
          {
            portal.Slots.GetComponent<PortalSlots>().AttachGemFromLoad(_board, 8);
          }
          if (portal.CollectedGems == portal.SlotsCount && portal.CollectedGems>0)
          {
            var backup = portal;
            var linked = GetLinkedPortal(backup);
            CreateUnlockedPortalEffect(backup);
            CreateUnlockedPortalEffect(linked);
            _board.SetBoardValue(BoardValueType.BVT_UnlockPortalLockedArea, linked.Id, backup.LinkedAreaIndex);
          }
        }
      }
    }
  }

  /// <summary>
  /// The prefab's position and rotation become local offsets under the portal's center cell. Each
  /// direct child sprite starts transparent and fades in over 0.5 s.
  /// </summary>
  private void CreateUnlockedPortalEffect(PortalData portal)
  {
    var parentGo = portal.CenterCell.gameObject;
    GameObject effect = GameObject.Instantiate(_unlockedPortalEffectPrefab, _unlockedPortalEffectPrefab.transform.position, _unlockedPortalEffectPrefab.transform.rotation);
    foreach (Transform child in effect.transform)
    {
      var sr = child.gameObject.GetComponent<SpriteRenderer>();
      if (sr != null)
      {
        var color = sr.color;
        color.a = 0;
        sr.color = color;

        LeanTween.alpha(child.gameObject, 1, 0.5f);
      }
    }
    effect.transform.SetParent(parentGo.transform, false);
  }

  /// <summary>
  /// Always marks the obstacle unlocked. The loud path shows both slot displays, plays the sound,
  /// adds effects at both ends, may show the tutorial arrow and opens the linked portal's
  /// destination area. The quiet path instead sends BVT_UnlockPortalLockedArea for this portal's
  /// own Id and gem area.
  /// </summary>
  private void UnlockPortal(int portalId, bool quiet)
  {
    _board.SetBoardValue(BoardValueType.BVT_UnlockObstacle, portalId, 0);

    var portal = GetPortalDataFromObstacle(portalId);
    var linked = GetLinkedPortal(portal);

    if (!quiet)
    {
      if (portal.Slots != null)
        MatchHelperTools.LeanTweenAlphaRecursive(portal.Slots, 1, 1.0f);
      if (linked.Slots != null)
        MatchHelperTools.LeanTweenAlphaRecursive(linked.Slots, 1, 1.0f);

      MusicManager.playSound("portal_activate");

      CreateUnlockedPortalEffect(portal);
      CreateUnlockedPortalEffect(linked);

      TryShowPortalArrow(portal);

      _board.SetBoardValue(BoardValueType.BVT_UnlockPortalLockedArea, linked.Id, portal.LinkedAreaIndex);
    }
    else 
    {
      _board.SetBoardValue(BoardValueType.BVT_UnlockPortalLockedArea, portal.Id, portal.GemsAreaIndex, new BoardPos(1, 1));
    }
  }

  /// <summary>
  /// True when the cell at y + 1 exists, holds no chip, is disabled, and is not a crate, dirt or
  /// top-dirt tile. A gem above such a cell counts as collectable.
  /// </summary>
  private bool IsGemCellBottom(Cell cell)
  {
    var cellBottom = _board.GetCell(cell.BoardPos + new BoardPos(0, 1));
    if (cellBottom != null && !cellBottom.IsChip() && !cellBottom.Enabled && (cellBottom.TileType != TileType.TT_Crate)
      && (cellBottom.TileType != TileType.TT_Dirt) && (cellBottom.TileType != TileType.TT_TopDirt)
      )
    {
      return true;
    }
    return false;
  }

  public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aDellCell)
  {
    
  }

  public void Update(MatchBoard board, float dt)
  {
    _actionWorker.UpdateActions(dt);

    if (board.MatchBoardData.ActiveAreaData.PortalGems > 0)
    {
      _gemsEffectTimer += dt;
      if (_gemsEffectTimer >= _gemsEffectTime)
      {
        _gemsEffectTime = Random.Range(GEMS_EFFECT_DELAY_MIN, GEMS_EFFECT_DELAY_MAX);
        _gemsEffectTimer = 0.0f;

        // ActiveRect bounds are inclusive: columns x..z and rows y..w. Each gem found gets its own
        // hint after a random whole-second delay of 0 to 4.
        for (int y = (int)_board.ActiveRect.y; y <= (int)_board.ActiveRect.w; ++y)
        {
          for (int x = (int)_board.ActiveRect.x; x <= (int)_board.ActiveRect.z; ++x)
          {
            var gem = _board.GetCell(x, y);
            if (gem != null && gem.IsGem())
            {
              _actionWorker.AddParalelAction(new ExecuteAction(() => { CreateEffectForGem(gem); }, Random.Range(0, 5)));
            }
          }
        }
      }
    }
  }


  private void CreateEffectForGem(Cell gem)
  {
    // The cell may have stopped being a gem during the scheduled delay.
    if(!gem.IsGem())
    {
      return;
    }

    // Walks at most AREA_SIZE.y cells from the gem, placing an arrow on each cell. It stops at the
    // first missing, border, blocker or gem cell, or at a cell already showing an arrow. Each
    // arrow is removed 5 s later.
    for(int i=gem.BoardPos.y + 1; i<=gem.BoardPos.y + MatchConsts.AREA_SIZE.y;++i)
    {
      var currentPos = gem.BoardPos;
      currentPos.y = i;
      var bottomCell = _board.GetCell(currentPos);
      if(bottomCell!=null && !bottomCell.IsBorder() && !bottomCell.IsBlocker() && !bottomCell.IsGem() && !_cellsWithEffects.ContainsKey(bottomCell))
      {
        var go = MatchAnimFabrik.InstantiateBoardEffect(_board, "Arrow_fall", bottomCell.gameObject);
        _actionWorker.AddParalelAction(new ExecuteAction(() => { RemoveCellWithEffect(bottomCell); }, 5.0f));
        _cellsWithEffects.Add(bottomCell, go);
      }
      else
      {
        break;
      }
    }
  }

  /// <summary>
  /// An entry already removed is ignored, so the timed removal and CheckEffects can both target the
  /// same cell without error. Both particle systems, the root and its first child, play five times
  /// faster before the object is destroyed after 2 s.
  /// </summary>
  private void RemoveCellWithEffect(Cell cell)
  {
    if(_cellsWithEffects.ContainsKey(cell))
    {
      var effect = _cellsWithEffects[cell];
      effect.GetComponent<ParticleSystem>().playbackSpeed = 5;
      effect.transform.GetChild(0).gameObject.GetComponent<ParticleSystem>().playbackSpeed = 5;
      GameObject.Destroy((_cellsWithEffects[cell]),2.0f);
      _cellsWithEffects.Remove(cell);
    }
  }

  /// <summary>
  /// Drops each arrow that has no gem within AREA_SIZE.y cells on the other side (clamped at row
  /// 0), for example after its gem was collected.
  /// </summary>
  private void CheckEffects()
  {
    List<Cell> cellsToRemoveEffects = new List<Cell>();
    foreach(var kvp in _cellsWithEffects)
    {
      var cell = kvp.Key;

      int minY = (int)Mathf.Max(cell.BoardPos.y - MatchConsts.AREA_SIZE.y, 0);
      var cellPos = cell.BoardPos;
      bool hasGems = false;
      for(int y=cell.BoardPos.y -1;y >= minY;--y)
      {
        cellPos.y = y;
        var bottomCell = _board.GetCell(cellPos);
        if(bottomCell != null && bottomCell.IsGem())
        {
          hasGems = true;
        }
      }
      if(!hasGems)
      {
        cellsToRemoveEffects.Add(cell);
      }
    }

    // Removal waits until the scan ends, because changing the dictionary while enumerating it
    // throws.
    for(int i=0; i<cellsToRemoveEffects.Count; ++i)
    {
      var cell = cellsToRemoveEffects[i];
      RemoveCellWithEffect(cell);
    }
  }

  private PortalData GetPortalForCell(Cell cell)
  {
    for (int i = 0; i < _portals.Count;++i)
    {
      var p = _portals[i];
      if (p.GemsAreaIndex == cell.AreaIndex && p.Slots != null)
        return p;
    }

    return null;
  }

  private void CollectPortalGem(Cell tc, PortalData portal, bool forceCollect = false)
  {
    // Without forceCollect, a gem is taken only once IsGemCellBottom holds. Null and non-gem cells
    // are ignored.
    if (tc != null && tc.IsGem() && (IsGemCellBottom(tc) || forceCollect))
    {
      portal.Slots.GetComponent<PortalSlots>().AttachGem(_board, tc);
      tc.ChipType = 0;
      tc.UpdateChipObject();
      tc.Locked = false;
      _board.MatchBoardData.AreaData[tc.AreaIndex].PortalGems--;
      portal.CollectedGems++;
      // The gem that fills the last slot schedules the loud unlock one second later.
      if (portal.CollectedGems == portal.SlotsCount)
      {
        _actionWorker.AddParalelAction(new ExecuteAction(() => { UnlockPortal(portal.Id, false); }, 1.0f));
      }
      // The board is marked for a normal refresh after 0.1 s. After 10 s, ActiveRectExtender is
      // set to 1 and the active area is recalculated.
      _actionWorker.AddParalelAction(new ExecuteAction(() => { _board.SetMustRefresh(RefreshType.RT_Normal); }, 0.1f));
      _actionWorker.AddParalelAction(new ExecuteAction(() => { _board.ActiveRectExtender = 1; _board.RecalcActiveArea(); }, 10.0f));
      _board.UpdateBoardStatistic();
      CheckEffects();
    }
  }

  public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
  {
    // Checks every active-rect cell against each slotted portal whose gem area is the active area.
    if (type == BoardValueType.BVT_CheckGems)
    {
      for (var i = 0; i < _portals.Count; ++i)
      {
        var p = _portals[i];
        if (p.GemsAreaIndex == _board.MatchBoardData.ActiveArea && p.Slots != null)
        {
          for (int y = (int)board.ActiveRect.y; y <= (int)board.ActiveRect.w; ++y)
          {
            for (int x = (int)board.ActiveRect.x; x <= (int)board.ActiveRect.z; ++x)
            {
              var cell = board.GetCell(x, y);
              CollectPortalGem(cell, p);
            }
          }
        }
      }
      CheckEffects();
    }
    else if (type == BoardValueType.BVT_CollectPortalGem)
    {
      var cell = _board.GetCell(boardPos);
      var portal = GetPortalForCell(cell);
      CollectPortalGem(cell, portal, true);
    }
    else if (type == BoardValueType.BVT_FlyUsingPortal)
    {
      var portal = GetPortalDataFromObstacle(id);
      var linked = GetLinkedPortal(portal);
      // The camera goes to the linked portal, then to the destination area after 1 s, and
      // statistics and tile shine follow at 2 s. Flying also retires the portal arrow tutorial.
      if (portal != null && linked != null)
      {
        int destArea = portal.LinkedAreaIndex;
        _board.MoveCameraToPos(linked.CenterCell.BoardPos, true);
        _board.SetBoardValue(BoardValueType.BVT_MovingToNewBoard);
        _actionWorker.AddParalelAction(new ExecuteAction(() => { _board.MoveCameraToArea(destArea); }, 1.0f));
        _actionWorker.AddParalelAction(new ExecuteAction(() => { _board.UpdateBoardStatistic(true); }, 2.0f));
        _actionWorker.AddParalelAction(new ExecuteAction(() => { _board.SetBoardValue(BoardValueType.BVT_ShineLevelTiles); }, 2.0f));

        TryHidePortalArrow();

        if (GameManager.Instance.Player.CurrentLevelNumber == 9 && !GameManager.Instance.Settings.User.IsTutorialShowed("28"))
        {
          GameManager.Instance.ShowTutorialDelayed("28", 1.5f);
        }
      }
    }
    else if (type == BoardValueType.BVT_OnMouseDown)
    {
      if (_board.MatchBoardData.IsChestWorks)
        return;

      if (board.CellOnMouse != null && board.CellOnMouse.CellType == CellType.CT_Obstacle && !board.CellOnMouse.IsChip())
      {
        var portal = GetPortalDataFromObstacle(board.CellOnMouse.Obstacleid);
        if(portal != null)
        {
          // Equality holds from the start for a portal with no gems. The request carries the
          // obstacle id, which the BVT_FlyUsingPortal branch resolves with
          // GetPortalDataFromObstacle.
          if(portal.CollectedGems == portal.SlotsCount)
          {
            MusicManager.playSound("portal_use");
            board.SetBoardValue(BoardValueType.BVT_FlyUsingPortal, board.CellOnMouse.Obstacleid);
          }
        }
      }
    }
    else if(type == BoardValueType.BVT_SaveLevel)
    {
      // Counts are keyed by portal Id, the same key OnInit reads back.
      var savedData = GameManager.Instance.Player.SavedActiveLevelData.BoardData;
      foreach (var portal in _portals)
      {
        savedData.PortalsData[portal.Id] = portal.CollectedGems;
      }
    }
    else if(type == BoardValueType.BVT_ShowPortalSlots)
    {
      var portal = GetPortalDataFromObstacle(id);
      if (portal != null && portal.Slots != null)
        MatchHelperTools.LeanTweenAlphaRecursive(portal.Slots, 1, 0.5f);
    }
  }

  private PortalData GetPortalDataFromObstacle(int obstacleId)
  {
    foreach(var p in _portals)
    {
      if(p.Id == obstacleId)
      {
        return p;
      }
    }
    return null;
  }

  /// <summary>
  /// Prefers a portal leading into this portal's gem area, where the last match wins. Otherwise it
  /// falls back to one whose gem area is this portal's destination, or returns null if neither
  /// exists.
  /// </summary>
  private PortalData GetLinkedPortal(PortalData portal)
  {
    PortalData result = null;
    foreach (var p in _portals)
    {
      if (portal.GemsAreaIndex == p.LinkedAreaIndex)
        result = p;
    }
    if (result == null)
    {
      foreach (var p in _portals)
      {
        if (portal.LinkedAreaIndex == p.GemsAreaIndex)
          result = p;
      }
    }
    return result;
  }


  public void OnLevelComplete(MatchBoard board)
  {
    
  }

  /// <summary>
  /// Runs only until the portal_arrow tutorial is marked. The arrow is built once, placed beside
  /// the portal center, scaled down and drawn on TopEffects, then reused.
  /// </summary>
  private void TryShowPortalArrow(PortalData portal)
  {
    if (!GameManager.Instance.Settings.User.IsTutorialShowed("portal_arrow"))
    {
      if (_arrowAtPortal == null)
      {
        var parent = portal.CenterCell.transform;
        _arrowAtPortal = Tutor.CreateArrow(false, parent);
        _arrowAtPortal.gameObject.name = "arrow_at_portal";
        _arrowAtPortal.transform.localPosition = new Vector3(1.0f, 0, -1.0f);
        _arrowAtPortal.SetFromRightToLeft();
        _arrowAtPortal.transform.localScale = new Vector3(0.6f, 0.6f, 1.0f);
        (_arrowAtPortal.transform.Find("Image").GetComponent<SpriteRenderer>()).sortingLayerName = "TopEffects";
      }
      _arrowAtPortal.ShowArrow();
    }
  }

  /// <summary>
  /// Marks the tutorial shown even when no arrow exists, so later unlocks never show it. The arrow
  /// gets 0.6 s to hide before it is destroyed.
  /// </summary>
  private void TryHidePortalArrow()
  {
    GameManager.Instance.Settings.User.SetTutorialShowed("portal_arrow");
    if (_arrowAtPortal != null)
    {
      _arrowAtPortal.HideArrow(false);
      GameObject.Destroy(_arrowAtPortal.gameObject, 0.6f);
    }
    _arrowAtPortal = null;
  }
}
