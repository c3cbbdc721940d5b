/*
 * Records a level's outcome and reacts to the board's end-of-level values. On init it counts the
 * tiles, crates and ground pieces to clear into the board's BadgeStatistic and subscribes to the
 * static commit-resources event, which OnUnInit removes again, so the two calls must come in
 * pairs. OnSetValue handles a win once, and out of moves or no more moves, by setting the board
 * state and asking for forms. It also copies the collected statistics into the server session,
 * which SendLocalStatistic then posts. The delayed reshuffle runs on this strategy's own worker,
 * advanced from Update.
 */
using System.Collections.Generic;
using UnityEngine;

public class StatisticStrategy : IBoardStrategy
{
  private ZActionWorker _worker;
  private MatchBoard _board;
  /// <summary>
  /// Set on the first win value so that later win values do not record the win, count the level or
  /// open the window again.
  /// </summary>
  private bool _statisticWindowShowed;

  public StatisticStrategy()
  {
    _worker = new ZActionWorker();
    _statisticWindowShowed = false;
  }

  public void OnUnInit()
  {
    EventManager.OnCommitResourcesEvent -= OnCommitResourcesEvent;
  }

  public void OnInit(MatchBoard board)
  {
    // Runs before _board is assigned, so it works only on the board passed in. Counters are only
    // incremented here, never reset, so each call adds onto what the board data already holds.
    CalculateTilesToClearCount(board);
    _board = board;
    EventManager.OnCommitResourcesEvent += OnCommitResourcesEvent;
  }

  private void OnCommitResourcesEvent(EventData e)
  {
    CommitLevelResources();
  }

