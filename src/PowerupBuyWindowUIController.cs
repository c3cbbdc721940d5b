/*
 * Window for buying one power-up with gems or restoring it with a refill item. Start must run
 * first, because it finds the child objects that OpenForm fills: name, description, icon and price
 * for the power-up in Data["powerup"]. OpenForm then refreshes both buttons. Buying or using a
 * refill sets that power-up's counter and meter to 1, raises the change and repaint events and
 * closes the window. _isShowing makes OpenForm refuse a second opening while the window is up, and
 * the closing click handlers clear it. Game time is stopped between Show and Hide.
 */
using UnityEngine;
using LineX.EventController;
using TMPro;
using UnityEngine.UI;
using System.Collections.Generic;

public class PowerupBuyWindowUIController : BaseUIController
{
    # region Fields private

    // ссылки
    private GameData.PowerUpType _powerupType;
    private UIButton _powerupBuyButton;
    private TextMeshProUGUI _nameText;
    private TextMeshProUGUI _descriptionText;
    private TextMeshProUGUI _costText;
    private Image _Icon;

    // переменные
    private int _cost;
    private GameObject _popupPrefab;
    private GameObject _fon;
    private bool _isShowing;
    private Dictionary<GameData.PowerUpType, Vector3> _effectsPoses;

    private string _fromScreen;
    private bool _canBuy;

    private GameObject _resurrectPatch;
    private bool _oneBoots;

    // PowerUpRefill components
    private TextMeshProUGUI _refillCounter;
    private Button _refillButton;

    public static Vector3 BUY_POWERUP_EFFECT_DISTANCE = new Vector3(0, 70, 0);
    # endregion Fields

    # region Events

    /// <summary>
    /// Both refill lookups search under "PowerupBuyFon/Refill" on first access and stay null if it
    /// is missing; UpdateRefillButton checks for null, so the window still works without that
    /// block.
    /// </summary>
    private TextMeshProUGUI refillCounter
    {
        get
        {
            if (_refillCounter == null)
            {
                _refillCounter = transform.Find("PowerupBuyFon/Refill/PowerUpRefillCounter")?.GetComponent<TextMeshProUGUI>();
            }
            return _refillCounter;
        }
    }

    private Button refillButton
    {
        get
        {
            if (_refillButton == null)
            {
                _refillButton = transform.Find("PowerupBuyFon/Refill/UseRefillButton")?.GetComponent<Button>();
            }
            return _refillButton;
        }
    }

    #endregion Events

    #region Public memebers

    public override bool OpenForm(EventData e)
    {
        TryRescale();

        // Форма еще не показана
        if (_isShowing)
            return false;

        // Data must contain "powerup" with a value castable to PowerUpType.
        _powerupType = (GameData.PowerUpType)e.Data["powerup"];

        _resurrectPatch.SetActive(false);

        // _oneBoots only records whether the "one_boots" key was present.
        _oneBoots = e.Data.ContainsKey("one_boots");

        object from;
        // Without a "fromScreen" key, _fromScreen keeps the value from an earlier opening, which
        // ButtonCloseOnClick still reads.
        if (e.Data.TryGetValue("fromScreen", out from))
        {
            _fromScreen = (string)from;
            if (_fromScreen == "resurrect")
            {
                if (e.Data.ContainsKey("resurrect_patch"))
                {
                    // From "resurrect" with "resurrect_patch", only the patch is shown; the method
                    // returns before filling the texts and without setting _isShowing.
                    _resurrectPatch.SetActive(true);
                    return true;
                }
            }
        }

        // PowerupImages is indexed by the enum value minus one, so enum value 1 uses slot 0.
        _Icon.sprite = _fon.GetComponent<PowerupImagesContainer>().PowerupImages[(int)_powerupType - 1];
        _Icon.SetNativeSize();

        string descriptionText;
        if (_powerupType == GameData.PowerUpType.Boots)
        {
            _nameText.text = Localer.GetText("UpgradesBonuses.Jump");
            descriptionText = Localer.GetText("UpgradeBonusDescr.Jump");
        }
        else
        {
            //названия powerup матчат с ключами перевода powerup. Иначе нет смысла им прокидывать locale
            _nameText.text = Localer.GetText("UpgradesBonuses." + _powerupType.ToString());
            descriptionText = Localer.GetText("UpgradeBonusDescr." + _powerupType.ToString());
        }

        // "{0}" becomes the upgrade level plus 3; e.g. level 2 shows 5.
        descriptionText = descriptionText.Replace("{0}", (Singleton<GameManager>.Instance.Settings.User.PowerUpsUpgradeLevel[_powerupType] + 3).ToString());
        _descriptionText.text = descriptionText;

        // The price comes from the power-up's GemsCosts entry and is compared with the player's
        // gems by UpdateBuyButton.
        _cost = Singleton<GameManager>.Instance.GameData.XMLPowerUpData[_powerupType].GemsCosts;
        _costText.text = _cost.ToString();

        UpdateBuyButton();
        UpdateRefillButton();

        _isShowing = true;
        return true;
    }
    #endregion Public memebers

    #region UI callbacks

