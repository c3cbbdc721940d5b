/*
 * Offered after an interstitial ad: buying a pack that removes ads (the cheapest shop item that
 * does), or going on. Either way the window closes and the caller's Data["callback"] runs, as the
 * play window expects before it starts the level.
 */
using UnityEngine;
using LineX.EventController;
using TMPro;

public class RemoveAdsWindowUIController : BaseUIController
{
    private UnityEngine.Events.UnityAction _callback;

    public override bool OpenForm(EventData e)
    {
        _callback = e.Data.ContainsKey("callback") ? (UnityEngine.Events.UnityAction)e.Data["callback"] : null;
        TryRescale();
        return true;
    }

    private void Start()
    {
        if (!Dynamic && !Active)
            gameObject.SetActive(false);
    }

    private void ButtonRemoveAdsOnClick()
    {
        ShopItemData offer = null;
        foreach (ShopItemData item in Singleton<GameManager>.Instance.GameData.XMLshopItemsData.Values)
            if (item.RemoveAds && (offer == null || item.Cost < offer.Cost))
                offer = item;
        if (offer == null || !Enhance.Purchases.IsSupported())
        {
            Hide();
            return;
        }
        Singleton<MelvedexIAPManager>.Instance.OnPurchaseItem(result => Hide(), offer.Id.ToString(), offer);
    }

    private void ButtonCloseOnClick()
    {
        Hide();
    }

    protected override void OnHided()
    {
        base.OnHided();
        UnityEngine.Events.UnityAction callback = _callback;
        _callback = null;
        if (callback != null)
            callback();
    }
}
