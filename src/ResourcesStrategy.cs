/*
 * Turns cleared chips into level resources. OnMatch counts the cleared chips of each type and
 * gives resources for matches of three or more and for chips destroyed by bombs or power-ups. It
 * also turns shields into royal commendations once they pass a threshold. ReceiveResource, also
 * reached through OnSetValue with BVT_ReceiveResource, applies the double-resource timer, fills
 * power-up meters, adds to the saved level tally and raises the collected event. OnInit subscribes
 * the double-resource handler and OnUnInit unsubscribes it.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class ResourcesStrategy : IBoardStrategy
{
    private MatchBoard _board;
    private List<GameData.PowerUpType> availablePowerUps;

    public ResourcesStrategy()
    {}

    public void OnUnInit()
    {
        EventManager.OnDoubleResourceEvent -= OnDoubleResourceEvent;
    }

    public void OnInit(MatchBoard board)
    {
        _board = board;
        availablePowerUps = new List<GameData.PowerUpType>();

        // Starts at index 1, skipping the first enum value, and keeps the power-ups whose state is
        // at least 1.
        for (int i = 1; i < Enum.GetValues(typeof(GameData.PowerUpType)).Length; i++)
        {
            GameData.PowerUpType pt = (GameData.PowerUpType)Enum.GetValues(typeof(GameData.PowerUpType)).GetValue(i);

            if (GameManager.Instance.Player.PowerUpsState[pt] >= 1 && pt != GameData.PowerUpType.None)
            {
                availablePowerUps.Add(pt);
            }
        }
        EventManager.OnDoubleResourceEvent += OnDoubleResourceEvent;
    }

    public void CreateResourceEffect(Vector3 pos, int chipType)
    {
        pos = _board.ConvertPositionFromLocalToScreenSpace(pos);
        EventData eData = new EventData("OnShowAddResourceEffect");
        eData.Data["x"] = pos.x;
        eData.Data["y"] = pos.y;
        eData.Data["type"] = chipType;
        GameManager.Instance.EventManager.CallOnShowAddResourceEffect(eData);
    }

    public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aDellCell)
    {
        UserData userData = GameManager.Instance.Player;

        // Per-type lists of normally matched chips, used only for the pickup effects at the end.
        Dictionary<int, List<Cell>> effectCells = new Dictionary<int, List<Cell>>();

        Dictionary<int, int> chipCountPerType = new Dictionary<int, int>();
        chipCountPerType.Add(0, 0);
        chipCountPerType.Add(1, 0);
        chipCountPerType.Add(2, 0);
        chipCountPerType.Add(3, 0);
        chipCountPerType.Add(4, 0);

        // Indexes 0 to 4 match the chip types after the shift by one below.
        int[] destroyedWithBombsOrPowerUpsCount = new int[5];

        foreach (Cell cell in aDellCell)
        {
            if (cell.IsChip())
            {
                int chipType = cell.ChipType - 1;//down by 1 because of chip resources count from 0 instead of 1
                // Chips with a type above 5 get no resources but are still reported to the daily
                // quest.
                if (chipType < 5)
                {
                    if (!cell.DestroyedWithBombOrPowerup)
                    {
                        chipCountPerType[chipType]++;
                        if (!effectCells.ContainsKey(chipType))
                        {
                            effectCells[chipType] = new List<Cell>();
                        }
                        effectCells[chipType].Add(cell);
                    }
                    else                    
                    {
                        destroyedWithBombsOrPowerUpsCount[chipType]++;
                    }
                }
                DailyQuestManager.OnMatch(cell.ChipType);
            }
        }

        // For each type, count = bomb or power-up kills + (matched - 2) when at least 3 were
        // matched; e.g. 5 matched and 1 bombed give 1 + 3 = 4, while 2 matched alone give nothing.
        // ChipUpgrades then adds a flat bonus.
        for (int i = 0; i < 5; i++)
        {
            int count = destroyedWithBombsOrPowerUpsCount[i];
            if (chipCountPerType[i] >= 3)
            {
                count += chipCountPerType[i] - 2;
            }
            if (count > 0)
            {
                // After receiving type 4, the shield total is checked against the commendation
                // threshold.
                if (i==4)
                {
                    ReceiveResource(board, (ResourceType)i, count + userData.ChipUpgrades[i]);
                    float shieldCount = userData.MatchBoardData.CollectedResources[ResourceType.Shield];
                    if (shieldCount >= MapConsts.SHIELDS_FOR_ROYAL_COMMENDATION)
                    {
                        MusicManager.playSound("notification chime");
                        // Whole multiples of the threshold become commendations and the remainder
                        // stays; e.g. a threshold of 10 with 23 shields gives 2 and leaves 3.
                        float remainder = shieldCount % MapConsts.SHIELDS_FOR_ROYAL_COMMENDATION;
                        float toGive = (shieldCount - remainder) / MapConsts.SHIELDS_FOR_ROYAL_COMMENDATION;
                        userData.RoyalCommendation += toGive;
                        shieldCount = remainder;
                        userData.MatchBoardData.CollectedResources[ResourceType.Shield] = shieldCount;

                        Vector3 point = new Vector3(0f, 0f, 0f);
                        int num = 0;
                        // The animation point is the average position of all type-4 chips in this
                        // clear, bomb kills included; with none it stays at the origin.
                        foreach (Cell cell in aDellCell)
                        {
                            if (cell.IsChip())
                            {
                                int chipType = cell.ChipType - 1;
                                if (chipType == 4)
                                {
                                    point.x += cell.transform.position.x;
                                    point.y += cell.transform.position.y;
                                    ++num;
                                }
                            }
                        }
                        if (num > 0)
                        {
                            point.x /= num;
                            point.y /= num;
                        }
                        point = _board.ConvertPositionFromLocalToScreenSpace(point);
                        EventData eData = new EventData("OnNeedPlusCommedationAnimEvent");
                        eData.Data["x"] = (int)point.x;
                        eData.Data["y"] = (int)point.y;
                        eData.Data["useOffset"] = false;
                        GameManager.Instance.EventManager.CallOnNeedPlusCommedationAnimEvent(eData);
                    }
                }
                else
                {
                    ReceiveResource(board, (ResourceType)i, count + userData.ChipUpgrades[i]);
                }
            }
        }

        // One effect per normally matched chip, passing the original 1-based ChipType.
        foreach (KeyValuePair<int, List<Cell>> gr in effectCells)
        {
            foreach (Cell cell in gr.Value)
            {
                CreateResourceEffect(cell.transform.position, cell.ChipType);
            }
        }
    }
    private void ReceiveResource(MatchBoard board, ResourceType rt, float _count)
    {
        // The count may be doubled here before any other use.
        float count = CheckRewardedMultiplier(_count, rt);
        for (int i = Consts.ONE; i < Enum.GetValues(typeof(GameData.PowerUpType)).Length; i++)
        {
            GameData.PowerUpType pt = (GameData.PowerUpType)Enum.GetValues(typeof(GameData.PowerUpType)).GetValue(i);
            if (GameManager.Instance.Player.PowerUpsState[pt] >= 1 && pt != GameData.PowerUpType.None)
            {
                float meterValue = 0f;
                float speed = 0.125f;

                // Only Powerup resources fill meters, by count / capacity (5 against a capacity of
                // 20 adds 0.25); other types add zero, and every owned meter is clamped at 1.
                if (rt == ResourceType.Powerup)
                {
                    meterValue = count / GameManager.Instance.GameData.XMLPowerUpData[pt].Capacity;
                }

                GameManager.Instance.Player.PowerUpMeter[pt] += meterValue;
                GameManager.Instance.Player.PowerUpMeter[pt] = Mathf.Min(1, GameManager.Instance.Player.PowerUpMeter[pt]);
            }
        }
        GameManager.Instance.EventManager.CallOnRepaintPowerUpsMeter(null);

        float amount = 0f;
        // The saved level tally; SaveLoadStrategy adds it to the player's bank when the level is
        // saved.
        GameManager.Instance.Player.SavedActiveLevelData.BoardData.CollectedResources[rt] += count;//update collected resources for SAVE purposes

        // Wood counts toward a one-time analytics event at 500; setting the log flag stops any
        // further counting.
        if (!GameManager.Instance.Player.WoodCollectedLog && rt == ResourceType.Wood)//analytics code
        {
            GameManager.Instance.Player.WoodCollected += (int)count;
            if (GameManager.Instance.Player.WoodCollected >= 500)
            {
                MelvedexAnalyticsWrapper.Enhance_500_Wood();
                GameManager.Instance.Player.WoodCollectedLog = true;
            }
        }
        // For gold, stone and wood the shown amount includes the banked total; other types show
        // only this level's tally.
        if (rt == ResourceType.Wood || rt == ResourceType.Stone || rt == ResourceType.Gold)
        {
            amount = GameManager.Instance.Player.SavedActiveLevelData.BoardData.CollectedResources[rt] + GameManager.Instance.Player.Resources[rt];
            DailyQuestManager.OnCollectResource(rt, (int)count);
        }
        else
        {
            amount = GameManager.Instance.Player.SavedActiveLevelData.BoardData.CollectedResources[rt];
        }

        EventData data = new EventData("OnResourceCollectedEvent");
        data.Data["type"] = (int)rt;
        data.Data["amount"] = (int)amount;
        data.Data["count"] = (int)count;
        GameManager.Instance.EventManager.CallOnResourceCollectedEvent(data);
    }

    public void Update(MatchBoard board, float dt)
    {
    }

    public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
    {
        if (type == BoardValueType.BVT_ReceiveResource)
        {
            // The value is cast to int, so any fraction is dropped.
            ReceiveResource(board, (ResourceType)id, (int)value);
        }
        else if (type == BoardValueType.BVT_SaveLevel)
        {
        }
    }

    public void OnLevelComplete(MatchBoard board)
    {
    }

    private void OnDoubleResourceEvent(EventData e)
    {
        if (e.Data.ContainsKey("wood") || e.Data.ContainsKey("stone") || e.Data.ContainsKey("gold"))
        {
        }
    }
    /// <summary>
    /// Doubles the count only while the timer flag is set and its resource type matches; with no
    /// MatchBoardData the count is returned unchanged.
    /// </summary>
    private float CheckRewardedMultiplier(float count, ResourceType resourceType)
    {
        float _count = count;
        if (GameManager.Instance.Player.MatchBoardData != null && GameManager.Instance.Player.MatchBoardData.doubleResouceTimerData.isPowerUpRefillTimer)
        {
            if (resourceType == GameManager.Instance.Player.MatchBoardData.doubleResouceTimerData.resourceType)
                _count *= 2;
        }

        return _count;
    }

}
