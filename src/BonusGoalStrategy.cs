/*
 * Keeps the level's goals. The bonus goal comes from the map property BonusGoal: a BonusGoalNames
 * name, where a "_X" name takes its count after an underscore or a colon ("Sequences_4",
 * "Resource_X:150"); a missing or unknown name is Empty. OnInit sets board.BonusGoalText (the
 * banner and the super map show it), turns on the explored-map check for ExploreMap and tells the
 * docks that track a goal themselves (OnSendBonusGoal). It is the listener of OnBonusGoalAchieved,
 * which tile, map, sequence and power-up code raise with a "type" (or "HiddenArea"); the goals it
 * watches itself (jumps, resources, big cascades, all hidden items) are raised the same way. The
 * first report of the level's goal sets BadgeStatistic.BonusGoal, counts a daily quest and shows
 * the bonus-goal banner; the finish window pays for it.
 * The level goal: once the last level tile is cleared it sends BVT_AllLevelTilesCleared, which
 * brings up the finish button.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BonusGoalStrategy : IBoardStrategy
{
    private const int DEFAULT_SEQUENCES = 3;
    private const int DEFAULT_JUMPS = 1;
    private const int DEFAULT_RESOURCES = 100;
    private const float SEND_GOAL_DELAY = 0.1f;

    private MatchBoard _board;
    private ZActionWorker _worker;
    private BonusGoalNames _goal;
    private int _goalCount;
    private bool _achieved;
    private bool _levelGoalSent;

    public BonusGoalStrategy()
    {
        _worker = new ZActionWorker();
        _goal = BonusGoalNames.Empty;
        _goalCount = 0;
    }

    public void OnInit(MatchBoard board)
    {
        _board = board;
        _achieved = false;
        _levelGoalSent = false;

        ParseGoal(board.BonusGoal);
        board.BonusGoalText = MakeGoalText();
        if (_goal == BonusGoalNames.ExploreMap)
        {
            board.entiremap = true;
        }

        EventManager.OnBonusGoalAchieved += OnBonusGoalAchieved;

        // The docks reset their own state in Start, so the goal is sent a moment after the board.
        _worker.AddParalelAction(new ExecuteAction(SendGoalToDocks, SEND_GOAL_DELAY));
    }

    public void OnUnInit()
    {
        EventManager.OnBonusGoalAchieved -= OnBonusGoalAchieved;
    }

    public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aDellCell)
    {
        CheckResources();
    }

    public void Update(MatchBoard board, float dt)
    {
        _worker.UpdateActions(dt);
    }

    public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
    {
        if (_board == null)
        {
            return;
        }

        if (type == BoardValueType.BVT_TileGet)
        {
            if ((TileType)(int)value == TileType.TT_LevelTile)
            {
                CheckLevelGoal();
            }
            CheckHiddenItems();
        }
        else if (type == BoardValueType.BVT_HiddenItemFound)
        {
            CheckHiddenItems();
        }
        else if (type == BoardValueType.BVT_ReceiveResource)
        {
            CheckResources();
        }
        else if (type == BoardValueType.BVT_MovingToNewBoard)
        {
            if (_goal == BonusGoalNames.Jump_X && board.MatchBoardData.JumpUsed >= _goalCount)
            {
                RaiseAchieved("jump");
            }
        }
        else if (type == BoardValueType.BVT_CascadeWith5MatchesCreated)
        {
            RaiseAchieved("cascade5");
        }
        else if (type == BoardValueType.BVT_RestoreLevel)
        {
            // The saved statistic tells whether the goals were met before the level was left.
            _achieved = board.MatchBoardData.BadgeStatistic.BonusGoal;
            _levelGoalSent = AllLevelTilesCleared();
        }
    }

    public void OnLevelComplete(MatchBoard board)
    {
    }

    private void ParseGoal(string goal)
    {
        _goal = BonusGoalNames.Empty;
        _goalCount = 0;
        if (string.IsNullOrEmpty(goal))
        {
            return;
        }

        string name = goal.Trim();
        string count = null;
        int colon = name.IndexOf(':');
        if (colon >= 0)
        {
            count = name.Substring(colon + 1).Trim();
            name = name.Substring(0, colon).Trim();
        }

        BonusGoalNames parsed;
        int number;
        if (!Enum.TryParse(name, true, out parsed))
        {
            // "Sequences_4" is the goal Sequences_X with a count of 4.
            int underscore = name.LastIndexOf('_');
            if (underscore < 0 || !int.TryParse(name.Substring(underscore + 1), out number)
                || !Enum.TryParse(name.Substring(0, underscore) + "_X", true, out parsed))
            {
                Debug.LogWarning("BonusGoalStrategy: unknown bonus goal " + goal);
                return;
            }
            count = number.ToString();
        }

        _goal = parsed;
        if (count != null && int.TryParse(count, out number) && number > 0)
        {
            _goalCount = number;
        }
        else if (_goal == BonusGoalNames.Sequences_X)
        {
            _goalCount = DEFAULT_SEQUENCES;
        }
        else if (_goal == BonusGoalNames.Jump_X)
        {
            _goalCount = DEFAULT_JUMPS;
        }
        else if (_goal == BonusGoalNames.Resource_X)
        {
            _goalCount = DEFAULT_RESOURCES;
        }
    }

    /// <summary>
    /// The localised text "BonusGoal_" + goal name, with the count put in for "{0}".
    /// </summary>
    private string MakeGoalText()
    {
        string text = Localer.GetText("BonusGoal_" + _goal.ToString());
        if (text.Contains("{0}"))
        {
            text = string.Format(text, _goalCount);
        }
        return text;
    }

    private void SendGoalToDocks()
    {
        EventData eventData = new EventData("OnSendBonusGoal");
        if (_goal == BonusGoalNames.Sequences_X)
        {
            eventData.Data["sequences"] = true;
            eventData.Data["count"] = _goalCount;
        }
        else if (_goal == BonusGoalNames.SequencesInRow)
        {
            eventData.Data["sequencesinrow"] = true;
        }
        else if (_goal == BonusGoalNames.UseEveryPowerup)
        {
            eventData.Data["useeverypowerup"] = true;
        }
        else
        {
            return;
        }
        Singleton<GameManager>.Instance.EventManager.CallOnSendBonusGoal(eventData);
    }

    private void OnBonusGoalAchieved(EventData e)
    {
        if (e.Data.ContainsKey("HiddenArea"))
        {
            if (_goal == BonusGoalNames.FindHiddenArea && !_achieved)
            {
                SetAchieved();
            }
            ShowAnim(true);
            return;
        }

        if (!e.Data.ContainsKey("type"))
        {
            return;
        }

        BonusGoalNames reported = GoalOfType((string)e.Data["type"]);
        if (reported == _goal && _goal != BonusGoalNames.Empty && !_achieved)
        {
            SetAchieved();
            ShowAnim(false);
        }
    }

    private static BonusGoalNames GoalOfType(string type)
    {
        switch (type)
        {
            case "sandCleared": return BonusGoalNames.ClearSand;
            case "grassCleared": return BonusGoalNames.ClearGrass;
            case "dirtCleared": return BonusGoalNames.ClearDirt;
            case "entireMap": return BonusGoalNames.ExploreMap;
            case "jump": return BonusGoalNames.Jump_X;
            case "sequences": return BonusGoalNames.Sequences_X;
            case "resource": return BonusGoalNames.Resource_X;
            case "useeverypowerup": return BonusGoalNames.UseEveryPowerup;
            case "cascade5": return BonusGoalNames.Cascade5;
            case "sequencesinrow": return BonusGoalNames.SequencesInRow;
            case "allhiddenitems": return BonusGoalNames.FindAllHiddenItems;
        }
        return BonusGoalNames.Empty;
    }

    private void SetAchieved()
    {
        _achieved = true;
        _board.MatchBoardData.BadgeStatistic.BonusGoal = true;
        DailyQuestManager.OnDailyQuestEvent(DailyQuestType.Complete_X_BonusGoals, 1);
    }

    private static void ShowAnim(bool hiddenArea)
    {
        EventData eventData = new EventData("OnBonusGoalShowAnim");
        if (hiddenArea)
        {
            eventData.Data["hiddenAreaAnim"] = true;
        }
        Singleton<GameManager>.Instance.EventManager.CallOnBonusGoalShowAnim(eventData);
    }

    /// <summary>
    /// Reports a goal this strategy watches itself, as the other goals are reported.
    /// </summary>
    private void RaiseAchieved(string type)
    {
        if (_achieved || GoalOfType(type) != _goal)
        {
            return;
        }
        EventData eventData = new EventData("OnBonusGoalAchieved");
        eventData.Data["type"] = type;
        Singleton<GameManager>.Instance.EventManager.CallOnBonusGoalAchieved(eventData);
    }

    private void CheckResources()
    {
        if (_goal != BonusGoalNames.Resource_X || _achieved)
        {
            return;
        }
        var collected = Singleton<GameManager>.Instance.Player.SavedActiveLevelData.BoardData.CollectedResources;
        float total = 0f;
        foreach (ResourceType rt in new[] { ResourceType.Gold, ResourceType.Wood, ResourceType.Stone })
        {
            float amount;
            if (collected.TryGetValue(rt, out amount))
            {
                total += amount;
            }
        }
        if (total >= _goalCount)
        {
            RaiseAchieved("resource");
        }
    }

    private void CheckHiddenItems()
    {
        BadgeStatistic stat = _board.MatchBoardData.BadgeStatistic;
        if (_goal == BonusGoalNames.FindAllHiddenItems && stat.TotalItems > 0 && stat.CollectedItems >= stat.TotalItems)
        {
            RaiseAchieved("allhiddenitems");
        }
    }

    private bool AllLevelTilesCleared()
    {
        BadgeStatistic stat = _board.MatchBoardData.BadgeStatistic;
        return stat.TotalLevelTiles > 0 && stat.ClearedLevelTiles >= stat.TotalLevelTiles;
    }

    private void CheckLevelGoal()
    {
        if (_levelGoalSent || _board.MatchBoardData.LevelType == LevelType.Challenge || !AllLevelTilesCleared())
        {
            return;
        }
        _levelGoalSent = true;
        _board.SetBoardValue(BoardValueType.BVT_AllLevelTilesCleared);
    }
}
