/*
 * Runs the seven-slot daily reward window. It also shows the daily task and grants the task's
 * prize. Start normalizes the player's reward table, and Show fills the bubble text, the slots and
 * the task panel from it. OnShowed pays out a finished task with a checkmark and popup animation,
 * then uses the hours since the last login to keep the streak, offer an ad to keep it, or
 * regenerate the table. Slots get this controller through InitSlot and claim rewards through their
 * own click handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DailyReward7WindowUIController : BaseUIController
{
    public static int SLOTS_COUNT = 7;

    /// <summary>
    /// Bubble message keys are numbered from 1 up to this count. Key 1 is shown once, and the rest
    /// are picked at random.
    /// </summary>
    [SerializeField] private int _bubbleMessagesCount = 18;
    [SerializeField] private TextMeshProUGUI _bubbleMessageText;
    /// <summary>
    /// Slot i shows DailyRewardsTable[i], so the table needs at least as many entries as this list.
    /// </summary>
    [SerializeField] private List<DailyRewards7Slot> _slots;

    [Space(10)]
    [SerializeField] private TextMeshProUGUI _taskDescription;
    [SerializeField] private Slider _taskSlider;
    [SerializeField] private TextMeshProUGUI _taskProgressText;
    [SerializeField] private Image _taskRewardIcon;
    [SerializeField] private Image _taskCheckmark;

    [SerializeField] private CanvasGroup _completePopUp;
    [SerializeField] private ParticleSystem _dailyQuestParticles;
    [SerializeField] private TextMeshProUGUI _taskRewardCounter;
    /// <summary>
    /// Indexed by the integer value of DailyRewardType, so the sprite order must follow the enum
    /// order.
    /// </summary>
    [SerializeField] private List<Sprite> _rewardSprites;
    /// <summary>
    /// Resting pose of the popup once the task is done. The reward animation starts from
    /// _popUpStartPosition and ends here.
    /// </summary>
    [SerializeField] private Vector3 _popUpFixedPosition;
    private Vector3 _popUpStartPosition;

    private void Start()
    {
        NeedRescale = true;
        TryRescale();

        transform.position = -UIConsts.START_POSITION * 2;

        // Captured once, before any animation moves the popup, so every reward animation restarts
        // from the layout position.
        _popUpStartPosition = _completePopUp.transform.localPosition;

        // The table is refreshed first so the validation below normalizes the refreshed entries.
        Singleton<GameManager>.Instance.Player.RefreshDailyRewardsTable();
        ValidateDailyRewardTable();
    }

    public override bool OpenForm(EventData e)
    {
        return true;
    }

    public override void Show()
    {
        // The popup is hidden on every opening. UpdateDailyTaskInfo shows it again for an already
        // completed task, and the reward animation fades it in otherwise.
        _completePopUp.alpha = 0;

        UpdateContent();
        base.Show();
    }

    protected override void OnShowed()
    {
        base.OnShowed();

        // Elapsed time comes from tick counts of local time. For example, a last login 60 hours
        // ago gives TotalHours 60 and takes the 48–72 branch.
        TimeSpan timeSinceLastLogin = new TimeSpan(DateTime.Now.Ticks) - new TimeSpan(Singleton<GameManager>.Instance.Player.lastLoginDateTicks);
        // Pays out when the task is ready but not marked complete. Both coroutines start by
        // waiting one second, so the checkmark and popup play together after that delay.
        if (!DailyQuestManager.IsDailyQuestComplete && DailyQuestManager.IsDailyQuestReadyToComplete)
        {
            GetQuestReward();
            StartCoroutine(ShowDailyQuestRewardAnimation());
            StartCoroutine(ShowPopupAnimation());
            MusicManager.playSound("rewarding chime 28");
        }

        // Up to 48 hours nothing changes here. Above 48 and up to 72 hours the streak can be kept.
        // Above 72 hours the table is always regenerated. For example, 49 h leads to the
        // keep-streak path and 73 h to a new table.
        if (timeSinceLastLogin.TotalHours > 48 && timeSinceLastLogin.TotalHours <= 72)
        {
            //закончилась серия у игрока в рамках 48-72 часов, можно сбросить одну награду на текущей неделе
            if (_slots[0].IsReadyToCollect) //если награда за первый день еще не была собрана, то автоматом генерируем новую таблицу и даем ему первый день
            {
                Singleton<GameManager>.Instance.Player.GenerateNewDailyRewardsTable();
                UpdateSlotsInfo();
            }
            else
            {
                // A confirmation dialog is requested. Yes plays a rewarded ad, and No starts a new
                // table.
                EventData eventData = new EventData("OnOpenFormNeededEvent");
                eventData.Data["form"] = UIConsts.FORM_ID.CONFIRM_WINDOW;
                eventData.Data["type"] = "confirmation_dialog";
                eventData.Data["parameter"] = Localer.GetText("UI.DR_ResetMessage");
                eventData.Data["callbackYes"] = new UnityEngine.Events.UnityAction(() => {
                    // The callback's bool decides the outcome: a rewarded view keeps the streak,
                    // and any other result ends the same way as answering No.
                    Singleton<MelvedexAdsManager>.Instance.ShowRewardedAd(delegate (bool result) {
                        if (result) //если игрок получил награду за просмотр рекламы
                        {
                            //т.к. в прошлый раз мы пропустили день, нужно выдать в следующий доступный день на странице игроку бесплатную награду
                            foreach (DailyRewards7Slot slot in _slots)
                            {
                                if (slot.IsReadyToCollect)
                                {
                                    // Claims through the slot's normal collect path, and the break
                                    // stops after the first collectible slot, so only one reward
                                    // is given.
                                    slot.ButtonSlotOnClick();
                                    break;
                                }
                            }
                        }
                        else
                        {
                            Singleton<GameManager>.Instance.Player.GenerateNewDailyRewardsTable();
                            UpdateSlotsInfo();
                        }
                    }, 6);
                });
                eventData.Data["callbackNo"] = new UnityEngine.Events.UnityAction(() => {
                    Singleton<GameManager>.Instance.Player.GenerateNewDailyRewardsTable();
                    UpdateSlotsInfo();
                });

                Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eventData);
            }
        }
        else if (timeSinceLastLogin.TotalHours > 72)
        {
            //закончилась серия у игрока, нужно сгенерировать новую таблицу
            Singleton<GameManager>.Instance.Player.GenerateNewDailyRewardsTable();
            // Every regeneration is followed by UpdateSlotsInfo, so the open window shows the new
            // table at once.
            UpdateSlotsInfo();
        }
    }

    protected override void OnHided()
    {
        base.OnHided();

        Singleton<GameManager>.Instance.Player.TimeStop = false;
    }

    private void UpdateContent()
    {
        // The table is normalized before the slots read it.
        ValidateDailyRewardTable();
        UpdateBubbleMessage();
        UpdateSlotsInfo();
        UpdateDailyTaskInfo();
    }

    public void ButtonCloseOnClick()
    {
        Hide();
    }

    private void TitleImageOnClick()
    {
        // Cheat path: generates a new table and a new quest, then redraws everything.
        if (MatchCheats.IsCheatEnabled)
        {
            Singleton<GameManager>.Instance.Player.GenerateNewDailyRewardsTable();
            DailyQuestManager.SetNewDailyQuest();
            UpdateContent();
        }
    }

    private void ValidateDailyRewardTable()
    {
        if (Singleton<GameManager>.Instance.Player.DailyRewardsTable != null)
        {
            for(int i = 0; i < Singleton<GameManager>.Instance.Player.DailyRewardsTable.Count; i++)
            {
                var reward = Singleton<GameManager>.Instance.Player.DailyRewardsTable[i];
                // Normalizes single-reward entries by moving the first reward into the third
                // position and clearing the first and second. For example, Gold 100 with Amount2
                // and Amount3 at 0 becomes Type1 None, Amount1 0, Type2 None, Type3 Gold, Amount3
                // 100. A second pass finds Amount3 non-zero and leaves the entry alone.
                if(reward.Amount2 == 0 && reward.Amount3 == 0)
                {
                    reward.RewardType3 = reward.RewardType1;
                    reward.Amount3 = reward.Amount1;
                    reward.RewardType1 = GameData.DailyRewardType.None;
                    reward.Amount1 = 0;
                    reward.RewardType2 = GameData.DailyRewardType.None;
                    // Written back by index, so the change persists even if the element type is a
                    // value type.
                    Singleton<GameManager>.Instance.Player.DailyRewardsTable[i] = reward;
                }
            }
        }
        else
        {
            Singleton<GameManager>.Instance.Player.GenerateNewDailyRewardsTable();
        }
    }

    private void UpdateSlotsInfo()
    {
        // A null table leaves the slots unchanged.
        if (Singleton<GameManager>.Instance.Player.DailyRewardsTable != null)
        {
            for (int i = 0; i < _slots.Count; i++)
            {
                _slots[i].InitSlot(this, Singleton<GameManager>.Instance.Player.DailyRewardsTable[i]);
            }
        }
    }

    //список сообщений от Доны в верхней части окна с наградами
    private void UpdateBubbleMessage()
    {
        // The first opening shows message 1 and records it as shown. Later openings pick from 2 to
        // _bubbleMessagesCount.
        if (!Singleton<GameManager>.Instance.Player.IsTutorialShowed("UI.DR_Message1"))
        {
            _bubbleMessageText.text = Localer.GetText("UI.DR_Message1");
            Singleton<GameManager>.Instance.Player.SetTutorialShowed("UI.DR_Message1");
        }
        else
        {
            // The integer Random.Range excludes its upper bound, so with 18 the index runs from 2
            // to 18.
            var index = UnityEngine.Random.Range(2, _bubbleMessagesCount + 1);
            _bubbleMessageText.text = Localer.GetText("UI.DR_Message" + index);
        }
    }

    private void UpdateDailyTaskInfo()
    {
        var dailyQuest = Singleton<GameManager>.Instance.Player.CurrentDailyQuest;
        // A missing quest or QuestType None leaves the task panel untouched and only logs.
        if (dailyQuest != null && dailyQuest.QuestType != DailyQuestType.None)
        {
            if (dailyQuest.IsCompleted)
            {
                _taskCheckmark.enabled = true;
                _completePopUp.transform.localPosition = _popUpFixedPosition;
                // Reproduces the pose the reward animation ends in: fixed position, half scale,
                // fully visible.
                _completePopUp.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                _completePopUp.alpha = 1;
            }
            else
            {
                _taskCheckmark.enabled = false;
            }

            // The localized text for the quest type is a format string that receives the required
            // amount.
            _taskDescription.text = string.Format(Localer.GetText("UI.DR_" + dailyQuest.QuestType.ToString()), dailyQuest.RequiredAmount);
            _taskProgressText.text = string.Format("{0}/{1}", dailyQuest.CurrentAmount, dailyQuest.RequiredAmount);

            _taskRewardIcon.sprite = _rewardSprites[(int)dailyQuest.Reward.RewardType1];
            _taskRewardCounter.text = dailyQuest.Reward.Amount1.ToString();

            // Clamped so overshoot shows a full bar. For example, 3 of 5 gives 0.6, and 7 of 5
            // gives 1.4, which is clamped to 1.
            float normalizedValue = Mathf.Clamp01(dailyQuest.CurrentAmount / (float)dailyQuest.RequiredAmount);
            _taskSlider.normalizedValue = normalizedValue;
        }
        else
        {
            Debug.Log("Current daily quest is null or empty");
        }
    }

    /// <summary>
    /// Pays Amount1 of RewardType1. Gems and refill items go to Settings.User. Gold, wood and stone
    /// go to Player.Resources and are also reported to DailyQuestManager.OnCollectResource.
    /// </summary>
    private void GetQuestReward()
    {
        DailyQuest quest = Singleton<GameManager>.Instance.Player.CurrentDailyQuest;
        GameData.DailyRewardType dailyRewardType = quest.Reward.RewardType1;
        switch (dailyRewardType)
        {
            case GameData.DailyRewardType.None:
                Debug.Log("Reward type is None!");
                break;
            case GameData.DailyRewardType.DRT_Gem:
                Singleton<GameManager>.Instance.Settings.User.AddGems(quest.Reward.Amount1);
                break;
            case GameData.DailyRewardType.DRT_Gold:
                Singleton<GameManager>.Instance.Player.Resources[ResourceType.Gold] += quest.Reward.Amount1;
                DailyQuestManager.OnCollectResource(ResourceType.Gold, quest.Reward.Amount1);
                break;
            case GameData.DailyRewardType.DRT_Wood:
                Singleton<GameManager>.Instance.Player.Resources[ResourceType.Wood] += quest.Reward.Amount1;
                DailyQuestManager.OnCollectResource(ResourceType.Wood, quest.Reward.Amount1);
                break;
            case GameData.DailyRewardType.DRT_Stone:
                Singleton<GameManager>.Instance.Player.Resources[ResourceType.Stone] += quest.Reward.Amount1;
                DailyQuestManager.OnCollectResource(ResourceType.Stone, quest.Reward.Amount1);
                break;
            case GameData.DailyRewardType.DRT_Refill_PowerUp:
                Singleton<GameManager>.Instance.Settings.User.AddItem(GameData.ItemType.refill_powerup, quest.Reward.Amount1);
                break;
            case GameData.DailyRewardType.DRT_Refill_Timer:
                Singleton<GameManager>.Instance.Settings.User.AddItem(GameData.ItemType.refill_timer, quest.Reward.Amount1);
                break;
            default:
                Debug.Log("Unknown reward type!");
                break;
        }

        // Set after the switch for every reward type, including None and unknown ones.
        Singleton<GameManager>.Instance.Player.CurrentDailyQuest.IsCompleted = true;
    }

    private IEnumerator ShowDailyQuestRewardAnimation()
    {
        // WaitForSeconds counts scaled time, while the tweens below ignore time scale.
        yield return new WaitForSeconds(1);

        _taskCheckmark.fillAmount = 0;
        _taskCheckmark.enabled = true;

        // Draws the checkmark by tweening its fill from 0 to 1 over 0.3 s.
        LeanTween.value(_taskCheckmark.gameObject, 0, 1, 0.3f).setIgnoreTimeScale(true).setOnUpdate(
            delegate (float val)
            {
                _taskCheckmark.fillAmount = val;
            });
    }

    /// <summary>
    /// Sequence: wait 1 s, reset the popup, burst 100 particles. Then 0.2 s later fade in over 0.2
    /// s, and 0.15 s later rise 30 units over 1 s. After a further 1.16 s, drop to the fixed
    /// position and shrink to half scale over 0.2 s.
    /// </summary>
    private IEnumerator ShowPopupAnimation()
    {
        yield return new WaitForSeconds(1);

        _completePopUp.transform.localPosition = _popUpStartPosition;
        _completePopUp.alpha = 0;

        _dailyQuestParticles.Emit(100);

        yield return new WaitForSeconds(0.2f);
        Helpers.FadeInCanvasGroup(_completePopUp.gameObject, _completePopUp, 0.2f, true);
        yield return new WaitForSeconds(0.15f);

        LeanTween.moveLocalY(_completePopUp.gameObject, _popUpStartPosition.y + 30, 1).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInOutSine);

        yield return new WaitForSeconds(0.15f);

        yield return new WaitForSeconds(1.01f);
        LeanTween.moveLocalY(_completePopUp.gameObject, _popUpFixedPosition.y, 0.2f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInExpo);
        // Ends in the same pose that UpdateDailyTaskInfo sets for an already completed task.
        LeanTween.scale(_completePopUp.gameObject, new Vector3(0.5f, 0.5f, 0.5f), 0.2f);
        yield return new WaitForSeconds(0.21f);
    }
}
