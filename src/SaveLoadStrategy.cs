/*
 * Saves the board into the player's SavedActiveLevelData on BVT_SaveLevel and restores it on
 * BVT_RestoreLevel, both of which arrive through OnSetValue. A save stores each cell under its
 * unique id and copies the board counters, vein capacities, opened chests and unlocked obstacles.
 * It also moves the level's gold, stone and wood into the player's bank, and a restore takes them
 * back out. After a restore, a UI update and a board refresh run 0.1 s and 0.11 s later through
 * _worker, which only advances in Update. Obstacle items are told to save or load through
 * OnObstacleItemSaveLoadEvent.
 */
using System.Collections.Generic;
using UnityEngine;
using X_UniTMX;

public class SaveLoadStrategy : IBoardStrategy
{
    private MatchBoard _board;
    private ZActionWorker _worker;
    /// <summary>
    /// Set during a restore from the saved tile counts and read by UpdateUI.
    /// </summary>
    bool _allTilesCollected;

    public SaveLoadStrategy()
    {
        _worker = new ZActionWorker();
        _allTilesCollected = false;
    }

    public void OnUnInit()
    {
        EventManager.OnCommitResourcesEvent -= OnCommitResourcesEvent;
    }

    public void OnInit(MatchBoard board)
    {
        // Subscribed here and removed in OnUnInit.
        EventManager.OnCommitResourcesEvent += OnCommitResourcesEvent;
        _board = board;
    }

    private void OnCommitResourcesEvent(EventData e)
    {
    }

