/*
 * Shows one day of a seven-day daily reward calendar and pays out that day's rewards when the
 * player taps it. InitSlot stores the parent controller and a DailyReward record, then FillSlot
 * resets the slot's visuals and picks a look from the record's Collected code: greyed with a check
 * mark, a collect button with a sunburst behind it, or the plain slot while the day has not
 * arrived. Tapping the button runs ButtonSlotOnClick, which greys the slot and writes Collected =
 * 1 into the player's reward table. It also calls CollectDailyReward, which hands each of up to
 * three rewards to GetReward, 0.1 seconds apart. GetReward credits gems, resources or items
 * through the GameManager singleton and starts a fly or popup animation for gems and resources.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Serializable record for one calendar day with up to three reward slots; a slot counts only when
/// its type is not None and its amount is above zero.
/// </summary>
[Serializable]
public class DailyReward
{
    /// <summary>
    /// Lists every field on one line, in the order day, each type and amount pair, then Collected.
    /// </summary>
    public override string ToString()
    {
        return string.Format("DayNum={0}, RewardType1={1}, Amount1={2}, RewardType2={3}, Amount2={4}, RewardType3={5}, Amount3={6}, Collected={7}",
            DayNum,
            RewardType1,
            Amount1,
            RewardType2,
            Amount2,
            RewardType3,
            Amount3,
            Collected);
    }

    /// <summary>
    /// One-based day; the code reads the reward tables at index DayNum - 1, so day 1 is entry 0.
    /// </summary>
    public int DayNum;
    public GameData.DailyRewardType RewardType1;
    public GameData.DailyRewardType RewardType2;
    public GameData.DailyRewardType RewardType3;
    public int Amount1;
    public int Amount2;
    public int Amount3;
    public int Collected; // 0 - ready to collect; 1 - collected; -1 - wait for timer
}

/// <summary>
/// One calendar cell; it owns its sunburst instance and edits the shared reward tables through the
/// GameManager singleton.
/// </summary>
public class DailyRewards7Slot : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _txtDay;
    [SerializeField] private Image Icon1;
    [SerializeField] private Image Icon2;
    [SerializeField] private Image Icon3;
    [SerializeField] private Image _smallIcon1;
    [SerializeField] private Image _smallIcon2;
    [SerializeField] private Image _smallIcon3;
    [SerializeField] private TextMeshProUGUI txtAmount1;
    [SerializeField] private TextMeshProUGUI txtAmount2;
    [SerializeField] private TextMeshProUGUI txtAmount3;
    [SerializeField] private Image IconCheck;
    [SerializeField] private Button ButtonSlot;
    [SerializeField] private GameObject SunburstPrefab;
    [SerializeField] private TextMeshProUGUI txtTopReward;
    /// <summary>
    /// Indexed by the integer value of GameData.DailyRewardType, so the array order must match the
    /// enum values.
    /// </summary>
    [SerializeField] private Sprite[] Icons;

    private DailyReward _dailyReward;
    /// <summary>
    /// At most one live sunburst per slot; FillSlot destroys it and CreateSunburst only makes a new
    /// one when this is null.
    /// </summary>
    private GameObject _sunburst;
    private DailyReward7WindowUIController _parentController;

    /// <summary>
    /// True only while the collect button is shown and still clickable; ButtonSlotOnClick clears
    /// both, so this turns false right after a tap.
    /// </summary>
    public bool IsReadyToCollect
    {
        get { return ButtonSlot.IsActive() && ButtonSlot.interactable; }
    }

    /// <summary>
    /// Must run before any other method here, because they all read _dailyReward.
    /// </summary>
    public void InitSlot(DailyReward7WindowUIController parentController, DailyReward dailyReward)
    {
        _parentController = parentController;
        _dailyReward = dailyReward;
        this.FillSlot();
    }

    /// <summary>
    /// Resets colour, sunburst, check mark and button before applying the state, so a slot that is
    /// filled again keeps nothing from its last fill.
    /// </summary>
    void FillSlot()
    {
        _txtDay.text = _dailyReward.DayNum.ToString();

        this.UpdateRewardsCounters();
        this.UpdateRewardIcons();

        this.RestoreColor();

        if(_sunburst != null)
        {
            Destroy(_sunburst);
            _sunburst = null;
        }
        IconCheck.enabled = false;
        ButtonSlot.gameObject.SetActive(false);

        if (_dailyReward.Collected == 1)
        {
            IconCheck.enabled = true;
            this.GreyOut();
        }
        else if (_dailyReward.Collected == 0)
        {
            this.CreateSunburst();
        }
        else if (_dailyReward.Collected == -1)
        {
            // A waiting day unlocks once the user's day count reaches it: with DayNum 3, a
            // gameDayCount of 3 marks table entry 2 ready and shows the button, while a count of 2
            // leaves the slot plain.
            if (_dailyReward.DayNum <= Singleton<GameManager>.Instance.Settings.User.gameDayCount)
            {
                Singleton<GameManager>.Instance.Settings.User.DailyRewardsTable[_dailyReward.DayNum - 1].Collected = 0;
                this.CreateSunburst();
            }
        }
    }

    void UpdateRewardsCounters()
    {
        txtAmount1.text = _dailyReward.Amount1.ToString();
        txtAmount2.text = _dailyReward.Amount2.ToString();
        txtAmount3.text = _dailyReward.Amount3.ToString();

        // The amount label shows only for a real reward type with a positive amount, so a zero
        // amount hides the label even when a type is set.
        txtAmount1.enabled = (_dailyReward.RewardType1 != GameData.DailyRewardType.None) && (_dailyReward.Amount1 > 0);
        txtAmount2.enabled = (_dailyReward.RewardType2 != GameData.DailyRewardType.None) && (_dailyReward.Amount2 > 0);
        txtAmount3.enabled = (_dailyReward.RewardType3 != GameData.DailyRewardType.None) && (_dailyReward.Amount3 > 0);
    }

    void UpdateRewardIcons()
    {
        // The small icons copy the visibility and sprite of the large ones, so both sets always
        // show the same rewards.
        Icon1.enabled = (_dailyReward.RewardType1 != GameData.DailyRewardType.None) && (_dailyReward.Amount1 > 0);
        Icon2.enabled = (_dailyReward.RewardType2 != GameData.DailyRewardType.None) && (_dailyReward.Amount2 > 0);
        Icon3.enabled = (_dailyReward.RewardType3 != GameData.DailyRewardType.None) && (_dailyReward.Amount3 > 0);

        _smallIcon1.enabled = Icon1.enabled;
        _smallIcon2.enabled = Icon2.enabled;
        _smallIcon3.enabled = Icon3.enabled;

        if (Icon1.enabled)
        {
            Icon1.sprite = Icons[(int)_dailyReward.RewardType1];
            _smallIcon1.sprite = Icon1.sprite;
        }
        if (Icon2.enabled)
        {
            Icon2.sprite = Icons[(int)_dailyReward.RewardType2];
            _smallIcon2.sprite = Icon2.sprite;
        }
        if (Icon3.enabled)
        {
            Icon3.sprite = Icons[(int)_dailyReward.RewardType3];
            _smallIcon3.sprite = Icon3.sprite;
        }
    }

    /// <summary>
    /// Keeps a white tint and halves the alpha so the art shows at half opacity; the check mark is
    /// left at full colour.
    /// </summary>
    void GreyOut()
    {
        Color color = new Color(1.0f, 1.0f, 1.0f, 0.5f);

        Icon1.color = color;
        Icon2.color = color;
        Icon3.color = color;

        _smallIcon1.color = color;
        _smallIcon2.color = color;
        _smallIcon3.color = color;

        txtAmount1.color = color;
        txtAmount2.color = color;
        txtAmount3.color = color;
        _txtDay.color = color;
    }

    /// <summary>
    /// Full opaque white, undoing GreyOut.
    /// </summary>
    void RestoreColor()
    {
        Color color = new Color(1.0f, 1.0f, 1.0f, 1.0f);

        Icon1.color = color;
        Icon2.color = color;
        Icon3.color = color;

        _smallIcon1.color = color;
        _smallIcon2.color = color;
        _smallIcon3.color = color;

        txtAmount1.color = color;
        txtAmount2.color = color;
        txtAmount3.color = color;  
        _txtDay.color = color;      
    }

    /// <summary>
    /// Shows the collect button and places the sunburst under this slot.
    /// </summary>
    void CreateSunburst()
    {
        ButtonSlot.gameObject.SetActive(true);

        if (this.txtTopReward != null)
        {
            txtTopReward.enabled = false;
        }

        if (_sunburst == null)
        {
            _sunburst = Instantiate(SunburstPrefab, transform, false);
        }
        _sunburst.transform.SetParent(transform);
        // As the first child the sunburst is drawn behind the rest of the slot's contents.
        _sunburst.transform.SetAsFirstSibling();
        // After 0.2 seconds the slot moves to the end of its parent's children, so it is drawn
        // above neighbouring slots and its sunburst is not hidden by them.
        LeanTween.delayedCall(0.2f, () =>
        {
            this.transform.SetAsLastSibling();
        });
    }

    /// <summary>
    /// Hides and disables the button first, so later taps cannot collect the same day twice.
    /// </summary>
    public void ButtonSlotOnClick()
    {
        ButtonSlot.interactable = false;
        ButtonSlot.gameObject.SetActive(false);

        if (_sunburst != null)
        {
            CanvasGroup cg = _sunburst.GetComponent<CanvasGroup>();
            if (cg != null)
            {
                // The sunburst fades out when it has a CanvasGroup and is destroyed after one
                // second either way.
                Helpers.FadeOutCanvasGroup(_sunburst, cg, 0.5f, false);
            }
            Destroy(_sunburst, 1.0f);
        }
        IconCheck.enabled = true;
        this.CollectDailyReward();
        this.GreyOut();
        Singleton<GameManager>.Instance.Player.DailyRewardsTable[_dailyReward.DayNum - 1].Collected = 1;
    }

    /// <summary>
    /// Records the current time as the player's last login, then pays each reward slot whose type
    /// is not None.
    /// </summary>
    void CollectDailyReward()
    {
        Singleton<GameManager>.Instance.Player.lastLoginDateTicks = DateTime.Now.Ticks;

        // Stagger for the reward animations: with all three slots set they start at 0, 0.1 and 0.2
        // seconds; with slot 1 None, slots 2 and 3 start at 0 and 0.1.
        float delay = 0.0f;

        if (_dailyReward.RewardType1 != GameData.DailyRewardType.None)
        {
            GetReward(_dailyReward.RewardType1, _dailyReward.Amount1, Icon1);
            delay += 0.1f;
        }
        if (_dailyReward.RewardType2 != GameData.DailyRewardType.None)
        {
            LeanTween.delayedCall(delay, () =>
            {
                GetReward(_dailyReward.RewardType2, _dailyReward.Amount2, Icon2);
            });
            delay += 0.1f;
        }
        if (_dailyReward.RewardType3 != GameData.DailyRewardType.None)
        {
            LeanTween.delayedCall(delay, () =>
            {
                GetReward(_dailyReward.RewardType3, _dailyReward.Amount3, Icon3);
            });
        }
    }

    /// <summary>
    /// Credits one reward by type; amounts of zero or less credit nothing and only log.
    /// </summary>
    void GetReward(GameData.DailyRewardType rewardType, int amount, Image icon)
    {
        if (amount > 0)
        {
            switch (rewardType)
            {
                case GameData.DailyRewardType.None:
                    {
                        Debug.Log("Reward type is None!");
                    }
                    break;
                case GameData.DailyRewardType.DRT_Gem:
                    {
                        // Gems go through the user settings and fly to the gem counter; resources
                        // below go to the player's resource table, show a popup and report to
                        // DailyQuestManager.
                        Singleton<GameManager>.Instance.Settings.User.AddGems(amount);
                        this.CollectGemAnim(icon);
                    }
                    break;
                case GameData.DailyRewardType.DRT_Gold:
                    {
                        Singleton<GameManager>.Instance.Player.Resources[ResourceType.Gold] += amount;
                        this.ShowAnimation(ResourceType.Gold, amount, icon);
                        DailyQuestManager.OnCollectResource(ResourceType.Gold, amount);
                    }
                    break;
                case GameData.DailyRewardType.DRT_Wood:
                    {
                        Singleton<GameManager>.Instance.Player.Resources[ResourceType.Wood] += amount;
                        this.ShowAnimation(ResourceType.Wood, amount, icon);
                        DailyQuestManager.OnCollectResource(ResourceType.Wood, amount);
                    }
                    break;
                case GameData.DailyRewardType.DRT_Stone:
                    {
                        Singleton<GameManager>.Instance.Player.Resources[ResourceType.Stone] += amount;
                        this.ShowAnimation(ResourceType.Stone, amount, icon);
                        DailyQuestManager.OnCollectResource(ResourceType.Stone, amount);
                    }
                    break;
                // Refill items are added to the inventory with no animation.
                case GameData.DailyRewardType.DRT_Refill_PowerUp:
                    {
                        Singleton<GameManager>.Instance.Settings.User.AddItem(GameData.ItemType.refill_powerup, amount);
                    }
                    break;
                case GameData.DailyRewardType.DRT_Refill_Timer:
                    {
                        Singleton<GameManager>.Instance.Settings.User.AddItem(GameData.ItemType.refill_timer, amount);
                    }
                    break;

                default:
                    {
                        Debug.Log("Unknown reward type!");
                    }
                    break;
            }
        }
        else
        {
            Debug.Log("Reward amount equal 0!");
        }
    }

    /// <summary>
    /// Spawns a resource popup on the reward icon, then raises the resource collected event.
    /// </summary>
    void ShowAnimation(ResourceType resourceType, int amount, Image icon)
    {
        // The prefab is loaded by path on every call; if it is missing, no popup appears, but the
        // event below is still raised.
        var resPot = Resources.Load("Prefabs/UI/match_3_main_menu/ResourcePotPopup", typeof(GameObject)) as GameObject;
        if (resPot != null)
        {
            var resPotObj = Instantiate(resPot, icon.transform, false);
            if (resPotObj != null)
            {
                var resourcePotPopup = resPotObj.GetComponent<ResourcePotPopup>();
                if (resourcePotPopup != null)
                {
                    resourcePotPopup.StartAnimation(resourceType.ToString(), amount);
                    resourcePotPopup.PotImage.sprite = icon.sprite;
                    resourcePotPopup.PotImage.preserveAspect = true;
                }
            }
        }

        EventData eventData = new EventData("OnResourceCollectedEvent");
        eventData.Data["type"] = resourceType;
        // The event carries the player's new total for the resource, not the amount just added.
        eventData.Data["amount"] = Singleton<GameManager>.Instance.Player.GetItemsCount(resourceType.ToString());
        Singleton<GameManager>.Instance.EventManager.CallOnResourceCollectedEvent(eventData);
    }

    /// <summary>
    /// Clones the reward icon under UICanvas and tweens the copy to GemsPanel/GemIcon, shrinking it
    /// on the way, then destroys it.
    /// </summary>
    void CollectGemAnim(Image icon)
    {
        Transform canvas = transform.root.Find("/UICanvas");
        Transform resSlotImg = canvas.Find("GemsPanel/GemIcon");
        // Both points are turned into the canvas's local space, so the tween moves the clone's
        // localPosition.
        Vector3 startPos = canvas.InverseTransformPoint(icon.transform.position);
        Vector3 stopPos = canvas.InverseTransformPoint(resSlotImg.position);
        var gemObj = Instantiate(icon.gameObject, canvas.transform, false);
        gemObj.transform.localPosition = startPos;

        var distTotal = Vector3.Distance(startPos, stopPos);
        LeanTween.value(gemObj, startPos, stopPos, UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME).setEase(UIConsts.EFFECTS_FLY_OBSTACLE_EASE).setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_DELAY_TIME)
            .setOnUpdate((Vector3 val) =>
            {
                var dist = Vector3.Distance(val, stopPos);
                gemObj.transform.localPosition = val;
                // Scale follows the share of the path still left, with a floor of 0.3: with 400
                // units in total, 200 left gives 0.5, and 50 left gives 0.125, which is raised to
                // 0.3.
                var scaleR = Mathf.Max(dist / distTotal, 0.3f);
                gemObj.transform.localScale = new Vector3(scaleR, scaleR, 1.0f);
            }).setOnComplete(() =>
            {
                Destroy(gemObj);
            });
    }
}
