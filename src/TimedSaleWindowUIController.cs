/*
 * Runs a flash-sale window: OpenForm fills the buy button from the event's sale item and its shop
 * entry and starts a looping price pulse. Update counts down to the item's end time each frame and
 * hides the window once it expires. Buying grants gems directly when cheats are on, otherwise it
 * requests a store purchase; a successful result plays an icon that flies to the gem panel. Hide
 * always stops the pulse first.
 */
using System;
using UnityEngine;

public class TimedSaleWindowUIController : BaseUIController
{
    /// <summary>
    /// Peak scale of the ping-pong pulse on the new price.
    /// </summary>
    Vector3 scaled = new Vector3(1.15f, 1.15f, 1.15f);
    /// <summary>
    /// Last remaining time computed by Update; when it is zero or negative the window hides.
    /// </summary>
    TimeSpan ts;
    FlashSale slot;
    GameData.TimedSaleItem item;
    ShopItemData shopItem;

    public override bool OpenForm(EventData e)
    {
        if (slot == null)
        {
            // The buy-button component is looked up once and then reused across opens.
            slot = transform.Find("ButtonBuy")?.GetComponent<FlashSale>();
        }

        item = (GameData.TimedSaleItem)e.Data["item"];
        // Gem amount and old price come from the shop entry keyed by the sale item's type, while
        // the current price comes from the sale item.
        shopItem = Singleton<GameManager>.Instance.GameData.XMLshopItemsData[item.ShopItemType];
        slot.Amount.text = shopItem.Gem.ToString();
        slot.OldPrice.text = "$" + shopItem.Cost.ToString();
        slot.PriceNow.text = "$" + item.CostNew.ToString();
        slot.SetIconAndName(shopItem.Id.ToString());

        // Cancelling and resetting the scale before starting keeps pulses from stacking on reopen;
        // a loop count of -1 repeats forever.
        LeanTween.cancel(slot.newPrice.gameObject);
        slot.newPrice.transform.localScale = Vector3.one;
        LeanTween.scale(slot.newPrice.gameObject, scaled, 1f).setEase(LeanTweenType.easeOutCubic).setLoopPingPong(-1);

        return true;
    }

    public override void Hide()
    {
        if (slot != null)
        {
            LeanTween.cancel(slot.newPrice.gameObject);
        }
        base.Hide();
    }

    void ButtonBuyOnClick()
    {
        // The cheat path adds gems at once and reports a first in-app purchase only the first
        // time.
        if (MatchCheats.IsCheatEnabled)
        {
            Singleton<GameManager>.Instance.Settings.User.AddGems(shopItem.Gem);
            CollectRewardAnim();
            if (!Singleton<GameManager>.Instance.Player.player_bought_inapp)
            {
                Singleton<GameManager>.Instance.Player.player_bought_inapp = true;
                MelvedexAnalyticsWrapper.PlayersFirstIAP();
            }
        }
        else
        {
            if (Enhance.Purchases.IsSupported())
            {
                // The flash-sale end time is cleared only on a successful result; the event and
                // Hide below run right after this request call returns, whatever the outcome.
                Singleton<MelvedexIAPManager>.Instance.OnPurchaseItem(result => {
                    if (result)
                    {
                        Singleton<GameManager>.Instance.Player.FlashSaleEndTime =0;               
                        CollectRewardAnim();

                    }
                }, item.MarketItemName,shopItem);
            }
            else
            {
                Debug.Log("Enhance purchases are not supported!");
            }
        }
        EventData data = new EventData(UIConsts.EVENTS.ON_SHOW_FLASHSALE);
        Singleton<GameManager>.Instance.EventManager.CallOnShowFlashSale(data);
        Hide();
    }

    void ButtonCloseOnClick()
    {
        Hide();
    }

    void RaycastBlockerOnClick()
    {
        Hide();
    }