    public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aDellCell)
    {
    }

    public void Update(MatchBoard board, float dt)
    {
        _worker.UpdateActions(dt);
    }

    public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
    {
		if (type == BoardValueType.BVT_SaveLevel)
        {
            // A finished level is reported as won instead of having its state saved.
            if (GameManager.Instance.Player.IsLevelFinished)
            {
                Debug.Log("OnFinishLevelButtonPressed if (GameManager.Instance.Player.IsLevelFinished) BVT_SaveLevel");
                EventData ed = new EventData("OnFinishLevelButtonPressed");
                GameManager.Instance.EventManager.CallOnFinishLevelButtonPressed(ed);
                GameManager.Instance.Player.OnWinLevel(GameManager.Instance.Player.CurrentLevelNumber.ToString(), 0, false, 0);
            }
            else
            {
                SavedLevelData levelData = GameManager.Instance.Player.SavedActiveLevelData;

                // Every existing cell writes into the entry keyed by its unique id; the entry is
                // created on the first save.
                for (int x = 0; x < _board.BoardSize.x; x++)
                {
                    for (int y = 0; y < _board.BoardSize.y; y++)
                    {
                        Cell cell = board.GetCell(x, y);
                        if (cell != null)
                        {
                            int id1 = cell.GetUniqueId();
                            if (!levelData.Cells.ContainsKey(id1))
                                levelData.Cells.Add(id1, new CellSaveData());
                            cell.Save(levelData.Cells[id1]);
                        }
                    }
                }

                MatchBoardSaveData boardSave = levelData.BoardData;

                boardSave.doubleResouceTimerData = board.MatchBoardData.doubleResouceTimerData;

                // Stores the board position under the screen centre so a restore can move the
                // camera back there.
                boardSave.BoardPosition = board.ScreenPosToBoardPos(new Vector2(Screen.width/2f, Screen.height/2f));
                boardSave.Scores = board.MatchBoardData.Scores;
                boardSave.MoveCount = board.MatchBoardData.MoveCount;
                boardSave.ExtraMoveCount = board.MatchBoardData.ExtraMoveCount;
                boardSave.MovesUsed = board.MatchBoardData.MovesUsed;
                boardSave.ActiveArea = board.MatchBoardData.ActiveArea;
                boardSave.GoldTreasureChestKeysAvailable = board.MatchBoardData.GoldTreasureChestKeysAvailable;
                boardSave.SilverTreasureChestKeysAvailable = board.MatchBoardData.SilverTreasureChestKeysAvailable;
                boardSave.BadgeStatistic = board.MatchBoardData.BadgeStatistic;
                boardSave.Match3 = board.MatchBoardData.Match3;
                boardSave.Match4 = board.MatchBoardData.Match4;
                boardSave.Match5 = board.MatchBoardData.Match5;
                boardSave.Match6 = board.MatchBoardData.Match6;
                boardSave.Match7 = board.MatchBoardData.Match7;
                boardSave.FewestMoves = board.MatchBoardData.FewestMoves;

                boardSave.visibleCellsOnMap = board.MatchBoardData.visibleCellsOnMap;

                // The level's gold, stone and wood move into the player's bank at save time; the
                // restore branch subtracts them again.
                GameManager.Instance.Player.Resources[ResourceType.Gold] += boardSave.CollectedResources[ResourceType.Gold];
                GameManager.Instance.Player.Resources[ResourceType.Stone] += boardSave.CollectedResources[ResourceType.Stone];
                GameManager.Instance.Player.Resources[ResourceType.Wood] += boardSave.CollectedResources[ResourceType.Wood];

                boardSave.AreaData = board.MatchBoardData.AreaData;
                boardSave.ActiveAreaIndex = board.MatchBoardData.ActiveArea;
                boardSave.Timer = board.MatchBoardData.Timer;
                boardSave.ButtonWatchAd = board.MatchBoardData.ButtonWatchAd;
                boardSave.ButtonResurrect = board.MatchBoardData.ButtonResurrect;
                // The lists are cleared before they are refilled, so repeated saves add no
                // duplicates.
                boardSave.OpenedTreasureChests.Clear();

                boardSave.OpenedResourceVeins.Clear();
                boardSave.OpenedObstacles.Clear();

                foreach (var chest in board.MatchBoardData.TreasureChestsData)
                {
                    if (chest.IsOpened)
                    {
                        boardSave.OpenedTreasureChests.Add(chest.Id);
                    }
                }

                // Every vein is stored with its capacity, full or not; ResourceVeinStrategy.OnInit
                // matches these back by Id.
                foreach (var vein in board.MatchBoardData.ResourceVeinsData)
                {
                    ResourceVeinSaveData item = new ResourceVeinSaveData();
                    item.Id = vein.Id;
                    item.Capacity = vein.Capacity;
                    boardSave.OpenedResourceVeins.Add(item);
                }

                foreach (var obstacle in board.MatchBoardData.ObstaclesData)
                {
                    if (obstacle.Value.Unlocked)
                    {
                        boardSave.OpenedObstacles.Add(obstacle.Value.Id);
                    }
                }

                EventData eventData = new EventData("OnObstacleItemSaveLoadEvent");
                eventData.Data["Save"] = true;
                GameManager.Instance.EventManager.CallOnObstacleItemSaveLoadEvent(eventData);
            }
        }
        else if (type == BoardValueType.BVT_RestoreLevel)
        {
            _board.MatchBoardData.RestoreLevelFromSavedState = true;

            SavedLevelData levelData = GameManager.Instance.Player.SavedActiveLevelData;

            for (int x = 0; x < _board.BoardSize.x; x++)
            {
                for (int y = 0; y < _board.BoardSize.y; y++)
                {
                    Cell cell = board.GetCell(x, y);
                    if (cell != null)
                    {
                        id = cell.GetUniqueId();
                        // A cell with no saved data gets a new empty entry and loads from it.
                        if (!levelData.Cells.ContainsKey(id))
                            levelData.Cells.Add(id, new CellSaveData());
                        cell.Load(_board, levelData.Cells[id]);
                    }
                }
            }

            MatchBoardSaveData boardSave = levelData.BoardData;
            board.MatchBoardData.Scores = boardSave.Scores;
            board.MatchBoardData.MoveCount = boardSave.MoveCount;
            board.MatchBoardData.ExtraMoveCount = boardSave.ExtraMoveCount;
            board.MatchBoardData.MovesUsed = boardSave.MovesUsed;
            board.MatchBoardData.ActiveArea = boardSave.ActiveArea;
            board.MatchBoardData.GoldTreasureChestKeysAvailable = boardSave.GoldTreasureChestKeysAvailable;
            board.MatchBoardData.SilverTreasureChestKeysAvailable = boardSave.SilverTreasureChestKeysAvailable;
            board.MatchBoardData.BadgeStatistic = boardSave.BadgeStatistic;
            // Requiring TotalLevelTiles > 0 keeps a level with no tiles from counting as complete
            // through 0 >= 0.
            _allTilesCollected = boardSave.BadgeStatistic.TotalLevelTiles > 0 && boardSave.BadgeStatistic.ClearedLevelTiles >= boardSave.BadgeStatistic.TotalLevelTiles;
            board.MatchBoardData.Match3 = boardSave.Match3;
            board.MatchBoardData.Match4 = boardSave.Match4;
            board.MatchBoardData.Match5 = boardSave.Match5;
            board.MatchBoardData.Match6 = boardSave.Match6;
            board.MatchBoardData.Match7 = boardSave.Match7;
            board.MatchBoardData.FewestMoves = boardSave.FewestMoves;

            board.MatchBoardData.CollectedResources = boardSave.CollectedResources;
            board.MatchBoardData.doubleResouceTimerData = boardSave.doubleResouceTimerData;

            // Takes the banked level gains back out; if the bank is short, the shortfall comes off
            // the level tally instead, e.g. 30 banked and 50 collected leave the bank at 0 and the
            // tally at 30.
            GameManager.Instance.Settings.User.Resources[ResourceType.Gold] -= boardSave.CollectedResources[ResourceType.Gold];
            if (GameManager.Instance.Settings.User.Resources[ResourceType.Gold] < 0)
            {
                boardSave.CollectedResources[ResourceType.Gold] += GameManager.Instance.Settings.User.Resources[ResourceType.Gold];
                GameManager.Instance.Settings.User.Resources[ResourceType.Gold] = 0;
            }
            GameManager.Instance.Settings.User.Resources[ResourceType.Stone] -= boardSave.CollectedResources[ResourceType.Stone];
            if (GameManager.Instance.Settings.User.Resources[ResourceType.Stone] < 0)
            {
                boardSave.CollectedResources[ResourceType.Stone] += GameManager.Instance.Settings.User.Resources[ResourceType.Stone];
                GameManager.Instance.Settings.User.Resources[ResourceType.Stone] = 0;
            }
            GameManager.Instance.Settings.User.Resources[ResourceType.Wood] -= boardSave.CollectedResources[ResourceType.Wood];
            if (GameManager.Instance.Settings.User.Resources[ResourceType.Wood] < 0)
            {
                boardSave.CollectedResources[ResourceType.Wood] += GameManager.Instance.Settings.User.Resources[ResourceType.Wood];
                GameManager.Instance.Settings.User.Resources[ResourceType.Wood] = 0;
            }

            board.MatchBoardData.AreaData = boardSave.AreaData;
            // ActiveArea is set a second time here from ActiveAreaIndex, and this value is the one
            // kept; a save writes both from the same value.
            board.MatchBoardData.ActiveArea = boardSave.ActiveAreaIndex;
            board.MatchBoardData.Timer = boardSave.Timer;
            board.MatchBoardData.ButtonWatchAd = boardSave.ButtonWatchAd;
            board.MatchBoardData.ButtonResurrect = boardSave.ButtonResurrect;

            board.MatchBoardData.visibleCellsOnMap = boardSave.visibleCellsOnMap;

            _board.MoveCameraToPos(boardSave.BoardPosition, false);

            EventData eData1 = new EventData("OnObstacleItemSaveLoadEvent");
            eData1.Data["Load"] = true;
            GameManager.Instance.EventManager.CallOnObstacleItemSaveLoadEvent(eData1);
            // The UI update runs at 0.1 s and the refresh at 0.11 s, so the goal and moves events
            // come first.
            _worker.AddParalelAction(new ExecuteAction(()=>
            {
                UpdateUI();
            }, 0.1f));
            _worker.AddParalelAction(new ExecuteAction(() =>
            {
                _board.SetMustRefresh(RefreshType.RT_Normal);
            }, 0.11f));
        }
    }

    /// <summary>
    /// Shows the goal popup without animation when every tile was cleared, and outside timed mode
    /// forces a refresh of the moves display.
    /// </summary>
    void UpdateUI()
    {
        if (_allTilesCollected)
        {
            EventData goalData = new EventData("OnShowGoalAchievedPopup");
            goalData.Data["ShowButtonWothoutAnim"] = true;
            GameManager.Instance.EventManager.CallOnShowGoalAchievedPopup(goalData);
        }

        if (!GameManager.Instance.Player.TimedMode)
        {
            EventData eData = new EventData("OnChangeMovesEvent");
            eData.Data.Add("force", string.Empty);
            GameManager.Instance.EventManager.CallOnChangeMovesEvent(eData);
        }
    }

    public void OnLevelComplete(MatchBoard board)
    {
    }
}
