/*
 * Shows the detail popup for one upgrade: name, description, bonus, and the three prices coloured
 * by whether the player can pay them. ShowPopUp fills the fields and fades the panel in, while
 * Update hides it when the player taps outside both the panel and the item that opened it. Hide
 * fades out and destroys the object, then handles highlight events and the Stove tutorial steps.
 * Buying marks the upgrade purchased, hides the popup and raises OnUpgradeUnlockedEvent for other
 * code to act on.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenvarex;
using TMPro;
using System;

public class UpgradePopUpUIController : MonoBehaviour
{

    [SerializeField]
    private Image _upgradeIcon;
    [SerializeField]
    private TextMeshProUGUI _labelName;
    [SerializeField]
    private TextMeshProUGUI _labelDescription;
    [SerializeField]
    private TextMeshProUGUI _goldLabel;
    [SerializeField]
    private TextMeshProUGUI _woodLabel;
    [SerializeField]
    private TextMeshProUGUI _rockLabel;
    [SerializeField]
    private Image _goldIcon;
    [SerializeField]
    private Image _woodIcon;
    [SerializeField]
    private Image _rockIcon;
    [SerializeField]
    private Image _bonusIcon;
    [SerializeField]
    private TextMeshProUGUI _bonusName;
    [SerializeField]
    private TextMeshProUGUI _bonusDesc;
    [SerializeField]
    private Image _checkMark;
    [SerializeField]
    private TextMeshProUGUI _labelPurchased;
    [SerializeField]
    private Button _buttonBuy;

    [Space(20)]
    [SerializeField]
    private Color _whiteColor;
    [SerializeField]
    private Color _redColor;

    public UpgradesPanelUIController UpgradesPanelController;

    private UpgradeItem upgrade;
    public GameData.UpgradeName UpgradeName;
    private BonusesSO.BonusItem bonus;

    /// <summary>
    /// SetPurchased only ever sets this to true, so once bought it stays set for the popup's
    /// lifetime.
    /// </summary>
    private bool _purchased;

    private RectTransform _rectTransform;

    /// <summary>
    /// True during a fade; it blocks a second Show or Hide and the outside-tap check in Update.
    /// </summary>
    private bool _animating;

    private RectTransform _initiatorRectTransform;
    public RectTransform MyRectTransform
    {
        get
        {
            if (_rectTransform == null)
            {
                _rectTransform = gameObject.GetComponent<RectTransform>();
            }
            return _rectTransform;
        }
        set
        {
            _rectTransform = value;
        }
    }

    /// <summary>
    /// Subscribes in Awake and unsubscribes in OnDestroy rather than on enable, so the handlers
    /// stay attached while the object is inactive.
    /// </summary>
    void Awake()
    {
        EventManager.OnHideUpgradePopUpEvent += OnHideUpgradePopUpEvent;
        EventManager.OnResourceCollectedEvent += OnResourceCollectedEvent;
    }

    void OnDestroy()
	{
        EventManager.OnHideUpgradePopUpEvent -= OnHideUpgradePopUpEvent;
        EventManager.OnResourceCollectedEvent -= OnResourceCollectedEvent;
	}
    void Update()
    {
        if (!_animating)
        {
            if (Input.GetMouseButtonDown(0) || Input.touchCount > 0)
            {
                HideIfClickedOutside();
            }
        }
    }

    /// <summary>
    /// Loads the upgrade and its bonus, fills the labels, shifts the panel and fades it in. The
    /// initiator's rect is kept so taps on the item that opened the popup don't close it, and
    /// listeners get the upgrade highlighted with state 1.
    /// </summary>
    public void ShowPopUp(GameData.UpgradeName upgradeType, UpgradeItemUIController initiator)
    {
        UpgradeName = upgradeType;
        upgrade = Singleton<GameManager>.Instance.GameData.UpgradesData.GetUpgrade(upgradeType);
        bonus = Singleton<GameManager>.Instance.GameData.BonusesData.GetBonus(upgrade.BonusType);
        SetInfo();
        // Adds the upgrade's PanelOffset to the current anchored position rather than setting the
        // position outright.
        MyRectTransform.anchoredPosition += upgrade.PanelOffset;
        Show();
        _initiatorRectTransform = initiator.GetComponent<RectTransform>();
        gameObject.SetActive(true);

        EventData eData = new EventData("OnUpgradeHighlightedEvent");
        eData.Data.Add("upgrade", upgrade.Type);
        eData.Data.Add("state", 1);
        Singleton<GameManager>.Instance.EventManager.CallOnUpgradeHighlightedEvent(eData);
    }

    /// <summary>
    /// Deactivates the popup, whereas Hide destroys it.
    /// </summary>
    private void OnHideUpgradePopUpEvent(EventData eData)
    {
        if (gameObject.activeSelf)
        {
            gameObject.SetActive(false);
        }
    }

    private void OnResourceCollectedEvent(EventData eData)
    {
        UpdatePricesLabel();
    }

    private void SetInfo()
    {
        _upgradeIcon.sprite = upgrade.Icon;
        _labelName.text = Localer.GetText("UpgradeNames." + upgrade.Type.ToString());
        _labelDescription.text = Localer.GetText("UpgradesDescription." + upgrade.Type);

        _bonusIcon.sprite = bonus.Icon;
        _bonusName.text = Localer.GetText("UpgradesBonuses." + bonus.LocalerTextID);
        // The localised bonus description is a format string whose first placeholder receives
        // BonusAmount.
        _bonusDesc.text = string.Format(Localer.GetText("UpgradeBonusDescr." + bonus.LocalerTextID), upgrade.BonusAmount);

        // Progress 99 counts as purchased; otherwise prices are shown and the buy button depends
        // on affordability.
        _purchased = Singleton<GameManager>.Instance.Settings.GetUpgradeProgress(upgrade.Type.ToString()) == 99;
        if (_purchased)
        {
            SetPurchased(true);
        }
        else
        {
            SetPurchased(false);
            UpdatePricesLabel();
        }
    }

    private void UpdatePricesLabel()
    {
        _goldLabel.text = upgrade.Price[0].ToString();
        _woodLabel.text = upgrade.Price[1].ToString();
        _rockLabel.text = upgrade.Price[2].ToString();

        // Each price is white when the player holds enough of that resource, red otherwise.
        _goldLabel.color = Singleton<GameManager>.Instance.Player.Resources[ResourceType.Gold] >= upgrade.Price[0] ? _whiteColor : _redColor;
        _woodLabel.color = Singleton<GameManager>.Instance.Player.Resources[ResourceType.Wood] >= upgrade.Price[1] ? _whiteColor : _redColor;
        _rockLabel.color = Singleton<GameManager>.Instance.Player.Resources[ResourceType.Stone] >= upgrade.Price[2] ? _whiteColor : _redColor;

        // The buy button is interactable only when all three labels are white, and it shows only
        // if the upgrade is also not purchased, overriding what SetPurchased set.
        _buttonBuy.interactable = _goldLabel.color == _whiteColor && _woodLabel.color == _whiteColor && _rockLabel.color == _whiteColor;
        _buttonBuy.gameObject.SetActive(_buttonBuy.interactable && !_purchased);
    }

    /// <summary>
    /// Switches between the price view and the purchased view (check mark and label); passing false
    /// does not clear _purchased.
    /// </summary>
    private void SetPurchased(bool state)
    {
        if (state)
        {
            _purchased = state;
        }
        _goldLabel.enabled = !state;
        _woodLabel.enabled = !state;
        _rockLabel.enabled = !state;
        _goldIcon.enabled = !state;
        _woodIcon.enabled = !state;
        _rockIcon.enabled = !state;
        _buttonBuy.gameObject.SetActive(!state);
        _checkMark.enabled = state;
        _labelPurchased.enabled = state;
    }

    private void HideIfClickedOutside()
    {
        // Hides only when the pointer lies outside both the popup and the initiating item, both
        // measured with the UI camera.
        if ((!RectTransformUtility.RectangleContainsScreenPoint(MyRectTransform, Input.mousePosition, Singleton<GameManager>.Instance.GameFlow.GetUICamera()))
			&& (!RectTransformUtility.RectangleContainsScreenPoint(_initiatorRectTransform, Input.mousePosition, Singleton<GameManager>.Instance.GameFlow.GetUICamera())))
        {
            Hide();
        }
    }

    /// <summary>
    /// Fades alpha from 0 to 1 over half of HIDE_TWEEN_TIME; when done, it clears _animating and
    /// registers this as the panel's current popup.
    /// </summary>
    private void Show()
    {
        if (!_animating)
        {
            _animating = true;
            var cg = gameObject.GetComponent<CanvasGroup>();

            if (cg != null)
            {
                LeanTween.value(gameObject, 0, 1, UIConsts.HIDE_TWEEN_TIME / 2).setOnUpdate((val) =>
                {
                    cg.alpha = val;
                })
                .setOnComplete(() =>
                {
                    _animating = false;
                    if (UpgradesPanelController != null)
                    {
                        UpgradesPanelController.CurrentPopUp = this;
                    }
                });
            }
        }
    }

    /// <summary>
    /// Fades out from the current alpha and then destroys the object, or destroys it at once
    /// without a CanvasGroup. The events and tutorial steps below run immediately, not after the
    /// fade.
    /// </summary>
    public void Hide()
    {
        if (!_animating)
        {
            _animating = true;
            var cg = gameObject.GetComponent<CanvasGroup>();

            if (cg != null)
            {
                LeanTween.value(gameObject, cg.alpha, 0, UIConsts.HIDE_TWEEN_TIME / 2).setOnUpdate((val) =>
                {
                    cg.alpha = val;
                })
                .setOnComplete(() =>
                {
                    Destroy(gameObject);
                });
            }
            else
            {
                Destroy(gameObject);
            }
            // An unbought upgrade clears its highlight with state 0, and for the Stove the village
            // may show tutorial 8 again.
            if (!_purchased)
            {
                EventData eData = new EventData("OnUpgradeHighlightedEvent");
                eData.Data.Add("upgrade", upgrade.Type);
                eData.Data.Add("state", 0);
                Singleton<GameManager>.Instance.EventManager.CallOnUpgradeHighlightedEvent(eData);
                if (upgrade.Type == GameData.UpgradeName.Stove)
                {
                    UpgradesPanelController.village.TryShowTutorial_8();
                }
            }
			else
			{
                // A bought Stove marks tutorial 8 as shown, hides the golden arrow and, if
                // tutorial 1 is still pending, points it at the next-level button.
                if (upgrade.Type == GameData.UpgradeName.Stove)
				{
                    Singleton<GameManager>.Instance.Player.TutorialsShowed.Add(TutorialConsts.TUTORIAL_8);
                    EventData eventData = new EventData("OnHideGoldenArrow");
                    Singleton<GameManager>.Instance.EventManager.CallOnHideGoldenArrow(eventData);
                    if (!Singleton<GameManager>.Instance.Player.IsTutorialShowed(TutorialConsts.TUTORIAL_1))
                    {
                        EventData data = new EventData("OnTutorialNeededEvent");
                        data.Data["id"] = TutorialConsts.TUTORIAL_1;
                        data.Data["obj"] = transform.root.Find("/UICanvas/ButtonPlayNextLevel/ButtonPlayNextLevel").gameObject;
                        Singleton<GameManager>.Instance.EventManager.CallOnTutorialNeededEvent(data);
                    }
                }
			}
            
        }
    }

    /// <summary>
    /// Marks the upgrade purchased before Hide so Hide takes its purchased branch, then flags the
    /// panel about the new upgrade and raises the unlock event.
    /// </summary>
    public void ButtonBuyOnClick()
    {
        SetPurchased(true);
        Hide();
        UpgradesPanelController.newUpgradeWindow = true;
        EventData eData = new EventData("OnUpgradeUnlockedEvent");
        eData.Data.Add("upgrade", upgrade.Type);
        Singleton<GameManager>.Instance.EventManager.CallOnUpgradeUnlockedEvent(eData);
    }

    private void TryUnlock()
    {
        foreach (var item in Singleton<GameManager>.Instance.Settings.User.UpgradesProgress)
        {
            int val = item.Value;
        }
    }

}
