/*
 * Builds a horizontally scrolling shop from shop item data and refreshes its slots when the gem
 * count changes. On close, it sends the player on to the form or screen that opened it. Awake
 * builds the slots once. OpenForm records how the shop was reached, and Show applies any running
 * flash-sale price to the box-of-gems slot. When tutorials are enabled, four tutorial steps run in
 * a chain, each started from the previous step's close callback. Closing stays blocked from the
 * first step until the last one closes. Player.TimeStop is set while the shop is open and is
 * cleared or set again on close, depending on which form follows.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ShopUIController : BaseUIController
{
    private const int TABS_COUNT = 1;
    /// <summary>
    /// Layout values in content-local units, used by CreateItemSlotsContainer: top row y, vertical
    /// gap, row height, downward shift for big treasure-pack slots, and horizontal gap.
    /// </summary>
    private const float firstRowPos = 112f;
    private const float rowPadding = 6f;
    private const float rowHeight = 220f;
    private const float treasurePackOffset = -114f;
    private const float colPadding = 8f;

    private ScrollRect _shopScrollRect;
    /// <summary>
    /// Holds one slot per shop item, in the enumeration order of XMLshopItemsData.
    /// TryToShowTutorial_48 indexes entry 3, so it needs at least four slots.
    /// </summary>
    private List<ItemSlotUIController> _tabsSlots;

    /// <summary>
    /// ButtonCloseOnClick compares this with "resurrect", "slotmachine", "outoftime" and
    /// "poweruprefill". Any other value falls through to the power-up branch.
    /// </summary>
    private string _fromScreen;
    private GameData.PowerUpType _powerupType;
    private bool resurrect_patch;
    private bool _eyeball;
    private bool _minigame;
    private string _minigamename;
    /// <summary>
    /// TryToShowTutorial_48 sets this, and only the close callback of tutorial 51 clears it. While
    /// it is true, ButtonCloseOnClick returns at once.
    /// </summary>
    private bool _blockClosing;

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Matches the subscription in Awake. The event is static, so it would otherwise keep
        // calling this destroyed instance.
        EventManager.OnGemsCountChangedEvent -= OnGemsCountChanged;
    }

    public override void Show()
    {
        Singleton<GameManager>.Instance.Player.TimeStop = true;

        base.Show();

        // FlashSaleEndTime holds ticks, as TryToShowTutorial_51 writes
        // DateTime.Now.AddHours(1).Ticks. Both tick counts are wrapped as TimeSpan, so the
        // subtraction gives the time left. For example, an end set one hour ahead gives about 60
        // minutes, which is above 0, so the sale price is shown.
        var endTime = new System.TimeSpan(Singleton<GameManager>.Instance.Player.FlashSaleEndTime);
        var nowTime = new System.TimeSpan(System.DateTime.Now.Ticks);
        var diff = endTime - nowTime;
        ItemSlotUIController slot = GetSlotItemByType(GameData.ShopItemType.BoxOfGems);
        if (diff.TotalMinutes > 0.0)
        {
            ShopItemData redusedItem = Singleton<GameManager>.Instance.GameData.FlashSaleData[GameData.ShopItemType.FlashSale];
            slot.SetRedusedPrice(redusedItem.Cost, redusedItem.Id.ToString());
        }
        else
        {
            // Once the sale has ended, the slot gets a cost of -1 and an empty id instead of the
            // flash-sale item.
            slot.SetRedusedPrice(-1f, "");
        }
    }

    protected override void OnShowed()
    {
        base.OnShowed();

        // The tutorial chain starts only after the show finishes and only when the user's
        // tutorials setting is on.
        if (Singleton<GameManager>.Instance.Settings.User.Tutorials)
            TryToShowTutorial_48();
    }

    public override bool OpenForm(EventData e)
    {
        TryRescale();

        // Every open resets the per-open state: fromScreen here, and resurrect_patch, powerup,
        // eyeball and minigame below. Values from an earlier open therefore never carry over.
        _fromScreen = "";

        // Only the presence of this key matters. Its value is ignored, and the same holds for
        // "eyeball" and "minigame".
        resurrect_patch = e.Data.ContainsKey("resurrect_patch");

        object fromScreen;
        if (e.Data.TryGetValue("fromScreen", out fromScreen))
            _fromScreen = (string)fromScreen;

        _powerupType = GameData.PowerUpType.None;
        object packagetype;
        if (e.Data.TryGetValue("powerup", out packagetype))
            _powerupType = (GameData.PowerUpType)packagetype;

        _eyeball = e.Data.ContainsKey("eyeball");

        _minigame = false;
        if (e.Data.ContainsKey("minigame"))
        {
            _minigame = true;
            // A "minigame" key is expected to come with a "minigameName" string, which is read
            // with the indexer.
            _minigamename = (string)e.Data["minigameName"];
        }

        MelvedexAnalyticsWrapper.StoreOpen();

        // Calls the gem handler directly with null, which it never reads, so amounts and the
        // description are refreshed on each open.
        OnGemsCountChanged(null);

        return true;
    }

    private void OnGemsCountChanged(EventData e)
    {
        // A null slot is logged and skipped, and the remaining slots are still updated.
        for (int i = 0; i < _tabsSlots.Count; i++)
        {
            if (_tabsSlots[i] != null)
            {
                _tabsSlots[i].UpdateAmounts();
            }
            else
            {
                Debug.LogError("item slot is null");
            }
        }

        ReinitTabsDescription();
    }

    private void Awake()
    {
        _powerupType = GameData.PowerUpType.None;

        for (int i = 1; i <= TABS_COUNT; i++)
        {
            Transform tab = transform.Find("ShopTabButton_" + i);
        }

        EventManager.OnGemsCountChangedEvent += OnGemsCountChanged;

        // Fills _tabsSlots, which OnGemsCountChanged, Show, ReInit and the tutorials all iterate
        // or index.
        CreateItemSlotsContainer();
        Reset();

        if (!Dynamic)
            gameObject.SetActive(false);
    }

    /// <summary>
    /// Lays slots out in columns. A column holds up to two small slots or one big treasure-pack
    /// slot. Each column adds its slot width plus colPadding to fullWidth, and all slots are then
    /// shifted to centre them.
    /// </summary>
    private void CreateItemSlotsContainer()
    {
        GameObject scrollRect = (GameObject)Instantiate(Resources.Load("Prefabs/UI/shop/ShopScrollRect"), transform, false);
        scrollRect.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-2f, -14f, 0);
        _shopScrollRect = scrollRect.GetComponent<ScrollRect>();

        _tabsSlots = new List<ItemSlotUIController>();
        int rowCount = 0;
        int colCount = 0;
        float fullWidth = 0;
        foreach (KeyValuePair<GameData.ShopItemType, ShopItemData> keyValuePair in Singleton<GameManager>.Instance.GameData.XMLshopItemsData)
        {
            bool isTreasurePack = GameData.IsTreasurePack(keyValuePair.Key);
            GameObject prefab = (GameObject)Instantiate(Resources.Load("Prefabs/UI/shop/ItemSlot" + (isTreasurePack ? "Big" : "Small")), _shopScrollRect.content, false);
            // The object is named after the item Id. TryToShowTutorial_49 passes this name to
            // SetBlockUI as the one element left usable.
            prefab.name = keyValuePair.Value.Id.ToString();
            ItemSlotUIController component = prefab.GetComponent<ItemSlotUIController>();
            // x is the column's left edge plus half the slot width plus colPadding. y steps down
            // one row height plus padding per row. For example, the first small slot sits at y
            // 112, and the second at 112 - 220 - 6 = -114.
            var pos = new Vector3(fullWidth + (component.SlotRectTransform.rect.width / 2f) + colPadding, firstRowPos - (rowHeight * rowCount) - (rowPadding * rowCount), 0);
            if (isTreasurePack)
            {
                // A big slot at the top of a column ends up at 112 - 114 = -2.
                pos += new Vector3(0f, treasurePackOffset, 0f);
            }
            rowCount += 1;
            prefab.GetComponent<RectTransform>().anchoredPosition3D = pos;
            component.InitItemSlot(keyValuePair.Value.Id, this, colCount);
            _tabsSlots.Add(component);
            // The column closes after a treasure pack or after a second small slot. rowCount then
            // returns to 0, and fullWidth grows by this slot's width plus 8.
            if (isTreasurePack || rowCount > 1)
            {
                rowCount = 0;
                colCount++;
                fullWidth += component.SlotRectTransform.rect.width + colPadding;
            }
        }
        //дорисовываем отступ последнего элемента
        fullWidth += colPadding;

        // The content width becomes the sum of all columns plus a trailing gap. A zero
        // normalizedPosition scrolls to the start.
        _shopScrollRect.content.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, fullWidth);
        _shopScrollRect.normalizedPosition = Vector2.zero;

        //расчет позиций items для корректного отображения - первые элементы от центра влево а вторые - вправо
        foreach (RectTransform child in _shopScrollRect.content)
        {
            // Positions were measured from x 0, so each child moves left by half the total width.
            // With fullWidth 832, for example, every slot shifts by -416.
            child.anchoredPosition3D += new Vector3(fullWidth / -2f, 0f, 0f);
        }
    }

    /// <summary>
    /// Linear search that returns the first slot with the given type, or null if none matches.
    /// </summary>
    private ItemSlotUIController GetSlotItemByType(GameData.ShopItemType itemType)
    {
        foreach (ItemSlotUIController itemSlot in _tabsSlots)
        {
            if (itemType == itemSlot.GetItemType())
            {
                return itemSlot;
            }
        }

        return null;
    }

    private bool IsEnoughGoldForPowerUp(GameData.PowerUpType atype)
    {
        // True when the user's gems cover the GemsCosts of this power-up. The type must have an
        // entry in XMLPowerUpData.
        return Singleton<GameManager>.Instance.Settings.User.GetGemsCount() >= Singleton<GameManager>.Instance.GameData.XMLPowerUpData[atype].GemsCosts;
    }

    public void RaycastBlockerOnClick()
    {
        ButtonCloseOnClick();
    }

    /// <summary>
    /// Runs in this order: the treasure-chest popup hides in reverse, the shop hides, and time
    /// restarts. The eyeball and minigame branches are independent, so both can run, and each stops
    /// time again after requesting its form. After them, at most one fromScreen branch runs, and
    /// the power-up branch runs only when none matched.
    /// </summary>
    public void ButtonCloseOnClick()
    {
        if (_blockClosing)
            return;

        EventData data = new EventData("OnHideTreasureChestPopupEvent");
        data.Data["reverse"] = true;
        Singleton<GameManager>.Instance.EventManager.CallOnHideTreasureChestPopupEvent(data);

        Hide();

        Singleton<GameManager>.Instance.Player.TimeStop = false;

        if (_eyeball)
        {
            Singleton<GameManager>.Instance.EventManager.CallOnSlideOutPanelsEvent(null);
            EventData myEvent = new EventData("OnEyeBallClickEvent");
            myEvent.Data["clicked"] = false;
            Singleton<GameManager>.Instance.EventManager.CallOnEyeBallClickEvent(myEvent);

            EventData data_2 = new EventData("OnOpenFormNeededEvent");
            data_2.Data["form"] = UIConsts.FORM_ID.EYEBALL_MAP_WINDOW;
            Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(data_2);

            Singleton<GameManager>.Instance.Player.TimeStop = true;
        }

        if (_minigame)
        {
            EventData data_2 = new EventData("OnOpenFormNeededEvent");
            data_2.Data["type"] = _minigamename;
            data_2.Data["skip"] = true;
            data_2.Data["form"] = UIConsts.FORM_ID.MINIGAME;
            Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(data_2);

            Singleton<GameManager>.Instance.Player.TimeStop = true;
        }

        if (!string.IsNullOrEmpty(_fromScreen) && _fromScreen == "resurrect")
        {
            // When coming back from resurrect with enough gems for Boots, the boots purchase form
            // opens. Otherwise the resurrect path is taken. Both run after a delay of
            // SHOW_TWEEN_TIME.
            if (IsEnoughGoldForPowerUp(GameData.PowerUpType.Boots))
            {
                Invoke("CallBuyBootsWindow", UIConsts.SHOW_TWEEN_TIME);
            }
            else
            {
                Invoke("CallResurrectWindow", UIConsts.SHOW_TWEEN_TIME);
            }
        }
        else if (!string.IsNullOrEmpty(_fromScreen) && _fromScreen == "slotmachine")
        {
            Invoke("CallSlotMachineWindow", UIConsts.SHOW_TWEEN_TIME);
        }
        else if (!string.IsNullOrEmpty(_fromScreen) && _fromScreen == "outoftime")
        {
            // The out-of-time form opens immediately, and time stays stopped for it.
            Singleton<GameManager>.Instance.Player.TimeStop = true;
            CallOutOfTimeWindow();
        }
        else if (!string.IsNullOrEmpty(_fromScreen) && _fromScreen == "poweruprefill")
        {
            CallPowerUpRefillWindow();
        }
        else if (_powerupType != GameData.PowerUpType.None)
        {
            EventData data_1 = new EventData("OnOpenFormNeededEvent");
            data_1.Data["form"] = UIConsts.FORM_ID.POWERUP_BUY;
            data_1.Data["powerup"] = _powerupType;
            // "one_boots" is added only when the shop was opened with a "resurrect_patch" key.
            if (resurrect_patch)
            {
                data_1.Data["one_boots"] = true;
            }
            Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(data_1);
        }
    }

    public void DailyRewardsButtonOnClick()
    {
        // Does nothing when GameFlow does not allow this button, for example while a tutorial
        // blocks the UI.
        if (!Singleton<GameManager>.Instance.GameFlow.IsClickAllowed("DailyRewardsButton"))
            return;

        Hide();

        // A table of exactly 30 entries selects the 30-day window prefab. Any other count selects
        // the 7-day one.
        var type = Singleton<GameManager>.Instance.Player.DailyRewardsTable.Count == 30 ? "DailyRewardsWindow" : "DailyRewards7Window";
        var prefab = Singleton<GameManager>.Instance.PrefabsCache.GetPrefab(type);

        var popup = UnityEngine.Object.Instantiate(prefab, transform.root.Find("/UICanvas"), false);

        // Unity's bool conversion of the object is false when instantiation gave null, so time is
        // stopped only when the popup exists.
        if (popup)
        {
            Singleton<GameManager>.Instance.Player.TimeStop = true;
            popup.GetComponent<BaseUIController>().Show();
        }
    }

    private void CallResurrectWindow()
    {
    }

    /// <summary>
    /// "fromShop" marks the out-of-time request as coming from this shop.
    /// </summary>
    private void CallOutOfTimeWindow()
    {
        EventData data_1 = new EventData("OnOpenFormNeededEvent");
        data_1.Data["form"] = UIConsts.FORM_ID.OUT_OF_TIME_WINDOW;
        data_1.Data["fromShop"] = true;
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(data_1);
    }
    
    private void CallPowerUpRefillWindow()
    {
        EventData data_1 = new EventData("OnOpenFormNeededEvent");
        data_1.Data["form"] = UIConsts.FORM_ID.POWER_UP_REFILL_WINDOW;
        data_1.Data["shop"] = true;
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(data_1);
    }

    /// <summary>
    /// Tags the request with fromScreen "resurrect", the same key and value this shop reads in
    /// OpenForm.
    /// </summary>
    private void CallBuyBootsWindow()
    {
        EventData data_1 = new EventData("OnOpenFormNeededEvent");
        data_1.Data["form"] = UIConsts.FORM_ID.POWERUP_BUY;
        data_1.Data["powerup"] = GameData.PowerUpType.Boots;
        data_1.Data["fromScreen"] = "resurrect";
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(data_1);
    }

    /// <summary>
    /// Re-initialises every slot and then the localized description, unlike OnGemsCountChanged,
    /// which only updates amounts.
    /// </summary>
    public override void ReInit()
    {
        base.ReInit();
        for (int i = 0; i < _tabsSlots.Count; i++)
        {
            _tabsSlots[i].ReInit();
        }

        ReinitTabsDescription();
    }

    private void ReinitTabsDescription()
    {
        // Needs a child named "ShopTabsDescription" with a TextMeshProUGUI. Its text comes from
        // the localizer.
        transform.Find("ShopTabsDescription").GetComponent<TextMeshProUGUI>().text = Localer.GetText("ShopTabsDescription");
    }

    private void TryToShowTutorial_48()
    {
        // Runs only on level 7 with SavedLevel -1, no in-app purchase, and tutorial 48 not yet
        // shown.
        if (Singleton<GameManager>.Instance.Player.CurrentLevelNumber == 7 &&
            Singleton<GameManager>.Instance.Player.SavedLevel == -1 &&
            !Singleton<GameManager>.Instance.Player.player_bought_inapp &&
            !Singleton<GameManager>.Instance.Player.IsTutorialShowed(TutorialConsts.TUTORIAL_48))
        {
            // An empty allow list blocks all UI, and scrolling is disabled so the highlighted slot
            // stays in place.
            Singleton<GameManager>.Instance.GameFlow.SetBlockUI(new List<string>());
            _shopScrollRect.horizontal = false;

            EventData data_5 = new EventData("OnTutorialNeededEvent");
            data_5.Data["id"] = TutorialConsts.TUTORIAL_48;
            data_5.Data["obj"] = _tabsSlots[3].gameObject;
            data_5.Data["offset"] = new Vector2(0f, -147f);
            // Closing this step turns scrolling back on and starts step 49.
            data_5.Data["closeCallback"] = new UnityEngine.Events.UnityAction(() =>
            {
                _shopScrollRect.horizontal = true;
                TryToShowTutorial_49();
            });
            Singleton<GameManager>.Instance.EventManager.CallOnTutorialNeededEvent(data_5);
            // Set after the tutorial request, so the shop cannot be closed until step 51 ends.
            _blockClosing = true;
        }
    }

    private void TryToShowTutorial_49()
    {
        ItemSlotUIController slot = GetSlotItemByType(GameData.ShopItemType.BagOfGems);
        _shopScrollRect.horizontal = false;
        // Gives the bag of gems a price of 0 under a tutorial id for this step.
        slot.SetRedusedPrice(0, "store_tutorial_bag_of_gems_collected");

        // Blocks everything except the bag slot, matched by the Id-based name given in
        // CreateItemSlotsContainer.
        Singleton<GameManager>.Instance.GameFlow.SetBlockUI(new List<string>() { slot.name });

        EventData data_5 = new EventData("OnTutorialNeededEvent");
        data_5.Data["id"] = TutorialConsts.TUTORIAL_49;
        data_5.Data["obj"] = slot.gameObject;
        data_5.Data["offset"] = new Vector2(80f, 0f);
        data_5.Data["closeCallback"] = new UnityEngine.Events.UnityAction(() =>
        {
            _shopScrollRect.horizontal = true;
            TryToShowTutorial_50();
        });
        Singleton<GameManager>.Instance.EventManager.CallOnTutorialNeededEvent(data_5);
    }

    private void TryToShowTutorial_50()
    {
        // Blocks all UI and targets the whole shop. Its close callback is the only step that
        // unlocks the UI.
        Singleton<GameManager>.Instance.GameFlow.SetBlockUI(new List<string>());
        _shopScrollRect.horizontal = false;

        EventData data_5 = new EventData("OnTutorialNeededEvent");
        data_5.Data["id"] = TutorialConsts.TUTORIAL_50;
        data_5.Data["obj"] = gameObject;
        data_5.Data["closeCallback"] = new UnityEngine.Events.UnityAction(() =>
        {
            Singleton<GameManager>.Instance.GameFlow.UnlockUI();
            _shopScrollRect.horizontal = true;
            TryToShowTutorial_51();
        });
        Singleton<GameManager>.Instance.EventManager.CallOnTutorialNeededEvent(data_5);
    }

    private void TryToShowTutorial_51()
    {
        ItemSlotUIController slot = GetSlotItemByType(GameData.ShopItemType.BoxOfGems);
        _shopScrollRect.horizontal = false;

        var endTime = new System.TimeSpan(Singleton<GameManager>.Instance.Player.FlashSaleEndTime);
        var nowTime = new System.TimeSpan(System.DateTime.Now.Ticks);
        var diff = endTime - nowTime;

        // If no sale time is left, a one-hour flash sale starts now, the box-of-gems slot gets the
        // sale price, and OnShowFlashSale is raised. For example, an end time in the past gives a
        // negative difference, so the new end becomes now plus one hour.
        if (diff.TotalHours <= 0f)
        {
            Singleton<GameManager>.Instance.Player.FlashSaleEndTime = System.DateTime.Now.AddHours(1).Ticks;
            ShopItemData redusedItem = Singleton<GameManager>.Instance.GameData.FlashSaleData[GameData.ShopItemType.FlashSale];
            slot.SetRedusedPrice(redusedItem.Cost, redusedItem.Id.ToString());

            Singleton<GameManager>.Instance.EventManager.CallOnShowFlashSale(new EventData("OnShowFlashSale"));
        }

        EventData data_5 = new EventData("OnTutorialNeededEvent");
        data_5.Data["id"] = TutorialConsts.TUTORIAL_51;
        data_5.Data["obj"] = GetSlotItemByType(GameData.ShopItemType.BoxOfGems).gameObject;
        data_5.Data["offset"] = new Vector2(80f, 0f);
        data_5.Data["closeCallback"] = new UnityEngine.Events.UnityAction(() =>
        {
            _shopScrollRect.horizontal = true;
            // Closing is allowed again only here, at the end of the chain.
            _blockClosing = false;
        });
        Singleton<GameManager>.Instance.EventManager.CallOnTutorialNeededEvent(data_5);
    }
}
