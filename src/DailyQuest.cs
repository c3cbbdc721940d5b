/*
 * One daily quest as saved with the profile: its kind, the progress towards the required amount,
 * the reward it pays, the end of its 24-hour validity (DateTime ticks) and whether it was paid.
 * It holds data only; DailyQuestManager sets, counts and renews it. A fresh one keeps QuestType 0
 * and RequiredAmount 0, which DailyQuestManager reads as "no quest yet".
 */
using System;

[Serializable]
public class DailyQuest
{
    public DailyQuestType QuestType;
    public int CurrentAmount;
    public int RequiredAmount;
    public DailyReward Reward;
    public long ValidToTicks;
    public bool IsCompleted;
}