    void CollectRewardAnim()
    {
        // The fly animation needs the UI canvas, its gem icon and the button's image; if any is
        // missing, it is silently skipped.
        Transform canvas = transform.root.Find("/UICanvas");
        if (canvas == null)
            return;
        Transform target = canvas.Find("GemsPanel/GemIcon");
        if (target == null)
            return;
        Transform source = transform.Find("ButtonBuy/DescriptionImage");
        if (source == null)
            return;
        if (source.GetComponent<UnityEngine.UI.Image>() == null)
            return;
        // Start and end points are both expressed in canvas local space, so the tween moves
        // localPosition directly.
        Vector3 curPos = canvas.InverseTransformPoint(source.position);

        UnityEngine.UI.Image currentTreasureImage = addRewardImage(curPos);        
        currentTreasureImage.transform.SetParent(canvas, false);
        currentTreasureImage.transform.localScale = Vector3.one;
        Vector3 stopPos = canvas.InverseTransformPoint(target.position);

        float distTotal = Vector3.Distance(curPos, stopPos);
        LeanTween.value(currentTreasureImage.gameObject, curPos, stopPos, UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME).setEase(UIConsts.EFFECTS_FLY_OBSTACLE_EASE).setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_DELAY_TIME).setOnUpdate((Vector3 val)=> {
            float dist = Vector3.Distance(val, stopPos);
            currentTreasureImage.transform.localPosition = val;
            // Scale follows the remaining fraction of the path but never drops below 0.3: halfway
            // gives 0.5, and the final stretch stays at 0.3.
            float prop = Mathf.Max(dist / distTotal, 0.3f);
            currentTreasureImage.transform.localScale = new Vector3(prop, prop, 1f);
        },
            null).setOnComplete(() =>
            {
                // The temporary icon is detached and destroyed once it arrives.
                currentTreasureImage.transform.SetParent(null);
                UnityEngine.Object.Destroy(currentTreasureImage.gameObject);
            });
    }

    void Update()
    {
        // The local clock is converted to UTC ticks, the same scale as item.EndTimestamp.
        DateTime d = TimeZoneInfo.ConvertTimeToUtc(DateTime.Now);
        long ticksNow = d.Ticks;

        if (new TimeSpan(item.EndTimestamp - ticksNow).TotalSeconds != ts.TotalSeconds)
        {
            ts = new TimeSpan(item.EndTimestamp - ticksNow);
            if (ts.TotalSeconds > 0)
            {
                UpdateCount(ts);
            }
            else
            {
                Hide();
            }
        }
    }

    void UpdateCount(TimeSpan _ts)
    {
        if (slot != null)
        {
            // Hours are floored from the total, so spans over a day keep counting in hours: 1 day
            // 2 h 5 m 3 s shows as "26:05:03".
            slot.CounterText.text = _ts.TotalSeconds < 0 ? "" : string.Format("{0}:{1:00}:{2:00}", Mathf.FloorToInt((float)_ts.TotalHours), _ts.Minutes, _ts.Seconds);
        }
    }

    UnityEngine.UI.Image addRewardImage(Vector3 pos)
    {
        // Creates a temporary image under the window's parent; CollectRewardAnim then moves it
        // onto the canvas.
        GameObject _currentTreasure = new GameObject();
        _currentTreasure.name = "_iconTreasure";
        _currentTreasure.transform.parent = gameObject.transform.parent;
        UnityEngine.UI.Image _treasureIcon = _currentTreasure.AddComponent<UnityEngine.UI.Image>();
        // Copies the sprite from the button's description image and sizes the new image to it.
        _treasureIcon.sprite = transform.Find("ButtonBuy/DescriptionImage")?.GetComponent<UnityEngine.UI.Image>()?.sprite;
        _treasureIcon.SetNativeSize();
        _treasureIcon.transform.localScale = new Vector3(1, 1, 1);
        _currentTreasure.transform.SetAsLastSibling();
        return _treasureIcon;
    }
}
