// Stand-in for the Enhance SDK (class Enhance: ads, data consent, in-app purchases, analytics) as a plain
// headless service: ads are always ready and report a blank ad shown to the end; the consent check asks
// for consent (so the game's own consent window runs) until ServiceTermsOptIn was called, which is kept in
// PlayerPrefs; the store always answers unpaid unless a test sets Enhance.Purchases.TestPurchasesSucceed;
// LogEvent writes the event with Debug.Log. As the real SDK does, callbacks arrive later on the main
// thread: here on the next frame (EngineLoop updater), never inside the call that asked for them.
using System;
using System.Collections.Generic;
using UnityEngine;

public class Enhance
{
    public enum RewardType
    {
        ITEM,
        COINS
    }

    const string OptInKey = "Enhance.ServiceTermsOptIn";

    static readonly List<Action> _pending = new List<Action>();
    static bool _hooked;

    /// <summary>Queues a callback for the next frame, as the SDK answers asynchronously on the main thread.</summary>
    internal static void Post(Action callback)
    {
        if (callback == null) return;
        if (!_hooked)
        {
            _hooked = true;
            EngineLoop.AddUpdater(RunPending);
            EngineLoop.AddResetter(() => _pending.Clear());
        }
        _pending.Add(callback);
    }

    static void RunPending()
    {
        if (_pending.Count == 0) return;
        var list = _pending.ToArray();
        _pending.Clear();
        foreach (var a in list)
        {
            try { a(); }
            catch (Exception e) { EngineLoop.Exceptions.Add(e); Debug.LogException(e); }
        }
    }

    // ---- data consent
    /// <summary>Answers "required" until the user opted in to the service terms, then "not required".</summary>
    public static void RequiresDataConsentOptIn(Action requiredCallback, Action notRequiredCallback)
    {
        bool optedIn = PlayerPrefs.GetInt(OptInKey, 0) == 1;
        Post(optedIn ? notRequiredCallback : requiredCallback);
    }

    public static void ServiceTermsOptIn()
    {
        PlayerPrefs.SetInt(OptInKey, 1);
        Debug.Log("[Enhance] service terms opted in");
    }

    // ---- interstitial ads
    public static bool IsInterstitialReady(string placement = "default") => true;

    public static void ShowInterstitialAd(string placement = "default")
    {
        Debug.Log("[Enhance] interstitial ad shown (blank): " + placement);
    }

    // ---- rewarded ads
    public static bool IsRewardedAdReady(string placement = "neutral") => true;

    /// <summary>Shows a blank rewarded ad that is watched to the end: onRewardGranted(ITEM, 1) fires next frame.</summary>
    public static void ShowRewardedAd(Action<RewardType, int> onRewardGranted, Action onRewardDeclined, Action onRewardUnavailable, string placement = "neutral")
    {
        Debug.Log("[Enhance] rewarded ad shown (blank): " + placement);
        if (onRewardGranted != null) Post(() => onRewardGranted(RewardType.ITEM, 1));
    }

    // ---- analytics
    public static void LogEvent(string eventType)
    {
        Debug.Log("[Enhance] LogEvent " + eventType);
    }

    public static void LogEvent(string eventType, string paramKey, string paramValue)
    {
        Debug.Log("[Enhance] LogEvent " + eventType + " {" + paramKey + ": " + paramValue + "}");
    }

    // ---- in-app purchases
    public class Purchases
    {
        /// <summary>
        /// Test-only switch: false (the default) makes every purchase fail (unpaid); a test may set it to
        /// true to make AttemptPurchase (and RestorePurchases) succeed and the bought item count as owned.
        /// EngineLoop.Reset leaves it as set; it clears the owned items.
        /// </summary>
        public static bool TestPurchasesSucceed = false;

        static readonly Dictionary<string, int> _owned = new Dictionary<string, int>();
        static bool _hooked;

        static void Hook()
        {
            if (_hooked) return;
            _hooked = true;
            EngineLoop.AddResetter(() => _owned.Clear());
        }

        public static bool IsSupported() => true;

        /// <summary>Answers next frame: onPurchaseFailed (unpaid) unless TestPurchasesSucceed is set.</summary>
        public static void AttemptPurchase(string sku, Action onPurchaseSuccess, Action onPurchaseFailed, Action onPurchasePending = null)
        {
            Hook();
            bool paid = TestPurchasesSucceed;
            Debug.Log("[Enhance] purchase " + sku + (paid ? ": paid" : ": not paid"));
            if (paid)
            {
                _owned.TryGetValue(sku ?? "", out int n);
                _owned[sku ?? ""] = n + 1;
                Post(onPurchaseSuccess);
            }
            else Post(onPurchaseFailed);
        }

        public static void Consume(string sku, Action onConsumeSuccess, Action onConsumeFailed)
        {
            Hook();
            if (_owned.TryGetValue(sku ?? "", out int n) && n > 0)
            {
                if (n == 1) _owned.Remove(sku ?? ""); else _owned[sku ?? ""] = n - 1;
                Post(onConsumeSuccess);
            }
            else Post(onConsumeFailed);
        }

        public static bool IsItemOwned(string sku)
        {
            Hook();
            return _owned.TryGetValue(sku ?? "", out int n) && n > 0;
        }
    }
}