  public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aDellCell) { }

  public void Update(MatchBoard board, float dt)
  {
    _worker.UpdateActions(dt);
  }

  private void HidePowerupCursor()
  {
    // With a power-up active, every action on the power-up worker is broken before its cursor is
    // detached.
    if (_board.ActivePowerUp != GameData.PowerUpType.None)
    {
      foreach (ZAction action in _board.PowerUpWorker.GetAAction())
      {
        action.Break();
      }
      PowerUpsBase.DetachPowerUpCursor(_board.ActivePowerUp);
    }
  }

  public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
  {
    if (type == BoardValueType.BVT_AllLevelStuffCleared || type == BoardValueType.BVT_CaveLevelFinished || type == BoardValueType.BVT_AllChipsCleared)
    {
      if (!_statisticWindowShowed)
      {
        HidePowerupCursor();
        BindStatisticToServerStats();
        Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("iswin", "1");
        Singleton<GameManager>.Instance.Player.LastLevelWinTrigger = true;

        board.BoardState = GameBoardState.GBS_Win;
        CommitLevelResources();

        if (Singleton<GameManager>.Instance.Player.RestoreLevelNumberAfterLevelList == 0)
        {
          Singleton<GameManager>.Instance.Settings.User.LevelsCompleted++;
        }

        // The flag is set before the window opens, so a win value arriving while it opens is
        // ignored.
        _statisticWindowShowed = true;
        TryOpenLevelStatistic();
      }
    }
    // Out of moves is not guarded by the flag, so each such value marks the loss, rebinds
    // statistics and opens the out-of-time form again.
    if (type == BoardValueType.BVT_OutOfMoves)
    {
      HidePowerupCursor();

      Singleton<GameManager>.Instance.Player.LastLevelWinTrigger = false;
      Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("iswin", "-1");
      BindStatisticToServerStats();
      CommitLevelResources();

      board.BoardState = GameBoardState.GBS_Failed;
      EventData eventData = new EventData("OnOpenFormNeededEvent");
      eventData.Data["form"] = UIConsts.FORM_ID.OUT_OF_TIME_WINDOW;
      Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eventData);
    }
    if (type == BoardValueType.BVT_NoMoreMove)
    {
      HidePowerupCursor();

      // Challenge levels fail outright. Other levels pause input, show the reshuffle animation
      // form and queue board.Reshuffle on _worker with a 1-second argument, so it only happens
      // once Update advances the worker.
      if (board.MatchBoardData.LevelType == LevelType.Challenge)
      {
        board.BoardState = GameBoardState.GBS_Failed;
        EventData eventData = new EventData("OnOpenFormNeededEvent");
        eventData.Data["form"] = UIConsts.FORM_ID.NOMOVE_WINDOW;
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eventData);
      }
      else
      {
        board.PauseType = BoardPauseType.BPT_Input;
        
        EventData eventData = new EventData("OnOpenFormNeededEvent");
        eventData.Data["form"] = UIConsts.FORM_ID.RESHUFFLE_ANIMATION;
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eventData);

        _worker.AddParalelAction(new ExecuteAction(() =>
        {
          board.Reshuffle();
        }, 1f));
      }
    }

    if (type == BoardValueType.BVT_SaveLevel)
    {
      CommitLevelResources();
    }
  }

  /// <summary>
  /// A normal level's finish window is already up. A cave's or a challenge's end window has no form
  /// id: it waits, hidden, in its level's scene.
  /// </summary>
  private void TryOpenLevelStatistic()
  {
    // Board updates are stopped before any window is looked up, for every level type.
    _board.DoNotUpdate = true;

    BaseUIController window = null;
    // End windows are found under the object named UICanvas, and the true argument lets
    // GetComponentInChildren return inactive ones. A missing canvas or window, or OpenForm
    // returning false, leaves nothing shown.
    GameObject canvas = GameObject.Find("UICanvas");
    if (canvas != null && _board.MatchBoardData.LevelType == LevelType.Cave)
      window = canvas.GetComponentInChildren<CaveStatisticWindowUIController>(true);
    else if (canvas != null && _board.MatchBoardData.LevelType == LevelType.Challenge)
      window = canvas.GetComponentInChildren<ChallengeStatisticWindowController>(true);
    if (window != null && window.OpenForm(new EventData("OnOpenFormNeededEvent")))
      window.Show();

    // A normal level leads on at once; a cave or a challenge when its end window goes to the village.
    if (_board.MatchBoardData.LevelType == LevelType.Normal)
      LeadOnToNextLevel();
  }

  /// <summary>
  /// After a recorded win: the next level is offered, and the save holds it and the count.
  /// </summary>
  public static void LeadOnToNextLevel()
  {
    // Static so it can be called without a strategy instance; the finish-level event carries
    // nextlvl true, and the local save follows it.
    EventData nextLevelData = new EventData("OnFinishLevelButtonPressed");
    nextLevelData.Data["nextlvl"] = true;
    Singleton<GameManager>.Instance.EventManager.CallOnFinishLevelButtonPressed(nextLevelData);
    Singleton<GameManager>.Instance.Settings.SaveLocal();
  }

  private void CommitLevelResources()
  {

  }

  private void CalculateTilesToClearCount(MatchBoard board)
  {
    // Each cell can add to more than one counter: level tiles board-wide and in its area, ground
    // tiles, and crates. AreaIndex must be a valid index into AreaData.
    for (int i = 0; i < board.BoardSize.x; i++)
    {
      for (int j = 0; j < board.BoardSize.y; j++)
      {
        Cell cell = board.GetCell(i, j);
        if (cell != null)
        {
          if ((cell.TileType == TileType.TT_LevelTile || (cell.ContainsUnderBlockerTile && cell.UnderBlockerTileType == TileType.TT_LevelTile)))
          {
            board.MatchBoardData.BadgeStatistic.TotalLevelTiles++;
            board.MatchBoardData.AreaData[cell.AreaIndex].BadgeStatistic.TotalLevelTiles++;
          }

          // Any under-blocker tile other than a level tile counts toward GroundTilesTotal, but
          // TotalDirt, TotalSand and TotalGrass follow only the top TileType, so their sum can be
          // below the total.
          if ((cell.TileType == TileType.TT_Ground || cell.TileType == TileType.TT_Sand || cell.TileType == TileType.TT_Grass
           || (cell.ContainsUnderBlockerTile && cell.UnderBlockerTileType != TileType.TT_LevelTile)))
          {
            board.MatchBoardData.BadgeStatistic.GroundTilesTotal++;
            if (cell.TileType == TileType.TT_Ground)
            {
              board.MatchBoardData.BadgeStatistic.TotalDirt++;
            }
            else if (cell.TileType == TileType.TT_Sand)
            {
              board.MatchBoardData.BadgeStatistic.TotalSand++;
            }
            else if (cell.TileType == TileType.TT_Grass)
            {
              board.MatchBoardData.BadgeStatistic.TotalGrass++;
            }
          }

          if ((cell.TileType == TileType.TT_Crate || cell.TileType == TileType.TT_Dirt || cell.TileType == TileType.TT_TopDirt))
          {
            // A crate cell counts once and leaves through continue, so the blocker check below
            // cannot count it again.
            if (cell.CellType == CellType.CT_Crate) { board.MatchBoardData.BadgeStatistic.TotalCrates++; continue; };
          }

          // Otherwise a blocker object whose Blocker type is crate, dirt or top dirt counts as a
          // crate; the object must carry a Blocker component.
          if (cell.BlockerGameObject != null)
          {
            TileType type = cell.BlockerGameObject.GetComponent<Blocker>().BlockerType;
            if ((type == TileType.TT_Crate || type == TileType.TT_Dirt || type == TileType.TT_TopDirt)) { board.MatchBoardData.BadgeStatistic.TotalCrates++; };
          }
        }
      }
    }
  }

  public void OnLevelComplete(MatchBoard board)
  {
  }

  private void BindStatisticToServerStats()
  {
    // Reads the player's MatchBoardData rather than _board's.
    MatchBoardData boardData = Singleton<GameManager>.Instance.Player.MatchBoardData;

    // Level-tile totals add crates and ground tiles: 4 crates and 20 ground tiles give
    // ttLeveltiles 24, and collected counts are summed the same way.
    int tilesTotal = boardData.BadgeStatistic.TotalCrates;
    tilesTotal += boardData.BadgeStatistic.GroundTilesTotal;

    int tilesCollected = boardData.BadgeStatistic.ClearedCrates;
    tilesCollected += boardData.BadgeStatistic.GroundTilesCollected;

    // All values go to the session as strings and only reach the server when PostSessionToServer
    // is called, as SendLocalStatistic does.
    Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("user", Singleton<GameManager>.Instance.Player.Name);
    Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("ttLeveltiles", tilesTotal.ToString());
    Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("ctLeveltiles", tilesCollected.ToString());
    Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("ttTiles", boardData.BadgeStatistic.GroundTilesTotal.ToString());
    Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("ctTiles", boardData.BadgeStatistic.GroundTilesCollected.ToString());
    Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("ttItems", boardData.BadgeStatistic.TotalItems.ToString());
    Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("ctItems", boardData.BadgeStatistic.CollectedItems.ToString());
    Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("ttStoneItems", boardData.BadgeStatistic.ItemsInStonesTotal.ToString());
    Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("ctStoneItems", boardData.BadgeStatistic.ItemsInStonesCollected.ToString());
    Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("movesUsed", boardData.MovesUsed.ToString());
    Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("scores", boardData.Scores.StarPoints.ToString());
    // A null vein list reports 0 total veins.
    int rvTotal = boardData.ResourceVeinsData != null ? boardData.ResourceVeinsData.Count : 0;
    Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("ttRV", rvTotal.ToString());
    Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("ctRV", boardData.BadgeStatistic.ResourceVeinsDepleted.ToString());
    Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("ttTC", boardData.BadgeStatistic.TrasureChestsTotal.ToString());
    Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("ctTC", boardData.BadgeStatistic.TrasureChestsOpened.ToString());
    Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("match3", boardData.Match3.ToString());
    Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("match4", boardData.Match4.ToString());
    Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("match5", boardData.Match5.ToString());
    Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("match6", boardData.Match6.ToString());
    Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("match7", boardData.Match7.ToString());
    Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("usedPowerup", boardData.UsedPowerupsHistory.Count.ToString());
    Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("time", Singleton<GameManager>.Instance.Player.StartLevelTime.ToString());
    Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("mapExplored", boardData.BadgeStatistic.MapExplored.ToString());
    Singleton<GameManager>.Instance.ServerStatistic.SetSessionData("jumpUsed", boardData.JumpUsed.ToString());
  }

  public void SendLocalStatistic()
  {
    // Binds first so the posted session holds current counts.
    BindStatisticToServerStats();
    Singleton<GameManager>.Instance.ServerStatistic.PostSessionToServer();

  }
}
