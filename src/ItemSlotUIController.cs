/*
 * One pack in the shop, made by ShopUIController from Resources/Prefabs/UI/shop/ItemSlotSmall (gem
 * packs) or ItemSlotBig (treasure packs) and named after its ShopItemType. It shows the pack of
 * GameData.XMLshopItemsData: its name, what it holds (gems; gold, wood, stone and refills for a
 * treasure pack), its marks and its price. A reduced price is kept on the pack's data with the
 * store product it is then sold as (the flash sale's, or 0 and an analytics name for the shop
 * tutorial's free bag); -1 means none, and with one the old price shows beside the new. Its
 * ButtonBuy click, unless a tutorial blocks the slot: a pack that costs nothing, or any pack in a
 * cheat build, is handed over at once; any other goes to the store through MelvedexIAPManager,
 * which grants it only on a paid answer.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ItemSlotUIController : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _nameText;
    [SerializeField] private Image _icon;
    [SerializeField] private TextMeshProUGUI _gemsText;
    [SerializeField] private TextMeshProUGUI _goldText;
    [SerializeField] private TextMeshProUGUI _woodText;
    [SerializeField] private TextMeshProUGUI _stoneText;
    [SerializeField] private TextMeshProUGUI _refillPowerupText;
    [SerializeField] private TextMeshProUGUI _refillTimerText;
    [SerializeField] private TextMeshProUGUI _priceText;
    [SerializeField] private TextMeshProUGUI _oldPriceText;
    [SerializeField] private GameObject _bestDealMark;
    [SerializeField] private GameObject _mostPopularMark;
    [SerializeField] private GameObject _removeAdsMark;

    private GameData.ShopItemType _itemType = GameData.ShopItemType.None;

    public RectTransform SlotRectTransform
    {
        get { return transform as RectTransform; }
    }

    /// <summary>
    /// The shop places the slot itself (column is its column there), so the slot only keeps the
    /// pack it sells.
    /// </summary>
    public void InitItemSlot(GameData.ShopItemType id, ShopUIController owner, int column)
    {
        _itemType = id;
        _icon.sprite = Resources.Load<Sprite>("art/shop/" + id);
        ReInit();
    }

    public GameData.ShopItemType GetItemType()
    {
        return _itemType;
    }

    private ShopItemData Data
    {
        get { return Singleton<GameManager>.Instance.GameData.XMLshopItemsData[_itemType]; }
    }

    public void ReInit()
    {
        _nameText.text = Localer.GetText("ShopItemName" + _itemType);
        UpdateAmounts();
    }

    /// <summary>
    /// price -1 (with "") removes the reduction; marketItem names what the reduced pack is sold as.
    /// </summary>
    public void SetRedusedPrice(float price, string marketItem)
    {
        Data.ReducedPrice = price;
        Data.ReducedMarketItem = marketItem;
        UpdatePrice();
    }

    public void UpdateAmounts()
    {
        ShopItemData data = Data;
        SetAmount(_gemsText, data.Gem);
        SetAmount(_goldText, data.Gold);
        SetAmount(_woodText, data.Wood);
        SetAmount(_stoneText, data.Stone);
        SetAmount(_refillPowerupText, data.RefillPowerup);
        SetAmount(_refillTimerText, data.RefillTimer);
        _bestDealMark.SetActive(data.BestDeal);
        _mostPopularMark.SetActive(data.MostPopular);
        _removeAdsMark.SetActive(data.RemoveAds);
        UpdatePrice();
    }

    private void SetAmount(TextMeshProUGUI label, int amount)
    {
        label.gameObject.SetActive(amount > 0);
        label.text = amount.ToString();
    }

    private bool IsReduced
    {
        get { return Data.ReducedPrice >= 0f; }
    }

    private void UpdatePrice()
    {
        ShopItemData data = Data;
        _oldPriceText.gameObject.SetActive(IsReduced);
        _oldPriceText.text = "$" + data.Cost;
        if (!IsReduced)
        {
            _priceText.text = "$" + data.Cost;
        }
        else if (data.ReducedPrice == 0f)
        {
            _priceText.text = Localer.GetText("UI.Free");
        }
        else
        {
            _priceText.text = "$" + data.ReducedPrice;
        }
    }

    private void ButtonBuyOnClick()
    {
        if (!Singleton<GameManager>.Instance.GameFlow.IsClickAllowed(gameObject.name))
        {
            return;
        }
        MusicManager.playSound("button_click");

        ShopItemData data = Data;
        if (IsReduced && data.ReducedPrice == 0f)
        {
            // The free pack is given once: its reduction goes, and its name is recorded.
            Singleton<MelvedexIAPManager>.Instance.GrantItem(data);
            Singleton<GameManager>.Instance.Player.AddAnalyticsEvent(data.ReducedMarketItem);
            SetRedusedPrice(-1f, "");
        }
        else if (MatchCheats.IsCheatEnabled)
        {
            // Unlimited purchases in cheat builds, as the sale windows do.
            Singleton<MelvedexIAPManager>.Instance.GrantItem(data);
            if (!Singleton<GameManager>.Instance.Player.player_bought_inapp)
            {
                Singleton<GameManager>.Instance.Player.player_bought_inapp = true;
                MelvedexAnalyticsWrapper.PlayersFirstIAP();
            }
        }
        else if (Enhance.Purchases.IsSupported())
        {
            string productId = IsReduced ? data.ReducedMarketItem : data.Id.ToString();
            // The manager grants a paid pack itself, and the counters follow their events.
            Singleton<MelvedexIAPManager>.Instance.OnPurchaseItem(result => { }, productId, data);
        }
        else
        {
            Debug.Log("Enhance purchases are not supported!");
        }
    }
}
