/*
 * Sells a gem bundle at a sale price with a live countdown. OpenForm fills the buy slot from the
 * flash sale data and starts a pulsing price tween, and Update redraws the timer whenever the
 * remaining time changes. A buy click grants gems or starts a store purchase, then flies a copy of
 * the item icon to the gem counter.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class FlashSaleWindowUIController: BaseUIController
{
    #region Methods

    #region IMPLEMENTATIONS OF ABSTRACT METHODS

    /// <summary>
    /// Target scale of the pulsing new price, which OpenForm ping-pongs without end.
    /// </summary>
    Vector3 scaled = new Vector3(1.15f, 1.15f, 1.15f);
    /// <summary>
    /// Last remaining time drawn. Update compares against it to skip redundant redraws.
    /// </summary>
    TimeSpan ts;
    FlashSale slot;

    public override bool OpenForm(EventData e)
    {
        // The FlashSale slot is looked up once and reused; UpdateCount draws nothing until this
        // has run.
        if (slot == null)
        {
            slot = this.transform.Find("ButtonBuy")?.GetComponent<FlashSale>();
        }
        ShopItemData data = Singleton<GameManager>.Instance.GameData.FlashSaleData[GameData.ShopItemType.FlashSale];
        slot.NameText.text = Localer.GetText("ShopItemName" + GameData.ShopItemType.BoxOfGems);
        slot.Amount.text = data.Gem.ToString();
        slot.PriceNow.text = "$" + data.Cost;
        // A loop count of -1 ping-pongs the scale without end.
        LeanTween.cancel(slot.newPrice.gameObject);
        slot.newPrice.transform.localScale = Vector3.one;
        LeanTween.scale(slot.newPrice.gameObject, scaled, 1.0f).setEase(LeanTweenType.easeOutCubic).setLoopPingPong(-1);
        return true;
    }

    public override void Hide()
    {
        base.Hide();
    }

    #endregion IMPLEMENTATIONS OF ABSTRACT METHODS

    #region EVENTS

    private void ButtonBuyOnClick()
    {
        // With cheats enabled, the gems are added at once and the first-purchase and remove-ads
        // flags are set locally. Otherwise the store purchase runs, and the fly animation plays
        // only on a true result. In both cases the event fires and the window hides right away,
        // before any store callback.
        ShopItemData cashItemData = Singleton<GameManager>.Instance.GameData.FlashSaleData[GameData.ShopItemType.FlashSale];
        if (MatchCheats.IsCheatEnabled)
        {
            // Make unlimited IAP simulation on Editor and "Cheats enabled on iOs|Android build"
            Singleton<GameManager>.Instance.Settings.User.AddGems(cashItemData.Gem);
            CollectRewardAnim();
            // ---- First IAP logic
            if (!Singleton<GameManager>.Instance.Player.player_bought_inapp)
            {
                Singleton<GameManager>.Instance.Player.player_bought_inapp = true;

                MelvedexAnalyticsWrapper.PlayersFirstIAP();
            }
            // ------ Turn Off Adds
            if (cashItemData.RemoveAds)
            {
                Debug.Log("Adds Removed!");
                Singleton<GameManager>.Instance.Settings.User.ShowAds = false;
            }
        }
        else
        {
            if (Enhance.Purchases.IsSupported())
            {
                Singleton<MelvedexIAPManager>.Instance.OnPurchaseItem(delegate(bool result)
                {
                    if (result)
                    {
                        CollectRewardAnim();
                    }
                }, cashItemData.Id.ToString(), cashItemData);
            }
            else
            {
                Debug.Log("Enhance purchases are not supported!");
            }
        }
        EventData eventData = new EventData("OnShowFlashSale");
        Singleton<GameManager>.Instance.EventManager.CallOnShowFlashSale(eventData);
        this.Hide();
    }

    private void ButtonCloseOnClick()
    {
        this.Hide();
    }

    private void RaycastBlockerOnClick()
    {
        this.Hide();
    }

    #endregion EVENTS

    #region MAIN FUNCTIONALITY

    private void CollectRewardAnim()
    {
        GameObject obj = this.transform.root.Find("/UICanvas").gameObject;
        Transform iconGems = obj.transform.Find("GemsPanel").Find("GemIcon");
        Transform itemTransform = this.transform.Find("ButtonBuy").Find("DescriptionImage");
        
        //here get Image component by itemTransform
        Image img = itemTransform.GetComponent<Image>();
        
        // Start and end points are converted into UICanvas local space, so the tween can move the
        // icon's localPosition between them.
        Vector3 point = obj.transform.InverseTransformPoint(itemTransform.position);
        
        Image currentTreasureImage = addRewardImage(point);
        currentTreasureImage.transform.SetParent(obj.transform, false);
        currentTreasureImage.transform.localScale = Vector3.one;
        
        Vector3 stopPos = obj.transform.InverseTransformPoint(iconGems.position);
        
        float distTotal = Vector3.Distance(point, stopPos);
        
        LeanTween.value(currentTreasureImage.gameObject, point, stopPos, UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME)
            .setEase(UIConsts.EFFECTS_FLY_OBSTACLE_EASE)
            .setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_DELAY_TIME)
            .setOnUpdate((Vector3 val) =>
            {
                float distCur = Vector3.Distance(val, stopPos);
                currentTreasureImage.transform.localPosition = val;
                // Scale follows the share of distance still left, clamped at 0.3. Halfway gives
                // 0.5, and at 80 percent of the way it gives 0.3 rather than 0.2.
                float scale = Mathf.Max(distCur / distTotal, 0.3f);
                currentTreasureImage.transform.localScale = new Vector3(scale, scale, 1f);
            })
            .setOnComplete(() =>
            {
                currentTreasureImage.transform.SetParent(null);
                Destroy(currentTreasureImage.gameObject);
            });
    }

    private void Update()
    {
        // FlashSaleEndTime is compared in ticks with DateTime.Now. The text updates only when the
        // remaining seconds differ from the last drawn value.
        if (new TimeSpan(Singleton<GameManager>.Instance.Player.FlashSaleEndTime - DateTime.Now.Ticks).TotalSeconds != ts.TotalSeconds)
        {
            ts = new TimeSpan(Singleton<GameManager>.Instance.Player.FlashSaleEndTime - DateTime.Now.Ticks);
            UpdateCount(ts);
        }
    }

    private void UpdateCount(TimeSpan _ts)
    {
        if (slot!=null)
        {
            // At or past the end time the counter is blank; otherwise 1 hour, 5 minutes and 9
            // seconds shows as 1:05:09.
            slot.CounterText.text =  _ts.TotalSeconds <= 0 ? "" : string.Format("{0}:{1:00}:{2:00}", _ts.Hours, _ts.Minutes, _ts.Seconds);
        }
    }

    private Image addRewardImage(Vector3 pos)
    {
        //here we add new game object with image component
        GameObject obj = new GameObject();
        obj.name = "_iconTreasure";
        obj.transform.parent = gameObject.transform.parent;
        obj.transform.localPosition = pos;
        
        Image rewardIcon = obj.AddComponent<Image>();
        // The flying icon copies the slot's description sprite at its native size.
        rewardIcon.sprite = this.transform.Find("ButtonBuy").Find("DescriptionImage").GetComponent<Image>().sprite;
        rewardIcon.SetNativeSize();

        rewardIcon.transform.localScale = new Vector3(1f, 1f, 1f);

        //here we move in, to the hierarchy's end
        obj.transform.SetAsLastSibling();
        return rewardIcon;
    }

    #endregion MAIN FUNCTIONALITY

    #endregion Methods
}
