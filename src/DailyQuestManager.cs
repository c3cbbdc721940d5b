/*
 * Keeps the player's single daily quest on GameManager.Instance.Player. Gameplay events add
 * progress, and the two status properties check for expiry and replace an expired quest before
 * answering. The first quest is always to win 3 levels. Later quests come from a stored queue,
 * shuffled so the next quest differs in type from the one it replaces. Each quest lasts 24 hours
 * from when it is handed out and carries a randomly rolled reward. Progress counts only toward the
 * current quest's type and is capped at its required amount.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DailyQuestManager : MonoBehaviour
{
    public static bool IsDailyQuestReadyToComplete
    {
        get
        {
            // Creating an empty quest here means the checks below never see null.
            if (GameManager.Instance.Player.CurrentDailyQuest == null)
            {
                GameManager.Instance.Player.CurrentDailyQuest = new DailyQuest();
            }
            // A default-constructed quest (type 0, amount 0) counts as no quest yet; setting it to
            // None sends SetNewDailyQuest down its first-quest branch.
            if (GameManager.Instance.Player.CurrentDailyQuest.RequiredAmount == 0 
                && GameManager.Instance.Player.CurrentDailyQuest.QuestType == 0)
            {
                GameManager.Instance.Player.CurrentDailyQuest.QuestType = DailyQuestType.None;
                SetNewDailyQuest();
            }
            else
            {
                CheckDailyQuestIsValid();
            }
            // Ready means the target is reached but the quest is not yet marked completed; for
            // example, 3 of 3 wins with IsCompleted false returns true.
            return GameManager.Instance.Player.CurrentDailyQuest != null 
                && !GameManager.Instance.Player.CurrentDailyQuest.IsCompleted 
                && GameManager.Instance.Player.CurrentDailyQuest.CurrentAmount >= GameManager.Instance.Player.CurrentDailyQuest.RequiredAmount;
        }
    }

    public static bool IsDailyQuestComplete
    {
        get
        {
            CheckDailyQuestIsValid();
            return GameManager.Instance.Player.CurrentDailyQuest != null && GameManager.Instance.Player.CurrentDailyQuest.IsCompleted;
        }
    }

    public static void CheckDailyQuestIsValid()
    {
        if (GameManager.Instance.Player.CurrentDailyQuest != null)
        {
            // The stored deadline is compared against local DateTime ticks; once it has passed,
            // the quest is replaced whatever its progress.
            if (DateTime.Now.Ticks > GameManager.Instance.Player.CurrentDailyQuest.ValidToTicks)
            {
                SetNewDailyQuest();
            }
        }
    }

    public static void SetNewDailyQuest()
    {
        DailyQuest lastQuest = GameManager.Instance.Player.CurrentDailyQuest;
        // A missing, None or default-constructed quest is treated as the player's first.
        if (lastQuest == null || lastQuest.QuestType == DailyQuestType.None || (lastQuest.QuestType == 0 && lastQuest.RequiredAmount == 0))
        {
            //This is the player's first quest
            DailyQuest q = new DailyQuest();
            q.QuestType = DailyQuestType.Win_X_levels;
            q.CurrentAmount = 0;
            q.RequiredAmount = 3;
            q.Reward = GetRandomReward();
            // The deadline is 24 hours ahead in local-time ticks, matching the DateTime.Now check
            // in CheckDailyQuestIsValid.
            q.ValidToTicks = DateTime.Now.AddHours(24).Ticks;

            GameManager.Instance.Player.CurrentDailyQuest = q;
        }
        else
        {
            GameManager.Instance.Player.CurrentDailyQuest = GetDailyQuestFromQueue(lastQuest);
        }
    }

    private static DailyQuest GetDailyQuestFromQueue(DailyQuest currentDailyQuest)
    {
        if (GameManager.Instance.Player.DailyQuestsQueue == null)
        {
            GameManager.Instance.Player.DailyQuestsQueue = new List<DailyQuest>();
        }
        // The queue is refilled only after every queued quest has been handed out, so a whole
        // batch is used up before any type repeats.
        if (GameManager.Instance.Player.DailyQuestsQueue.Count == 0)
        {
            GenerateNewQueue(currentDailyQuest);
        }
        DailyQuest newQuest = GameManager.Instance.Player.DailyQuestsQueue[0];
        // The deadline is set when the quest is handed out rather than when it is generated, so
        // queued quests never expire while they wait.
        newQuest.ValidToTicks = DateTime.Now.AddHours(24).Ticks;
        GameManager.Instance.Player.DailyQuestsQueue.RemoveAt(0);
        return newQuest;
    }

    private static void GenerateNewQueue(DailyQuest currentDailyQuest)
    {
        // With n enum members, subtracting one means the loop creates quests for the integer
        // values 0 through n-2.
        var questTypesCount = Enum.GetValues(typeof(DailyQuestType)).Length-1;
        for (int i = 0; i < questTypesCount; i++)
        {
            var q = new DailyQuest();
            q.QuestType = (DailyQuestType)i;
            q.CurrentAmount = 0;
            q.RequiredAmount = GetQuestAmount(q.QuestType);
            q.Reward = GetRandomReward();

            GameManager.Instance.Player.DailyQuestsQueue.Add(q);
        }
        SharpTools.Shuffle(GameManager.Instance.Player.DailyQuestsQueue);
        // Reshuffles until the head of the queue differs in type from the quest being replaced, so
        // no type is given twice in a row across batches.
        while (GameManager.Instance.Player.DailyQuestsQueue[0].QuestType == currentDailyQuest.QuestType)
        {
            SharpTools.Shuffle(GameManager.Instance.Player.DailyQuestsQueue);
        }
    }

    /// <summary>
    /// The integer Random.Range excludes its maximum, so Range(3, 7) gives 3 to 6 and Range(500,
    /// 1251) gives 500 to 1250. A type with no case gets 0.
    /// </summary>
    private static int GetQuestAmount(DailyQuestType questType)
    {
        var amount = 0;
        switch (questType)
        {
            case DailyQuestType.Win_X_levels:
                amount = UnityEngine.Random.Range(3, 7);
                break;
            case DailyQuestType.Collect_X_Gold:
            case DailyQuestType.Collect_X_Wood:
            case DailyQuestType.Collect_X_Stone:
                amount = UnityEngine.Random.Range(500, 1251);
                break;
            case DailyQuestType.Match_X_GoldPieces:
            case DailyQuestType.Match_X_WoodPieces:
            case DailyQuestType.Match_X_StonePieces:
            case DailyQuestType.Match_X_ShiledPieces:
            case DailyQuestType.Match_X_BlueBottlePieces:
                amount = UnityEngine.Random.Range(250, 601);
                break;
            case DailyQuestType.Create_X_Match4:
                amount = UnityEngine.Random.Range(40, 86);
                break;
            case DailyQuestType.Create_X_Match5:
                amount = UnityEngine.Random.Range(25, 66);
                break;
            case DailyQuestType.SwapBombsOrAmphorasTogether_X_Times:
                amount = UnityEngine.Random.Range(8, 21);
                break;
            case DailyQuestType.Destroy_X_ExplosivesViaOtherCreatedExplosives:
                amount = UnityEngine.Random.Range(16, 31);
                break;
            case DailyQuestType.Destroy_X_Crates:
                amount = UnityEngine.Random.Range(80, 201);
                break;
            case DailyQuestType.Destroy_X_CratesWithCreatedExplosives:
                amount = UnityEngine.Random.Range(12, 26);
                break;
            case DailyQuestType.Destroy_X_CratesWithPowerUps:
                amount = UnityEngine.Random.Range(40, 66);
                break;
            case DailyQuestType.Create_X_Sequences:
                amount = UnityEngine.Random.Range(16, 31);
                break;
            case DailyQuestType.Jump_X_Times:
                amount = UnityEngine.Random.Range(10, 21);
                break;
            case DailyQuestType.Clear_X_ResourceVeins:
                amount = UnityEngine.Random.Range(6, 15);
                break;
            case DailyQuestType.Open_X_TreasureChests:
                amount = UnityEngine.Random.Range(6, 15);
                break;
            case DailyQuestType.Find_X_HiddenAreas:
                amount = UnityEngine.Random.Range(2, 5);
                break;
            case DailyQuestType.Use_X_PowerUps:
                amount = UnityEngine.Random.Range(12, 25);
                break;
            case DailyQuestType.Complete_X_Quests:
                amount = UnityEngine.Random.Range(3, 7);
                break;
            case DailyQuestType.Complete_X_BonusGoals:
                amount = UnityEngine.Random.Range(3, 7);
                break;
            default:
                break;
        }
        return amount;
    }

    private static DailyReward GetRandomReward()
    {
        var dailyReward = new DailyReward();

        // The float Range includes both ends. Values from 0 to 0.15 (about 15%) give resources,
        // values up to 0.55 (about 40%) give gems, and the remaining 45% give the last branch.
        var chance = UnityEngine.Random.Range(0f, 1f);
        if (chance >= 0 && chance <= 0.15f)
        {
            //Resources
            dailyReward.RewardType1 = (GameData.DailyRewardType)UnityEngine.Random.Range(1, 4);
            dailyReward.Amount1 = UnityEngine.Random.Range(250, 601);
        }
        else if (chance > 0.15f && chance <= 0.55f)
        {
            dailyReward.RewardType1 = GameData.DailyRewardType.DRT_Gem;
            dailyReward.Amount1 = UnityEngine.Random.Range(6, 13);
        }
        else
        {
            // Gives type value 4 or 5 with an amount of 1 or 2.
            dailyReward.RewardType1 = (GameData.DailyRewardType)UnityEngine.Random.Range(4, 6);
            dailyReward.Amount1 = UnityEngine.Random.Range(1, 3);
        }

        return dailyReward;
    }

    private static void IncreaseCurrentAmount(DailyQuestType questType, int amount)
    {
        if (GameManager.Instance.Player.CurrentDailyQuest != null
            && GameManager.Instance.Player.CurrentDailyQuest.QuestType == questType)
        {
            // The clamp keeps progress between 0 and RequiredAmount; for example, 1200 + 100
            // against a target of 1250 stores 1250.
            var newCurrentAmount = Mathf.Clamp(GameManager.Instance.Player.CurrentDailyQuest.CurrentAmount
                + amount, 0, GameManager.Instance.Player.CurrentDailyQuest.RequiredAmount);

            GameManager.Instance.Player.CurrentDailyQuest.CurrentAmount = newCurrentAmount;
        }
    }

    /// <summary>
    /// Events whose type does not match the current quest change nothing.
    /// </summary>
    public static void OnDailyQuestEvent(DailyQuestType questType, int amount)
    {
        IncreaseCurrentAmount(questType, amount);
    }

    public static void OnCollectResource(ResourceType resource, int amount)
    {
        // Only gold, stone and wood feed collect quests; any other resource is ignored.
        if (resource == ResourceType.Gold)
        {
            IncreaseCurrentAmount(DailyQuestType.Collect_X_Gold, amount);
        }
        if (resource == ResourceType.Stone)
        {
            IncreaseCurrentAmount(DailyQuestType.Collect_X_Stone, amount);
        }
        if (resource == ResourceType.Wood)
        {
            IncreaseCurrentAmount(DailyQuestType.Collect_X_Wood, amount);
        }
    }

    public static void OnMatch(int chipType)
    {
        // Chip types 1 to 5 each add one piece to their match quest; any other chip type counts
        // for nothing.
        switch (chipType)
        {
            case 1:
                IncreaseCurrentAmount(DailyQuestType.Match_X_GoldPieces, 1);
                break;
            case 2:
                IncreaseCurrentAmount(DailyQuestType.Match_X_WoodPieces, 1);
                break;
            case 3:
                IncreaseCurrentAmount(DailyQuestType.Match_X_StonePieces, 1);
                break;
            case 4:
                IncreaseCurrentAmount(DailyQuestType.Match_X_BlueBottlePieces, 1);
                break;
            case 5:
                IncreaseCurrentAmount(DailyQuestType.Match_X_ShiledPieces, 1);
                break;
            default:
                break;
        }
    }
}
