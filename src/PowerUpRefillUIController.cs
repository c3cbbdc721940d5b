/*
 * Shows a pre-level offer of one randomly rolled reward, which the player can take for a fixed gem
 * price or for watching a rewarded ad. OpenForm rolls the reward with GenerateReward unless the
 * event carries a "shop" key, then ReInit re-checks the gem price through UpdateBuyButton. The
 * rolled rewardType and _powerUpToRefill stay in fields until a button passes them to GiveReward.
 * GiveReward applies the reward to the player's board timer, flags or power-up meter, raises the
 * matching events and reports an analytics key built by SendStatistics. Game time is stopped once
 * the window has shown and restarted in Hide.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using LineX.EventController;
using UnityEngine.UI;
using UnityEngine.Events;
using static GameData;


public class PowerUpRefillUIController : BaseUIController
{

    UnityAction _callbackYes;
    // установка значения кнопки да по коду
    public void SetupCallbackYes(UnityAction callbackYes)
    {
        _callbackYes = callbackYes;
    }

    protected override void Awake()
    {
        base.Awake();
        // GenerateReward writes to _icon and _caption, so they are copied from the child window
        // here; reading powerUpsContainer also resolves and caches that child on first use.
        _icon = powerUpsContainer._icon;
        _caption = powerUpsContainer._caption;
        // Deactivating after base setup makes the window start hidden.
        gameObject.SetActive(false);
    }


    string _text;
    TextMeshProUGUI _caption;


    PowerUpsRefillWindow _powerUpsContainer;

    /// <summary>
    /// Finds the PowerUpsRefillWindow on the "WindowFon" child on first access and caches it; if
    /// the child or component is missing it stays null and the search repeats on the next access.
    /// </summary>
    PowerUpsRefillWindow powerUpsContainer
    {
        get
        {
            if (_powerUpsContainer == null)
            {
                _powerUpsContainer = transform.Find("WindowFon")
                    ?.GetComponent<PowerUpsRefillWindow>();
            }
            return _powerUpsContainer;
        }
    }

    /// <summary>
    /// Sends an OnDoubleResourceEvent whose Data has the given key ("wood", "stone", "gold" or
    /// "timer") set to true.
    /// </summary>
    void ShowTimerEvent(string parameter)
    {
        EventData eData = new EventData("OnDoubleResourceEvent");
        eData.Data[parameter] = true;
        Singleton<GameManager>.Instance.EventManager.CallOnDoubleResourceEvent (eData);
    }

   GameData.PowerUpType _powerUpToRefill; 
   Image _icon;

   /// <summary>
   /// 1 refills a power-up, 2 to 4 double wood, stone or gold, 5 opens the rune map, 6 adds bonus
   /// time; written by GenerateReward and read by GiveReward and SendStatistics.
   /// </summary>
   int rewardType;

    void GenerateReward()
    {
        // The x2 badge is hidden first; only the double-resource branches turn it back on.
        powerUpsContainer.x2.gameObject.SetActive(false);

        // The int overload of Random.Range excludes its upper bound, so maxValue 5 allows types up
        // to 4 and maxValue 7 allows types up to 6.
        int maxValue = 5;

        if (Singleton<GameManager>.Instance.Player.CurrentLevelNumber > 8)
        {
            maxValue = 7;
        }

        List<GameData.PowerUpType> unfilledPowerups = MatchHelperTools.GetUnfilledPowerups();
        // Type 1 can be rolled only when some power-up is unfilled, so the random index into
        // unfilledPowerups never meets an empty list.
        int minValue = 2;
        if (unfilledPowerups.Count > 0)
        {
            minValue = 1;
        }
        // Example: on level 9 with no unfilled power-ups the roll is Range(2, 7), giving 2 to 6;
        // on level 3 with one unfilled power-up it is Range(1, 5), giving 1 to 4.
        rewardType = UnityEngine.Random.Range(minValue, maxValue);

        if (rewardType == 1)
        {
            _powerUpToRefill = unfilledPowerups[UnityEngine.Random.Range(0, unfilledPowerups.Count)];

            // ставим текст
            string powerUpString = _powerUpToRefill.ToString();
            // Boots is shown to the player as "Jump"; SendStatistics applies the same renaming.
            if(powerUpString == GameData.PowerUpType.Boots.ToString()){
                powerUpString = "Jump";
            }
            _text = String.Format(Localer.GetText("refill_powerup_video"), powerUpString);
            _caption.text = _text;
            // The power-up sprite is picked by the enum's integer value.
            _icon.sprite = powerUpsContainer._powerUpSprites [(int)_powerUpToRefill];
        }
        else if (rewardType == 2)
        {
            powerUpsContainer.x2.gameObject.SetActive(true);


            // ставим текст
            _text = String.Format(Localer.GetText("double_resource_video"), "wood");
            _caption.text = _text;
            // iconSprites slots used here: 0 rune map, 1 bonus time, 2 wood, 3 stone, 4 gold.
            _icon.sprite = powerUpsContainer.iconSprites[2];
        }
        else if (rewardType == 3)
        {
            powerUpsContainer.x2.gameObject.SetActive(true);

            // ставим текст
            _text = String.Format(Localer.GetText("double_resource_video"), "stone");
            _caption.text = _text;
            _icon.sprite = powerUpsContainer.iconSprites[3];
        }
        else if (rewardType == 4)
        {
            powerUpsContainer.x2.gameObject.SetActive(true);

            // ставим текст
            _text = String.Format(Localer.GetText("double_resource_video"), "gold");
            _caption.text = _text;
            _icon.sprite = powerUpsContainer.iconSprites[4];
        }
        else if (rewardType == 5)
        {
            // ставим текст
            _text = Localer.GetText("rune_map_video");
            _caption.text = _text;
            _icon.sprite = powerUpsContainer.iconSprites[0];
        }
        else if (rewardType == 6)
        {
            // ставим текст
            _text = Localer.GetText("bonus_time_video");
            _caption.text = _text;
            _icon.sprite = powerUpsContainer.iconSprites[1];
        }
    }

    /// <summary>
    /// With a "shop" key the reward rolled on the earlier opening is kept, along with the caption
    /// and icon set for it; any other opening rolls a new one.
    /// </summary>
    public override bool OpenForm(EventData e)
    {
        TryRescale();

        if (!e.Data.ContainsKey("shop"))
        {
            GenerateReward();
        }

        ReInit();
        return true;
    }

    protected override void OnShowed()
    {
        base.OnShowed();

        // Time stops only after the show has finished; Hide clears the flag again.
        Singleton<GameManager>.Instance.Player.TimeStop = true;
    }

    public override void Hide()
    {
        // On level 8, if tutorial 33 has not been shown, closing raises the Tutor33 event;
        // otherwise above level Consts.FOUR, with tutorial 24 unseen and at least one resource
        // vein, it asks for tutorial 24 pointing at a cell of the first vein.
        if ((Singleton<GameManager>.Instance.Player.CurrentLevelNumber == 8) && (!Singleton<GameManager>.Instance.Player.IsTutorialShowed(TutorialConsts.TUTORIAL_33))) {
            Singleton<GameManager>.Instance.EventManager.CallOnTutor33Event(null);
        } else if (Singleton<GameManager>.Instance.Player.CurrentLevelNumber > Consts.FOUR && (!Singleton<GameManager>.Instance.Player.IsTutorialShowed(TutorialConsts.TUTORIAL_24)) && Singleton<GameManager>.Instance.Player.MatchBoardData.ResourceVeinsData.Count > 0) {
            EventData eData = new EventData("OnTutorialNeededEvent");
            eData.Data["id"] = TutorialConsts.TUTORIAL_24;
            // Cells[12] needs the first vein to hold at least 13 cells.
            eData.Data["obj"] = Singleton<GameManager>.Instance.Player.MatchBoardData.ResourceVeinsData[0].Cells[12].CellGameObject;
            Singleton<GameManager>.Instance.EventManager.CallOnTutorialNeededEvent(eData);
        }

        // The tutorial events are raised before base.Hide and before time resumes.
        base.Hide();
        Singleton<GameManager>.Instance.Player.TimeStop = false;
    }

    private void NoThanksOnClick()
    {
        Hide();
        Singleton<GameManager>.Instance.Player.TimeStop = false;
    }

    public override void ReInit()
    {
        // Refreshes _canBuy and the price colour against the current gem count.
        UpdateBuyButton();
        base.ReInit();
    }

    void RaycastBlockerOnClick()
    {
        Hide();
    }
    /// <summary>
    /// Single gem price for any reward offered here.
    /// </summary>
    static int GEMS_COST = 4;
    bool _canBuy;
    /// <summary>
    /// When the player cannot afford the price, the window closes and the shop form is requested
    /// with fromScreen "poweruprefill" instead. Otherwise the reward is given with gems set to
    /// true, so the analytics key uses the "gems_prelevel_" prefix, and only then are the gems
    /// removed.
    /// </summary>
    void SpendGemsOnClick()
    {
        if(!_canBuy)
        {
            Hide();
            EventData eData = new EventData("OnOpenFormNeededEvent");
            eData.Data["form"] = UIConsts.FORM_ID.SHOP;
            eData.Data["fromScreen"] = "poweruprefill";
            Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eData);
            return;
        }

        MusicManager.playSound("buy_item_from_shop");

        GiveReward(true);

        Singleton<GameManager>.Instance.Settings.User.RemoveGems(GEMS_COST);
        Hide();
    }
    void ButtonWatchAdOnClick()
    {
        // The reward is given and the window closed only when the ad reports success; on failure
        // the window stays open.
        Singleton<MelvedexAdsManager>.Instance.ShowRewardedAd(result =>
        {
            if (result)
            {
                GiveReward();
                Hide();
            }
        }, (int)RewardLocation.Pre_Level);
    }

    void GiveReward(bool gems = false)
    {
        // Uses the rewardType and _powerUpToRefill left by the last GenerateReward.
        if (rewardType == 1)
        {
            RefillPowerUp(_powerUpToRefill);
        }
        else if (rewardType == 2)
        {

            // The double-resource rewards share one timer: 300 seconds (5 * 60), marked as coming
            // from this window, with the doubled resource type.
            Singleton<GameManager>.Instance.Player.MatchBoardData.doubleResouceTimerData.timeLeft = 5 * 60f;
            Singleton<GameManager>.Instance.Player.MatchBoardData.doubleResouceTimerData.isPowerUpRefillTimer = true;
            Singleton<GameManager>.Instance.Player.MatchBoardData.doubleResouceTimerData.resourceType = ResourceType.Wood;
            ShowTimerEvent("wood");
        }
        else if (rewardType == 3)
        {
            Singleton<GameManager>.Instance.Player.MatchBoardData.doubleResouceTimerData.timeLeft = 5 * 60f;
            Singleton<GameManager>.Instance.Player.MatchBoardData.doubleResouceTimerData.isPowerUpRefillTimer = true;
            Singleton<GameManager>.Instance.Player.MatchBoardData.doubleResouceTimerData.resourceType = ResourceType.Stone;
            ShowTimerEvent("stone");
        }
        else if (rewardType == 4)
        {
            Singleton<GameManager>.Instance.Player.MatchBoardData.doubleResouceTimerData.timeLeft = 5 * 60f;
            Singleton<GameManager>.Instance.Player.MatchBoardData.doubleResouceTimerData.isPowerUpRefillTimer = true;
            Singleton<GameManager>.Instance.Player.MatchBoardData.doubleResouceTimerData.resourceType = ResourceType.Gold;
            ShowTimerEvent("gold");
        }
        else if (rewardType == 5)
        {
            // The rune map reward only sets two player flags and raises no event.
            Singleton<GameManager>.Instance.Player.EyeBallMapOpened = true;
            Singleton<GameManager>.Instance.Player.UnlockMapFreeButton = true;
        }
        else if (rewardType == 6)
        {
            // Bonus time reuses the same timer with 120 seconds (2 * 60) and timeFreezed set,
            // leaving resourceType as it was.
            Singleton<GameManager>.Instance.Player.MatchBoardData.doubleResouceTimerData.timeLeft = 2 * 60f;
            Singleton<GameManager>.Instance.Player.MatchBoardData.doubleResouceTimerData.timeFreezed = true;
            ShowTimerEvent("timer");
        }
        //statistics
        SendStatistics(rewardType, gems);
    }
    /// <summary>
    /// Builds the key as a prefix, "gems_prelevel_" or "rewarded_ad_prelevel_", plus the reward
    /// name. For type 1 that name is the power-up name with Boots as Jump, e.g. Boots bought with
    /// gems gives "gems_prelevel_Jump". A param outside 1 to 6 leaves the key empty, and it is
    /// still sent. Gem purchases are also reported through RewardedAdComplete.
    /// </summary>
    private void SendStatistics(int param, bool gems = false)
    {
        string stringKey = "";
        if (gems)
        {
            switch (param)
            {
                case 1:
                    string powerUpString = _powerUpToRefill.ToString();
                    if (powerUpString == GameData.PowerUpType.Boots.ToString())
                    {
                        powerUpString = "Jump";
                    }
                    stringKey = "gems_prelevel_" + powerUpString;
                    break;
                case 2:
                    stringKey = "gems_prelevel_doublewood";
                    break;
                case 3:
                    stringKey = "gems_prelevel_doublestone";
                    break;
                case 4:
                    stringKey = "gems_prelevel_doublegold";
                    break;
                case 5:
                    stringKey = "gems_prelevel_runemap";
                    break;
                case 6:
                    stringKey = "gems_prelevel_plus2minutes";
                    break;
            }
        }
        else
        {
            switch (param)
            {
                case 1:
                    string powerUpString = _powerUpToRefill.ToString();
                    if (powerUpString == GameData.PowerUpType.Boots.ToString())
                    {
                        powerUpString = "Jump";
                    }
                    stringKey = "rewarded_ad_prelevel_" + powerUpString;
                    break;
                case 2:
                    stringKey = "rewarded_ad_prelevel_doublewood";
                    break;
                case 3:
                    stringKey = "rewarded_ad_prelevel_doublestone";
                    break;
                case 4:
                    stringKey = "rewarded_ad_prelevel_doublegold";
                    break;
                case 5:
                    stringKey = "rewarded_ad_prelevel_runemap";
                    break;
                case 6:
                    stringKey = "rewarded_ad_prelevel_plus2minutes";
                    break;
            }
        }
        MelvedexAnalyticsWrapper.RewardedAdComplete(stringKey);
    }

    /// <summary>
    /// Raises OnPowerUpChangedEvent, then sets the power-up's meter to full (1) and asks for a
    /// repaint of the meters.
    /// </summary>
    private void RefillPowerUp(GameData.PowerUpType powerUp)
    {
        var eData = new EventData("OnPowerUpChangedEvent");
        Singleton<GameManager>.Instance.EventManager.CallOnPowerUpChangedEvent(eData);

        // изменяем значение индикатора в меню паверапов на кнопке в GameUIController
        Singleton<GameManager>.Instance.Player.PowerUpMeter[powerUp] = 1f;
        Singleton<GameManager>.Instance.EventManager.CallOnRepaintPowerUpsMeter(null);
    }

    private void UpdateBuyButton()
    {
        int _cost = GEMS_COST;
        // Example: with GEMS_COST 4, a player holding 4 gems can buy and sees a white price; with
        // 3 the price turns red and a click leads to the shop.
        if (_cost <= Singleton<GameManager>.Instance.Settings.User.GetGemsCount())
        {
            powerUpsContainer.cost.color = Color.white;
            _canBuy = true;
        }
        else
        {
            powerUpsContainer.cost.color = Color.red;
            _canBuy = false;
        }
    }
}