    private void Start()
    {
        // Start caches every fixed child reference and deactivates the window, so it starts
        // hidden.
        _isShowing = false;

        _effectsPoses = new Dictionary<GameData.PowerUpType, Vector3>();
        _effectsPoses.Add(GameData.PowerUpType.Bomb, new Vector3(17, -204));
        _effectsPoses.Add(GameData.PowerUpType.Boots, new Vector3(17, -104));
        _effectsPoses.Add(GameData.PowerUpType.Lightning, new Vector3(17, -6));
        _effectsPoses.Add(GameData.PowerUpType.Wind, new Vector3(17, 93));
        _effectsPoses.Add(GameData.PowerUpType.Zoom, new Vector3(17, 191));
        _effectsPoses.Add(GameData.PowerUpType.Tornado, new Vector3(17, 287));
        _effectsPoses.Add(GameData.PowerUpType.Morningstar, new Vector3(17, 384));

        var fon = transform.Find("PowerupBuyFon");
        _fon = fon.gameObject;

        _nameText = fon.Find("NameText").GetComponent<TextMeshProUGUI>();
        _descriptionText = fon.Find("DescriptionText").GetComponent<TextMeshProUGUI>();
        _costText = fon.Find("CostText").GetComponent<TextMeshProUGUI>();
        _Icon = fon.Find("Icon").GetComponent<Image>();
        _powerupBuyButton = transform.Find("PowerupBuyButton").GetComponent<UIButton>();

        _resurrectPatch = transform.Find("ResurrectPatch").gameObject;
        _resurrectPatch.SetActive(false);

        gameObject.SetActive(false);
    }

    public override void Show()
    {
        // Time stops before the show begins; Hide restarts it after base.Hide.
        Singleton<GameManager>.Instance.Player.TimeStop = true;
        base.Show();
    }

    public override void Hide()
    {
        base.Hide();
        Singleton<GameManager>.Instance.Player.TimeStop = false;
    }

    public void PowerupBuyButtonOnClick()
    {
        // When the player cannot afford it, the window closes and the shop is requested with the
        // same power-up instead.
        if (!_canBuy)
        {
            _isShowing = false;
            Hide();
            EventData eData = new EventData("OnOpenFormNeededEvent");
            eData.Data["form"] = UIConsts.FORM_ID.SHOP;
            eData.Data["powerup"] = _powerupType;
            Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eData);
            return;
        }

        MusicManager.playSound("buy_item_from_shop");

        Singleton<GameManager>.Instance.Settings.User.RemoveGems(_cost);

        MelvedexAnalyticsWrapper.SimpleProgression("gems_buy_powerup");
        // The second event carries the lowercased enum name, e.g. "gems_buy_powerup_bomb" for
        // Bomb.
        MelvedexAnalyticsWrapper.SimpleProgression("gems_buy_powerup_" + _powerupType.ToString().ToLower());

        RefillPoweUp();
        ButtonCloseOnClick();
    }
    #endregion

    # region Private members
    private void UpdateBuyButton()
    {
        if (_cost <= Singleton<GameManager>.Instance.Settings.User.GetGemsCount())
        {
            _costText.color = Color.white;
            _canBuy = true;
            // The unaffordable branch leaves the button's state alone; a click then takes the shop
            // branch because _canBuy is false.
            _powerupBuyButton.Enable();
        }
        else
        {
            _costText.color = Color.red;
            _canBuy = false;
        }
    }

    private void UpdateRefillButton()
    {
        // The refill count drives both the counter text and the button, which is interactable only
        // when the count is above zero.
        int refillCount = Singleton<GameManager>.Instance.Player.GetItemsCount(
            GameData.ItemType.refill_powerup, GameData.ItemGroup.None);

        if (refillCounter != null)
            refillCounter.text = refillCount.ToString();
        if (refillButton != null)
            refillButton.interactable = (refillCount > 0);
    }

    public void UseRefillButtonOnClick()
    {
        MusicManager.playSound("buy_item_from_shop");
        RefillPoweUp();
        // One refill item is removed after the refill, and the counter is redrawn before the
        // window closes.
        Singleton<GameManager>.Instance.Player.RemoveItem(GameData.ItemType.refill_powerup, 1);
        UpdateRefillButton();
        ButtonCloseOnClick();
    }

    private void RefillPoweUp()
    {
        // The counter and the meter are both set to 1, with OnPowerUpChangedEvent raised between
        // them and the meter repaint raised last.
        Singleton<GameManager>.Instance.Player.PowerUpCounter[_powerupType] = 1;
        var eData = new EventData("OnPowerUpChangedEvent");
        Singleton<GameManager>.Instance.EventManager.CallOnPowerUpChangedEvent(eData);

        // изменяем значение индикатора в меню паверапов на кнопке в GameUIController
        Singleton<GameManager>.Instance.Player.PowerUpMeter[_powerupType] = 1;
        Singleton<GameManager>.Instance.EventManager.CallOnRepaintPowerUpsMeter(null);
    }

    public void ButtonCloseOnClick()
    {
        _isShowing = false;
        Hide();

        // Only the "resurrect" origin schedules CallResurrectWindow, delayed by the show tween
        // time.
        if (!string.IsNullOrEmpty(_fromScreen))
        {
            if (_fromScreen == "resurrect")
            {
                Invoke("CallResurrectWindow", UIConsts.SHOW_TWEEN_TIME);
            }
        }
    }

    public void RaycastBlockerOnClick()
    {
        ButtonCloseOnClick();
    }

    void CallResurrectWindow()
    {
    }

    public void ButtonBuyGoldOnClick()
    {
        _isShowing = false;
        Hide();

        // Opens the shop with Boots and "resurrect_patch", the same keys that make OpenForm show
        // only the patch when it is reached from "resurrect".
        EventData eData = new EventData("OnOpenFormNeededEvent");
        eData.Data["form"] = UIConsts.FORM_ID.SHOP;
        eData.Data["powerup"] = GameData.PowerUpType.Boots;
        eData.Data["resurrect_patch"] = true;
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eData);
    }

    #endregion
}
