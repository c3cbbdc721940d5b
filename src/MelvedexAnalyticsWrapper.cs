/*
 * Sends the game's analytics events to Enhance, Firebase Analytics and AppsFlyer through static
 * methods, and does nothing while MatchCheats.IsCheatEnabled is true. Public event methods turn
 * game data into event names and parameters, often normalizing level names through ParseLevelName
 * and LevelNumToString, then call private per-service helpers. InitFirebaseAsync must succeed
 * before Firebase_Simple_Event and Firebase_Session_Time log anything, while other Firebase calls
 * go straight to the SDK. AppsFlyer is set up lazily by AppsFlyer_RichEvent on the first event.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Firebase;
using UnityEngine;

public class MelvedexAnalyticsWrapper {
    
  /// <summary>
  /// Set once AppsFlyerInitAsync has configured the SDK, which makes later init calls do nothing.
  /// </summary>
  private static bool AppsFlyerInited = false;
  public const string AppsFlyerKey = "YOUR_APPSFLYER_DEV_KEY";
  /// <summary>
  /// Read from Application.identifier by the static initializer when the class is first used.
  /// </summary>
  public static string AppsFlyerAppID = Application.identifier;

  /// <summary>
  /// Gates Firebase_Simple_Event and Firebase_Session_Time, and stays false until a dependency
  /// check reports Available.
  /// </summary>
  private static bool FirebaseInited = false;
  /// <summary>
  /// Counts the remaining Firebase dependency checks; each InitFirebaseAsync call that runs a check
  /// uses one, so at most ten are ever made.
  /// </summary>
  private static int firebaseInitAttemptCounter = 10;

  public const string ItemType_Shop              = "Shop";
  public const string ItemType_FoundInLevel      = "FoundInLevel";
  public const string ItemType_ArtefactSet       = "ArtefactSet";
  public const string ItemType_ChallengeReward   = "ChallengeLevelReward";
  public const string ItemType_QuestReward       = "QuestReward";
  public const string ItemType_HorseRevive       = "HorseRevive";
  public const string ItemType_LivesRestore      = "LivesRestore";
  public const string ItemType_PlayLevel         = "PlayLevel";
  public const string ItemType_SendLiveFB        = "SendLiveFB";
  public const string ItemType_RestartLevel      = "RestartLevel";
  public const string ItemType_TimedRestoreLive  = "TimedRestoreLive";
  public const string ItemType_OptionsRemoveAdsGoldBonus = "OptionsRemoveAdsGoldBonus";
  public const string ItemType_TradeWindow       = "TradeWindow";


  /// <summary>
  /// Logs the interstitial event to all three services; AppsFlyer also receives fixed af_revenue
  /// and af_currency strings.
  /// </summary>
  public static void InterstitialShown() {
    if (MatchCheats.IsCheatEnabled)
      return;

    Enhance_Simple_Event("interstitial_ad_shown");
    Firebase_Simple_Event("interstitial_ad_shown");
    var appsFlyerData = new Dictionary<string, string>();
    appsFlyerData.Add("af_revenue", "0.01");
    appsFlyerData.Add("af_currency", "USD");
    AppsFlyer_RichEvent("ad_interstitial_watched", appsFlyerData);
  }
  /// <summary>
  /// Logs rewarded_ad_complete. A non-empty param is also logged under its own event name to
  /// Enhance, and to Firebase without the FirebaseInited check.
  /// </summary>
  public static void RewardedAdComplete(string param = null) {
    if (MatchCheats.IsCheatEnabled)
      return;

    Enhance_Simple_Event("rewarded_ad_complete");
    Firebase_Simple_Event("rewarded_ad_complete");
    if (!String.IsNullOrEmpty(param)) {
      Enhance_Simple_Event(param);
      Firebase.Analytics.FirebaseAnalytics.LogEvent(param);
    }
    var appsFlyerData = new Dictionary<string, string>();
    appsFlyerData.Add("af_revenue", "0.015");
    appsFlyerData.Add("af_currency", "USD");
    AppsFlyer_RichEvent("ad_rewarded_video_complete", appsFlyerData);
  }
  public static void RewardedAdDeclined() {
    if (MatchCheats.IsCheatEnabled)
      return;

    Enhance_Simple_Event("rewarded_ad_declined");
    Firebase_Simple_Event("rewarded_ad_declined");
    AppsFlyer_RichEvent("rewarded_ad_declined", new Dictionary<string, string>());
  }
  
  /// <summary>
  /// The redeemed code is sent unchanged as the code parameter to each service.
  /// </summary>
  public static void RedeemCodeUsed(string code) {
    if (MatchCheats.IsCheatEnabled)
      return;

    Enhance.LogEvent("promo_code_redeemed", "code", code);
    Firebase.Analytics.FirebaseAnalytics.LogEvent("promo_code_redeemed", "code", code);
    var appsFlyerData = new Dictionary<string, string>();
    appsFlyerData.Add("code", code);
    AppsFlyer_RichEvent("promo_code_redeemed", appsFlyerData);
  }

  public static void LevelStarted(string levelName) {
    if (MatchCheats.IsCheatEnabled)
      return;

    // The level name is reduced to its trailing number and padded, so "Level_7" gives "Level 007",
    // which every service receives as the level value.
    var name = LevelNumToString(ParseLevelName(levelName));
    Enhance.LogEvent("level_start", "level", name);
    Firebase.Analytics.Parameter[] parameters = {
        new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterLevel, name)
    };
    Firebase.Analytics.FirebaseAnalytics.LogEvent(Firebase.Analytics.FirebaseAnalytics.EventLevelStart, parameters);
    var appsFlyerData = new Dictionary<string, string>();
    appsFlyerData.Add("level", name);
    AppsFlyer_RichEvent("level_start", appsFlyerData);
  }

  public static void LevelResumed(string levelName) {
    if (MatchCheats.IsCheatEnabled)
      return;

    // Uses the same normalization as LevelStarted, with no offset.
    var name = LevelNumToString(ParseLevelName(levelName));
    Enhance.LogEvent("level_resume", "level", name);
    Firebase.Analytics.FirebaseAnalytics.LogEvent("level_resume", "level", name);
    var appsFlyerData = new Dictionary<string, string>();
    appsFlyerData.Add("level", name);
    AppsFlyer_RichEvent("level_resume", appsFlyerData);
  }

  public static void LevelComplete(string levelName, bool outOfTime, int resurrections, int attempts, float AmountOfAditionalLevelTimes) {
    if (MatchCheats.IsCheatEnabled)
      return;

    // The level number is the name's suffix, as in LevelStarted, so "Level_7" reports "Level 007".
    // Suffixes 2 and 3 also store a tutorial-completed analytics event on the player.
    var tutorialId = ParseLevelName(levelName);
    if(tutorialId == 2 || tutorialId == 3) 
      Singleton<GameManager>.Instance.Player.AddAnalyticsEvent("tutorial_lvl"+tutorialId+"_completed");

    var name = LevelNumToString(tutorialId);
    // Enhance and AppsFlyer each get level_completed_{name}, such as level_completed_Level 006,
    // plus a plain level_completed. Firebase gets the standard level_end with success True plus a
    // plain level_completed.
    Enhance_Level_Completed(name);
    Firebase_LogLevelEnd(name, true);
    Firebase.Analytics.FirebaseAnalytics.LogEvent("level_completed");
    AppsFlyer_RichEvent(String.Format("level_completed_{0}", name), new Dictionary<string, string>());
    AppsFlyer_RichEvent("level_completed", new Dictionary<string, string>());
    // Exactly one of the in-time and out-of-time events is sent, and each carries the level name.
    if (outOfTime) {
      Enhance_Level_Completed_Out_Of_Time(name);
      Firebase.Analytics.FirebaseAnalytics.LogEvent("level_completed_out_of_time", "Level", name);
      var appsFlyerData = new Dictionary<string, string>();
      appsFlyerData.Add("level", name);
      AppsFlyer_RichEvent("level_completed_out_of_time", appsFlyerData);
    } else {
      Enhance_Level_Completed_In_Time(name);
      Firebase.Analytics.FirebaseAnalytics.LogEvent("level_completed_in_time", "Level", name);
      var appsFlyerData = new Dictionary<string, string>();
      appsFlyerData.Add("level", name);
      AppsFlyer_RichEvent("level_completed_in_time", appsFlyerData);
    }

    if (resurrections > 0) {
      Enhance_Level_Resurrected(name, resurrections.ToString());
      // Firebase parameter names may hold only letters, digits and underscores, so the space is
      // replaced: "Level 006" becomes the key Level_006, with the count as its value.
      Firebase.Analytics.FirebaseAnalytics.LogEvent("level_resurrected", name.Replace(' ', '_'), resurrections);
      var appsFlyerData = new Dictionary<string, string>();
      appsFlyerData.Add(name, resurrections.ToString());
      AppsFlyer_RichEvent("level_resurrected", appsFlyerData);
    }  
    if (attempts > 0) {
      Enhance_Level_Attempts(name, attempts.ToString());
      Firebase.Analytics.FirebaseAnalytics.LogEvent("level_total_attempts", name.Replace(' ', '_'), attempts);
      var appsFlyerData = new Dictionary<string, string>();
      appsFlyerData.Add(name, attempts.ToString());
      AppsFlyer_RichEvent("level_total_attempts", appsFlyerData);
	  
        // Additional-time counts are reported only inside the attempts check. Firebase gets the
        // float truncated to int, so 2.7 is sent as 2, while Enhance and AppsFlyer get "2.7".
        Enhance_Aditional_Level_Times(name, AmountOfAditionalLevelTimes.ToString());
        Firebase.Analytics.FirebaseAnalytics.LogEvent("level_total_aditional_times", name.Replace(' ', '_'), (int)AmountOfAditionalLevelTimes);
        var appsFlyerData2 = new Dictionary<string, string>();
        appsFlyerData2.Add(name, AmountOfAditionalLevelTimes.ToString());
        AppsFlyer_RichEvent("level_total_aditional_times", appsFlyerData2);
    }

  }

  /// <summary>
  /// Takes a level that is already numeric, so no parsing or offset applies: 12 reports "Level 012"
  /// as a failed level_end.
  /// </summary>
  public static void LevelFail(int levelName) {
    if (MatchCheats.IsCheatEnabled)
      return;

    Enhance_Simple_Event("level_out_of_time_no_resurrection");
    Firebase_Simple_Event("level_out_of_time_no_resurrection");
    Firebase_LogLevelEnd(LevelNumToString(levelName), false);
    AppsFlyer_RichEvent("level_out_of_time_no_resurrection", new Dictionary<string, string>());
  }

  public static void ShowTutorial(string id) {
    if (MatchCheats.IsCheatEnabled)
      return;

    var name = String.Format("Tutorial:{0}:Start", id);
  }

  public static void CloseTutorial(string id) {
    if (MatchCheats.IsCheatEnabled)
      return;

    String name = String.Format("Tutorial:{0}:Complete", id);
  }

  /// <summary>
  /// Logs the caller's id unchanged as an event name to all three services, with no AppsFlyer
  /// parameters.
  /// </summary>
  public static void SimpleProgression(string id) {
    if (MatchCheats.IsCheatEnabled)
      return;

    Firebase_Simple_Event(id);
    Enhance_Simple_Event(id);
    AppsFlyer_RichEvent(id, new Dictionary<string, string>());
  }

  /// <summary>
  /// Event names embed the item id, so item gems_small gives inapp_purchase_gems_small. The cost
  /// goes to AppsFlyer as af_revenue, formatted by float.ToString in the current culture.
  /// </summary>
  public static void BuyGems(string item, float cost) {
    if (MatchCheats.IsCheatEnabled)
      return;

    Enhance_Simple_Event(String.Format("inapp_purchase_{0}", item));
    Firebase_Simple_Event(String.Format("inapp_purchase_{0}", item));
    var appsFlyerData = new Dictionary<string, string>();
    appsFlyerData.Add("af_content_id", item);
    appsFlyerData.Add("af_content_type", "gems");
    appsFlyerData.Add("af_revenue", cost.ToString());
    appsFlyerData.Add("af_currency", "USD");
    AppsFlyer_RichEvent(String.Format("inapp_purchase_{0}", item), appsFlyerData);
  }

  public static void PlayersFirstIAP() {
    if (MatchCheats.IsCheatEnabled)
      return;

    Firebase_Simple_Event("player_bought_inapp");
    Enhance_Simple_Event("player_bought_inapp");
    AppsFlyer_RichEvent("player_bought_inapp", new Dictionary<string, string>());
  }

  public static void StoreOpen() {
    if (MatchCheats.IsCheatEnabled)
      return;

    Firebase_Simple_Event("store_open");
    Enhance_Simple_Event("store_open");
    AppsFlyer_RichEvent("store_open", new Dictionary<string, string>());
  }

  /// <summary>
  /// The session time is turned into a string and sent under the session parameter; Firebase drops
  /// it until FirebaseInited is true.
  /// </summary>
  public static void SessionTime(double time) {
    if (MatchCheats.IsCheatEnabled)
      return;

    Firebase_Session_Time(time.ToString());
    Enhance_Session_Time(time.ToString());
    var appsFlyerData = new Dictionary<string, string>();
    appsFlyerData.Add("session", time.ToString());
    AppsFlyer_RichEvent("session_time", appsFlyerData);
  }

  #region Enhance
  private static void Enhance_Simple_Event(string eventName) {
    if (MatchCheats.IsCheatEnabled)
      return;

    Enhance.LogEvent(eventName);
  }

  static void Enhance_Level_Completed_In_Time(string levelID) {
    if (MatchCheats.IsCheatEnabled)
      return;

    Enhance.LogEvent("level_completed_in_time", "Level", levelID);
  }

  static void Enhance_Level_Completed_Out_Of_Time(string levelID) {
    if (MatchCheats.IsCheatEnabled)
      return;

    Enhance.LogEvent("level_completed_out_of_time", "Level", levelID);
  }

  static void Enhance_Level_Resurrected(string levelId, string times) {
    if (MatchCheats.IsCheatEnabled)
      return;

    // Unlike the other helpers, this one uses the level name as the parameter key and the count
    // string as its value.
    Enhance.LogEvent("level_resurrected", levelId, times);
  }

  static void Enhance_Level_Attempts(string levelId, string times) {
    if (MatchCheats.IsCheatEnabled)
      return;

    Enhance.LogEvent("level_total_attempts", levelId, times);
  }
  
  static void Enhance_Aditional_Level_Times(string levelId, string times) {
    if (MatchCheats.IsCheatEnabled)
      return;

    Enhance.LogEvent("level_total_aditional_times", levelId, times);
  }

  static void Enhance_Session_Time(string time) {
    if (MatchCheats.IsCheatEnabled)
      return;

    Enhance.LogEvent("session_time", "session", time);
  }

  private static void Enhance_Level_Completed(string levelID) {
    if (MatchCheats.IsCheatEnabled)
      return;

    Enhance.LogEvent(String.Format("level_completed_{0}", levelID));
    Enhance.LogEvent("level_completed");
  }

  /// <summary>
  /// Has no cheat check of its own, but the three helpers it calls each skip logging while cheats
  /// are on.
  /// </summary>
  public static void Enhance_15_Sequences() {
    Enhance_Simple_Event("sequences_15");
    Firebase_Simple_Event("sequences_15");
    AppsFlyer_RichEvent("sequences_15", new Dictionary<string, string>());
  }

  public static void Enhance_5_TreasureChests() {
    Enhance_Simple_Event("treasure_chests_5");
    Firebase_Simple_Event("treasure_chests_5");
    AppsFlyer_RichEvent("treasure_chests_5", new Dictionary<string, string>());
  }

  public static void Enhance_500_Wood() {
    Enhance_Simple_Event("wood_500");
    Firebase_Simple_Event("wood_500");
    AppsFlyer_RichEvent("wood_500", new Dictionary<string, string>());
  }

  public static void Enhance_25_Bombs() {
    Enhance_Simple_Event("bombs_25");
    Firebase_Simple_Event("bombs_25");
    AppsFlyer_RichEvent("bombs_25", new Dictionary<string, string>());
  }
  #endregion

  #region Firebase
  /// <summary>
  /// Each call made while uninitialized uses up one of the ten attempts before awaiting the
  /// dependency check. After ten failures, calls return at once, and Firebase_Simple_Event and
  /// Firebase_Session_Time keep dropping events.
  /// </summary>
  public static async Task InitFirebaseAsync() {
    if (MatchCheats.IsCheatEnabled)
      return;

    if (!FirebaseInited && firebaseInitAttemptCounter > 0) {
      firebaseInitAttemptCounter--;
      // CheckAndFixDependenciesAsync tries to fix Firebase's native dependencies, then reports
      // whether they are usable.
      var dependencyStatus = await FirebaseApp.CheckAndFixDependenciesAsync();
      if (dependencyStatus == DependencyStatus.Available) {
        FirebaseInited = true;
      } else {
        Debug.LogError(String.Format("Could not resolve all Firebase dependencies: {0}", dependencyStatus));
      }
    }
  }

  private static void Firebase_Simple_Event(string eventName) {
    if (MatchCheats.IsCheatEnabled)
      return;

    // Events sent before InitFirebaseAsync succeeds are dropped, not queued.
    if (FirebaseInited){
      Firebase.Analytics.FirebaseAnalytics.LogEvent(eventName);
    }
  }

  private static void Firebase_LogLevelEnd(string levelName, bool success) {
    if (MatchCheats.IsCheatEnabled)
      return;

    // success.ToString() yields "True" or "False", which is sent as a string parameter.
    Firebase.Analytics.Parameter[] parameters = {
      new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterLevel, levelName),
      new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterSuccess, success.ToString())
    };
    Firebase.Analytics.FirebaseAnalytics.LogEvent(Firebase.Analytics.FirebaseAnalytics.EventLevelEnd, parameters);
  }

  public static void Firebase_PurchaseFailed(string reason) {
    if (MatchCheats.IsCheatEnabled)
      return;

    Firebase.Analytics.FirebaseAnalytics.LogEvent("purchase_failed_reason", "Reason:", reason);
  }

  private static void Firebase_Session_Time(string time) {
    if (MatchCheats.IsCheatEnabled)
      return;
    
    if (FirebaseInited){
      Firebase.Analytics.FirebaseAnalytics.LogEvent("session_time", "session", time);
    }
  }
  #endregion

  #region Melvedex helpers
  private static string LevelNumToString(int levelNum) {
    // Pads to at least three digits: 7 gives "Level 007", 1234 gives "Level 1234", and -1 gives
    // "Level -001".
    return String.Format("Level {0:000}", levelNum);
  }

  /// <summary>
  /// Parses the text after the last underscore. TryParse sets result to 0 when that text is not an
  /// integer, so "Level_12" gives 12 and "Bonus" gives 0. A null name throws at Split.
  /// </summary>
  private static int ParseLevelName(string levelName) {
    int result = -1;
    string[] words = levelName.Split('_');
    int.TryParse(words[words.Length-1], out result);
    return result;
  }

  /// <summary>
  /// Contains no await, so the whole body runs synchronously within the call, and configuration
  /// happens only the first time.
  /// </summary>
  public static async Task AppsFlyerInitAsync() {
    if (MatchCheats.IsCheatEnabled)
      return;

    if (!AppsFlyerInited) {
      AppsFlyer.setAppsFlyerKey(AppsFlyerKey);
      AppsFlyer.setAppID(AppsFlyerAppID);
      AppsFlyer.init(AppsFlyerKey, "AppsFlyerTrackerCallbacks");
      AppsFlyerInited = true;
    }
  }

  private static void AppsFlyer_RichEvent(string eventName, Dictionary<string, string> eventData){
    if (MatchCheats.IsCheatEnabled)
      return;

    // Not awaited, but AppsFlyerInitAsync completes synchronously, so the SDK is configured before
    // trackRichEvent runs.
    AppsFlyerInitAsync();
    AppsFlyer.trackRichEvent(eventName, eventData);
  }
  #endregion
}
