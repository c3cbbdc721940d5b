/*
 * Quest asset holding fixed quests and the parameter sets used to build random ones. Lookups
 * search the fixed list first and then the player's stored random quests, which are read through
 * the GameManager singleton. GenerateRandomGuest builds a random quest by picking distinct
 * required items and amounts, deriving a gem reward from them, and choosing a giver not already
 * used by a stored random quest.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class QuestsSO : ScriptableObject
{
    [Serializable]
    public struct QuestRequiredItem
    {
        public GameData.ItemType ItemType;
        public string ItemName;
        public int Amount;
    }

    public enum QuestType
    {
        Regular,
        Fixed,
        Random
    }

    [Serializable]
    public struct Quest
    {
        public string QuestId;
        public string Name;
        public string Giver;
        public List<QuestRequiredItem> RequiredItems;
        public GameData.ItemType RewardItem;
        public int RewardAmount;
        public string Description;
        public QuestType QuestType;
        public string DialogName;
    }

    private enum QuestGiver
    {
        Alonso,
        Coralie,
        Darrin,
        Deverell,
        Jezel,
        Jovan,
        Keeley,
        Lukas,
        Marcella,
        Sarah
    }

    /// <summary>
    /// Limits for one random quest template: how many items to ask for, the amount range for each
    /// item, the total reward range, and an optional reward per item unit.
    /// </summary>
    [Serializable]
    public struct RandomQuestParameter
    {
        public string Name;
        public string Description;
        public List<QuestRequiredItem> Req_ItemsList;
        public int Req_RequiredItemsCountMin;
        public int Req_RequiredItemsCountMax;
        public int Req_OneItemMin;
        public int Req_OnesItemMax;
        public int Rew_TotalMin;
        public int Rew_TotalMax;
        public int Rew_Multiplier;
    }

    public List<Quest> Quests;    
    public List<RandomQuestParameter> RandomizedQuestParams;

    public List<Quest> GetQuestsByType(QuestType questType)
    {
        return Quests.FindAll(q => q.QuestType == questType);
    }

    /// <summary>
    /// Searches fixed quests by Name, then stored random quests by QuestId, and finally logs a
    /// warning and returns the first fixed quest.
    /// </summary>
    public Quest GetGuest(string questName)
    {
        for (int i = 0; i < Quests.Count; i++)
        {
            if (Quests[i].Name == questName)
            {
                return Quests[i];
            }
        }

        if (Singleton<GameManager>.Instance.Player != null && 
            Singleton<GameManager>.Instance.Player.RandomQuests != null)
        {
            foreach (var r in Singleton<GameManager>.Instance.Player.RandomQuests)
            {
                if (r.Value.QuestId == questName)
                {
                    return r.Value;
                }
            }
        }

        Debug.LogWarning("QuestsData not found; " + questName);
        return Quests[0];        
    }

    /// <summary>
    /// Names that contain "random" in any letter case are matched against QuestId in the stored
    /// random quests, and a later match overwrites an earlier one. Other names try DialogName first
    /// and then Name. When nothing matches, a default Quest with a null Name is returned.
    /// </summary>
    public Quest GetQuestByDialogName(string dialogName)
    {
        Quest q = new Quest();

        if (dialogName.ToLower().Contains("random"))
        {
            foreach (var r in Singleton<GameManager>.Instance.Player.RandomQuests)
            {
                if (r.Value.QuestId == dialogName)
                {
                    q = r.Value;
                }
            }
        }
        else
        {
            q = Quests.Find(quest => quest.DialogName == dialogName);

            if (string.IsNullOrEmpty(q.Name))
            {
                q = Quests.Find(quest => quest.Name == dialogName);
            }
        }

        return q;
    }

    public Quest GenerateRandomGuest(int index)
    {
        // An out-of-range index falls back to the first template.
        RandomQuestParameter ps = index < RandomizedQuestParams.Count ? RandomizedQuestParams[index] : RandomizedQuestParams[0];

        Quest randomQuest = new Quest();
        randomQuest.Name = ps.Name;
        randomQuest.Description = ps.Description;
        randomQuest.QuestType = QuestType.Random;
        randomQuest.RequiredItems = new List<QuestRequiredItem>();        

        int calculatedRewAmount = 0;

        // QuestRequiredItem is a struct, so setting Amount below changes only the copy added to
        // the quest, never the asset's list.
        List<QuestRequiredItem> tmpItemsList = new List<QuestRequiredItem>(ps.Req_ItemsList.ToArray());
        List<int> usedItemIndexes = new List<int>();

        // The integer Random.Range excludes its upper bound, so each maximum gets +1 to make it
        // reachable.
        int requiredItemsCount = UnityEngine.Random.Range(ps.Req_RequiredItemsCountMin, ps.Req_RequiredItemsCountMax + 1);       

        for (int i = 0; i < requiredItemsCount; i++)
        {
            int itemIndex = UnityEngine.Random.Range(0, tmpItemsList.Count);
            // Indexes are drawn again until an unused one comes up, so each item appears at most
            // once.
            while (usedItemIndexes.Contains(itemIndex))
            {
                itemIndex = UnityEngine.Random.Range(0, tmpItemsList.Count);
            }

            usedItemIndexes.Add(itemIndex);
            QuestRequiredItem requiredItem = tmpItemsList[itemIndex];
            int oneItemAmount = UnityEngine.Random.Range(ps.Req_OneItemMin, ps.Req_OnesItemMax + 1);            
            requiredItem.Amount = oneItemAmount;

            // With a positive multiplier, the reward is the multiplier times the amount; for
            // example, 5 per unit with amounts 3 and 4 gives 35.
            if (ps.Rew_Multiplier > 0)
            {
                calculatedRewAmount += ps.Rew_Multiplier * oneItemAmount;
            }
            else
            {
                // Otherwise the amount's place in its range sets the reward by linear
                // interpolation. For example, amounts from 2 to 10 and rewards from 20 to 100 turn
                // amount 6 into a ratio of 0.5, then 40, and a reward of 60 for that item.
                int itemsRange = ps.Req_OnesItemMax - ps.Req_OneItemMin;
                int rewRange = ps.Rew_TotalMax - ps.Rew_TotalMin;
                float itemRatio = (requiredItem.Amount - ps.Req_OneItemMin) / (float)itemsRange;
                int roundRewCoef = (int)(rewRange * itemRatio);
                int currRew = ps.Rew_TotalMin + roundRewCoef;

                calculatedRewAmount += currRew;
            }

            randomQuest.RequiredItems.Add(requiredItem);
        }

        randomQuest.RewardItem = GameData.ItemType.Gem;

        // Per-item rewards are summed, so two items can pass Rew_TotalMax; the clamp keeps the
        // total inside the template's range.
        randomQuest.RewardAmount = Mathf.Clamp(calculatedRewAmount, ps.Rew_TotalMin, ps.Rew_TotalMax);

        // Draws one of the ten QuestGiver values and redraws while a stored random quest already
        // uses that giver.
        QuestGiver giver = (QuestGiver)UnityEngine.Random.Range(0, 10);

        while (GiverAlreadyUsed(giver))
        {
            giver = (QuestGiver)UnityEngine.Random.Range(0, 10);
        }

        randomQuest.Giver = giver.ToString();

        return randomQuest;
    }

    private bool GiverAlreadyUsed(QuestGiver giver)
    {
        if (Singleton<GameManager>.Instance != null &&
            Singleton<GameManager>.Instance.Player.RandomQuests != null)
        {
            foreach (var r in Singleton<GameManager>.Instance.Player.RandomQuests)
            {
                if (r.Value.Giver == giver.ToString())
                {
                    return true;
                }
            }
        }

        return false;
    }
}
