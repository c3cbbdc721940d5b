/*
 * Shows one day of the daily rewards grid and handles claiming it. InitSlot stores the parent
 * controller and the reward, then FillSlot fills in the amounts and day number. From the reward's
 * Collected value it either greys the slot with a check mark or shows a claim button with a
 * sunburst behind it, and then assigns the icons. Clicking the button grants the first reward at
 * once and the second 0.35 seconds later through GetReward. Gems fly to the gem counter; resources
 * show a popup and raise a collected event.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
public class DailyRewardsSlot : MonoBehaviour
{
    [SerializeField] private Image Icon1;
    [SerializeField] private Image _smallIcon1;
    [SerializeField] private Image Icon2;
    [SerializeField] private Image _smallIcon2;
    [SerializeField] private Image IconCheck;
    [SerializeField] private TextMeshProUGUI txtAmount1;
    [SerializeField] private TextMeshProUGUI txtAmount2;
    [SerializeField] private TextMeshProUGUI _txtDay;

    [SerializeField] private GameObject ButtonSlot;
    /// <summary>
    /// Indexed by the integer value of the reward type, so the sprite order must follow the
    /// DailyRewardType values that rewards use.
    /// </summary>
    [SerializeField] private Sprite[] Icons;

    [SerializeField] private GameObject SunburstPrefab;

    /// <summary>
    /// These three positions are applied only when there is no second reward, to move the single
    /// icon, small icon and amount to the slot's center.
    /// </summary>
    [SerializeField] private Vector2 _centeredIconPosition;
    [SerializeField] private Vector2 _centeredSmallIconPosition;
    [SerializeField] private Vector2 _centeredAmountPosition;

    public DailyReward _dailyReward;
    private GameObject _sunburst;
    private DailyRewardWindowUIController _parentController;

    public void InitSlot(DailyRewardWindowUIController parentController, DailyReward dailyReward)
    {
        _parentController = parentController;
        _dailyReward = dailyReward;
        FillSlot();
    }

    /// <summary>
    /// Collected is read as 1 for claimed and 0 for claimable. A value of -1 also becomes claimable
    /// once DayNum is at or below the user's gameDayCount. For example, with gameDayCount 3, day 3
    /// at -1 is set to 0 in table index 2 and gets a sunburst. Day 4 at -1 stays plain with its
    /// button hidden, as does any other value.
    /// </summary>
    private void FillSlot()
    {
        txtAmount1.text = _dailyReward.Amount1.ToString();
        if (_dailyReward.RewardType2 != GameData.DailyRewardType.None)
        {
            txtAmount2.text = _dailyReward.Amount2.ToString();
            txtAmount2.enabled = true;
        }
        else
        {
            txtAmount2.enabled = false;
        }
        _txtDay.text = _dailyReward.DayNum.ToString();
        // Both are reset first, so only the branches below can turn the check or the button on.
        IconCheck.enabled = false;
        ButtonSlot.SetActive(false);
        if (_dailyReward.Collected == 1)
        {
            IconCheck.enabled = true;
            GreyOut();
        }
        else if (_dailyReward.Collected == 0)
        {
            CreateSunburst();
        }
        else if (_dailyReward.Collected == -1 && _dailyReward.DayNum <= GameManager.Instance.Settings.User.gameDayCount)
        {
            // DayNum counts from 1, so the table index is DayNum - 1.
            GameManager.Instance.Settings.User.DailyRewardsTable[_dailyReward.DayNum - 1].Collected = 0;
            CreateSunburst();
        }
        SetIcons();
    }

    private void GreyOut()
    {
        // White at half alpha keeps each graphic's own colors but draws them at half opacity.
        Color clr = new Color(1f, 1f, 1f, 0.5f);
        Icon1.color = clr;
        Icon2.color = clr;
        _smallIcon1.color = clr;
        _smallIcon2.color = clr;
        txtAmount1.color = clr;
        txtAmount2.color = clr;
        _txtDay.color = clr;
    }

    private void CreateSunburst()
    {
        ButtonSlot.SetActive(true);
        // Passing false keeps the prefab's local layout relative to the slot.
        _sunburst = Instantiate(SunburstPrefab, this.transform, false);
        _sunburst.transform.SetParent(this.transform);
        // As the first sibling, the sunburst renders behind the slot's icons and text.
        _sunburst.transform.SetAsFirstSibling();
        // After 0.2 seconds the whole slot moves last among its siblings, so it and its sunburst
        // draw over neighboring slots.
        LeanTween.delayedCall(0.2f, () =>
        {
            this.transform.SetAsLastSibling();
        });
    }

    public void ButtonSlotOnClick()
    {
        // The button is hidden before anything else, so the same slot cannot be claimed twice.
        ButtonSlot.SetActive(false);
        if (_sunburst != null)
        {
            CanvasGroup sunburstCG = _sunburst.GetComponent<CanvasGroup>();
            if (sunburstCG != null)
            {
                Helpers.FadeOutCanvasGroup(_sunburst, sunburstCG, 0.5f, false); 
            }
            // Destruction waits 1 second, which outlasts the 0.5 second fade. The sunburst is
            // destroyed even when it has no CanvasGroup.
            Destroy(_sunburst, 1f);
        }
        IconCheck.enabled = true;
        CollectDailyReward();
        GreyOut();
        GameManager.Instance.Player.DailyRewardsTable[_dailyReward.DayNum - 1].Collected = 1;
    }

    private void SetIcons()
    {
        if (_dailyReward.RewardType1 != GameData.DailyRewardType.None)
        {
            Icon1.sprite = Icons[(int)_dailyReward.RewardType1];
            _smallIcon1.sprite = Icon1.sprite;
        }
        if (_dailyReward.RewardType2 != GameData.DailyRewardType.None)
        {
            Icon2.sprite = Icons[(int)_dailyReward.RewardType2];
            _smallIcon2.sprite = Icon2.sprite;
            Icon2.enabled = true;
            _smallIcon2.enabled = true;
        }
        else
        {
            Icon2.enabled = false;
            _smallIcon2.enabled = false;
            Icon1.transform.localPosition = _centeredIconPosition;
            _smallIcon1.transform.localPosition = _centeredSmallIconPosition;
            txtAmount1.transform.localPosition = _centeredAmountPosition;
        }
    }

    private void CollectDailyReward()
    {
        GetReward(_dailyReward.RewardType1, _dailyReward.Amount1, Icon1);
        // The second grant is delayed so the two reward animations are staggered. A missing second
        // reward reaches GetReward with type None or amount 0 and only logs.
        LeanTween.delayedCall(0.35f, () =>
        {
            GetReward(_dailyReward.RewardType2, _dailyReward.Amount2, Icon2);
        });
    }

    private void GetReward(GameData.DailyRewardType rewardType, int amount, Image icon)
    {
        // Amounts of zero or below grant nothing and only log.
        if (amount > 0)
        {
            switch (rewardType)
            {
                case GameData.DailyRewardType.DRT_Gem:
                    // Gems are added through Settings.User, while the resources below go into
                    // Player.Resources and are reported to DailyQuestManager.
                    GameManager.Instance.Settings.User.AddGems(amount);
                    CollectGemAnim(icon);
                    break;
                case GameData.DailyRewardType.DRT_Gold:
                    GameManager.Instance.Player.Resources[ResourceType.Gold] += amount;
                    ShowAnimation(ResourceType.Gold, amount, icon);
                    DailyQuestManager.OnCollectResource(ResourceType.Gold, amount);
                    break;
                case GameData.DailyRewardType.DRT_Wood:
                    GameManager.Instance.Player.Resources[ResourceType.Wood] += amount;
                    ShowAnimation(ResourceType.Wood, amount, icon);
                    DailyQuestManager.OnCollectResource(ResourceType.Wood, amount);
                    break;
                case GameData.DailyRewardType.DRT_Stone:
                    GameManager.Instance.Player.Resources[ResourceType.Stone] += amount;
                    ShowAnimation(ResourceType.Stone, amount, icon);
                    DailyQuestManager.OnCollectResource(ResourceType.Stone, amount);
                    break;
                // Refill items are added with no animation and no event.
                case GameData.DailyRewardType.DRT_Refill_PowerUp:
                    GameManager.Instance.Settings.User.AddItem(GameData.ItemType.refill_powerup, amount);
                    break;
                case GameData.DailyRewardType.DRT_Refill_Timer:
                    GameManager.Instance.Settings.User.AddItem(GameData.ItemType.refill_timer, amount);
                    break;
                case GameData.DailyRewardType.None:
                    Debug.Log("Reward type is None!");
                    break;
                default:
                    Debug.Log("Unknown reward type!");
                    break;
            }
        }
        else
        {
            Debug.Log("Reward amount equal 0!");
        }
    }

    private void ShowAnimation(ResourceType resourceType, int amount, Image icon)
    {
        // The popup prefab is loaded on every call. If it is missing, the popup is skipped but the
        // event below is still sent.
        var popupPrefab = Resources.Load("Prefabs/UI/match_3_main_menu/ResourcePotPopup", typeof(GameObject)) as GameObject;
        if (popupPrefab != null)
        {
            var popup = Instantiate(popupPrefab, icon.transform, false);
            if (popup != null)
            {
                var effect = popup.GetComponent<ResourcePotPopup>();
                if (effect != null)
                {
                    effect.StartAnimation(resourceType.ToString(), amount);
                    effect.PotImage.sprite = icon.sprite;
                    effect.PotImage.preserveAspect = true;
                }
            }
        }

        var data = new EventData("OnResourceCollectedEvent");
        data.Data["type"] = resourceType;
        // The event carries the player's new total from GetItemsCount, not the amount just
        // granted.
        data.Data["amount"] = GameManager.Instance.Player.GetItemsCount(resourceType.ToString());
        GameManager.Instance.EventManager.CallOnResourceCollectedEvent(data);
    }

    private void CollectGemAnim(Image icon)
    {
        // UICanvas is found by absolute path, and both end points are converted into its local
        // space so the tween can drive localPosition directly.
        var panel = transform.root.Find("/UICanvas");
        var target = panel.Find("GemsPanel/GemIcon");
        Vector3 startPos = panel.InverseTransformPoint(icon.transform.position);
        Vector3 stopPos = panel.InverseTransformPoint(target.position);
        // A copy of the icon's object is parented to the canvas so it can fly outside the slot's
        // layout.
        GameObject gemObj = Instantiate(icon.gameObject, panel.transform, false);
        gemObj.transform.localPosition = startPos;

        float distTotal = Vector3.Distance(startPos, stopPos);
        LeanTween.value(gemObj, startPos, stopPos, UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME).setEase(UIConsts.EFFECTS_FLY_OBSTACLE_EASE)
            .setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_DELAY_TIME)
            .setOnUpdate((Vector3 val) =>
            {
                float distCur = Vector3.Distance(val, stopPos);
                gemObj.transform.localPosition = val;
                // Scale shrinks with the remaining fraction of the distance but never below 0.3.
                // With distTotal 400, a point 200 away gives 0.5, and a point 100 away gives 0.25,
                // clamped to 0.3.
                float scale = Mathf.Max(distCur / distTotal, 0.3f);
                gemObj.transform.localScale = new Vector3(scale, scale, 1f);
            })
            .setOnComplete(() =>
            {
                Destroy(gemObj);
            });
    }
}
