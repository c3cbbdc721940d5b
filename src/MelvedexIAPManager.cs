/*
 * The game's side of the store (Enhance purchases). OnPurchaseItem dims the screen with the
 * purchase fader, asks the store for the product and, only on a paid answer, grants the pack:
 * gems, gold, wood and stone, refills, and ads removed for a pack that says so; the first paid
 * purchase is recorded once (player_bought_inapp). An unpaid answer grants nothing and tells the
 * player. Either way the fader hides and the caller's callback gets the result. A pack that
 * removes ads stays owned in the store, so Init (run when a profile is chosen) turns ads off
 * again for it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MelvedexIAPManager : Singleton<MelvedexIAPManager>
{
    public void Init()
    {
        foreach (KeyValuePair<GameData.ShopItemType, ShopItemData> pair in Singleton<GameManager>.Instance.GameData.XMLshopItemsData)
        {
            if (pair.Value.RemoveAds && Enhance.Purchases.IsItemOwned(pair.Key.ToString()))
            {
                Singleton<GameManager>.Instance.Settings.User.ShowAds = false;
            }
        }
    }

    /// <summary>
    /// The store answers later (next frame here); the callback gets true only for a paid purchase,
    /// after the pack was granted.
    /// </summary>
    public void OnPurchaseItem(Action<bool> callback, string productId, ShopItemData item)
    {
        EventData fader = new EventData("OnOpenFormNeededEvent");
        fader.Data["form"] = UIConsts.FORM_ID.PURCHASE_FADER;
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(fader);

        Enhance.Purchases.AttemptPurchase(productId,
            () =>
            {
                GrantItem(item);
                if (!Singleton<GameManager>.Instance.Player.player_bought_inapp)
                {
                    Singleton<GameManager>.Instance.Player.player_bought_inapp = true;
                    MelvedexAnalyticsWrapper.PlayersFirstIAP();
                }
                MelvedexAnalyticsWrapper.BuyGems(productId, item.Cost);
                // Gem packs are consumed so they can be bought again; a pack that removes ads
                // stays owned.
                if (!item.RemoveAds)
                {
                    Enhance.Purchases.Consume(productId, null, null);
                }
                HideFader();
                callback(true);
            },
            () =>
            {
                Debug.Log("Purchase of " + productId + " was not paid: nothing granted");
                MelvedexAnalyticsWrapper.Firebase_PurchaseFailed(productId);
                HideFader();

                EventData message = new EventData("OnOpenFormNeededEvent");
                message.Data["form"] = UIConsts.FORM_ID.CONFIRM_WINDOW;
                message.Data["type"] = "information_dialog";
                message.Data["parameter"] = Localer.GetText("UI.PurchaseFailed");
                Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(message);

                callback(false);
            });
    }

    /// <summary>
    /// Adds everything the pack holds to the current profile; the shop slot also uses it for a pack
    /// that costs nothing (the shop tutorial's free bag) and in cheat builds.
    /// </summary>
    public void GrantItem(ShopItemData item)
    {
        UserData player = Singleton<GameManager>.Instance.Player;

        player.AddGems(item.Gem);
        AddResource(ResourceType.Gold, item.Gold);
        AddResource(ResourceType.Wood, item.Wood);
        AddResource(ResourceType.Stone, item.Stone);
        player.AddItem(GameData.ItemType.refill_powerup, item.RefillPowerup);
        player.AddItem(GameData.ItemType.refill_timer, item.RefillTimer);

        if (item.RemoveAds)
        {
            Debug.Log("Adds Removed!");
            player.ShowAds = false;
        }
    }

    private void AddResource(ResourceType type, int amount)
    {
        if (amount == 0)
        {
            return;
        }
        UserData player = Singleton<GameManager>.Instance.Player;
        player.Resources[type] += amount;

        EventData eventData = new EventData("OnResourceCollectedEvent");
        eventData.Data["type"] = type;
        eventData.Data["amount"] = (int)player.Resources[type];
        Singleton<GameManager>.Instance.EventManager.CallOnResourceCollectedEvent(eventData);
    }

    private void HideFader()
    {
        Singleton<GameManager>.Instance.EventManager.CallOnHidePurchaseFaderEvent(new EventData("OnHidePurchaseFaderEvent"));
    }
}
