/*
 * Runs the data-consent check and shows Enhance interstitial and rewarded ads, muting music and
 * sound and pausing ambient sounds while an ad plays. Init starts the consent check, whose Enhance
 * callbacks either set GDPRAccepted or show the consent canvas. ShowRewardedAd stores the caller's
 * callback and origin in fields. Whichever of the three Enhance result handlers fires then
 * restores audio, invokes that callback and reports to MelvedexAnalyticsWrapper.
 */
using System;
using UnityEngine;

public class MelvedexAdsManager : Singleton<MelvedexAdsManager> {

  private Action<bool> _rewardedAdCallback;
  public bool GDPRAccepted;
  public bool GDPRShows;
  private int _rewardedAdOrigin;
  
  public void Init() {
    CheckGDPR();
  }

  private void CheckGDPR() {
    Enhance.RequiresDataConsentOptIn(OnRequired, OnNotRequired);
  }

  private void OnRequired() {
    Debug.Log("GDPR required!");

    // GDPRShows is set only when a GDPRCanvasControl exists in the scene; if none is found,
    // neither consent flag changes.
    var gdrpObject = GameObject.FindObjectOfType<GDPRCanvasControl>();
    if (gdrpObject != null) {
      gdrpObject.Show(OnAccepted);
      GDPRShows = true;
    } else 
      Debug.LogWarning("gdrpObject not found!");
  }

  private void OnNotRequired() {
    Debug.Log("GDPR not required!");
    GDPRAccepted = true;
  }

  /// <summary>
  /// Declining leaves GDPRAccepted false; only acceptance opts in to the Enhance service terms.
  /// </summary>
  private void OnAccepted(bool result) {
    if (result) {
      Debug.Log("GDPR accepted");
      GDPRAccepted = true;
      Enhance.ServiceTermsOptIn();
    } else
      Debug.Log("GDPR not accepted!");
  }

  public void ShowInterstitial(Action callback) { 
    if (Enhance.IsInterstitialReady("default")) {
      SetMusicVolume(true);
      PauseAmbientSounds(true);
      Enhance.ShowInterstitialAd("default");
      SetMusicVolume();
      PauseAmbientSounds(false);
      // The callback runs right after the show request is made, and it also runs with no ad when
      // none is ready.
      callback();
      MelvedexAnalyticsWrapper.InterstitialShown();
    } else
      callback();
    
  }

  public void ShowRewardedAd(Action<bool> callback, int origin) {
   
    // Callback and origin are stored before the readiness check, so a second call replaces any
    // pending ones; the three result handlers read these fields.
    _rewardedAdOrigin = origin;
    _rewardedAdCallback = callback;
    if (!Enhance.IsRewardedAdReady("NEUTRAL")) {
      Debug.Log("Rewarded ad is not ready");
      callback(false);
      return;
    }
    
    PauseAmbientSounds(true);
    Enhance.ShowRewardedAd(OnRewardGranted, OnRewardDeclined, OnRewardUnavailable);
    
    SetMusicVolume(true);
  }
  
  private void OnRewardGranted(Enhance.RewardType rewardType, int rewardValue) {
    
    var param = "";
    // Origin 1 appends the next resurrection number: ResurrectionsWithAds 2 gives
    // rewarded_ad_time_extension_03, and 8 or more gives rewarded_ad_time_extension_08plus.
    // Origins without a case leave param empty, so nothing is reported to analytics.
    switch (_rewardedAdOrigin) {
      case 1:
        param = "rewarded_ad_time_extension_0";
        if (Singleton<GameManager>.Instance.Player.ResurrectionsWithAds > 7) {
          param += "8plus";
        }
        else {
          param += (Singleton<GameManager>.Instance.Player.ResurrectionsWithAds + 1).ToString();
        }
        break;
      case 2:
        param = "rewarded_ad_free_gems";
        break;
      case 3:
        param = "rewarded_ad_rune_map";
        break;
      case 5:
        param = "rewarded_ad_mini_game";
        break;
      case 6:
        param = "rewarded_daily_rewards";
        break;
    }
    
    _rewardedAdOrigin = 0;

    SetMusicVolume();
    PauseAmbientSounds(false);
    _rewardedAdCallback(true);
    
    if (!String.IsNullOrEmpty(param))
      MelvedexAnalyticsWrapper.RewardedAdComplete(param);
  }

  private void OnRewardDeclined() {
    SetMusicVolume();
    PauseAmbientSounds(false);
    _rewardedAdCallback(false);
    MelvedexAnalyticsWrapper.RewardedAdDeclined();
  }

  private void OnRewardUnavailable() {
    Debug.Log("Reward unavailable");
    SetMusicVolume();
    PauseAmbientSounds(false);
    _rewardedAdCallback(false);
  }

  public bool IsReady() {
    return Enhance.IsInterstitialReady("default");
  }
  
  private void SetMusicVolume(bool zero = false) {
    if (zero) {
      MusicManager.setMusicVolume(0.0f, 0.0f);
      MusicManager.setSoundVolume(0.0f);
    } else {
      MusicManager.setMusicVolume(Singleton<GameManager>.Instance.Player.MusicVolume, 0.0f);
      MusicManager.setSoundVolume(Singleton<GameManager>.Instance.Player.SoundVolume);
    }
  }
  
  private void PauseAmbientSounds(bool state) {
    var eventData = new EventData ("OnSetPauseAmbientSoundsEvent");
    eventData.Data.Add ("state", state);
    Singleton<GameManager>.Instance.EventManager.CallOnSetPauseAmbientSoundsEvent(eventData);
  }
}
