/*
 * Shows a pop-up over a map obstacle listing what clearing it takes, and turns the player's choice
 * into game events. OnShowObstaclePopupEvent reads the required counts, requirement kind and
 * position from the event. It sets _woodBridge, _stoneBridge and _goldBridge by comparing each
 * count with the board-collected plus held amount, then calls Show. Show rebuilds the visuals for
 * one of three cases (mini-game, gold payment at a river, or item with optional wood) and enables
 * or greys the OK button. ButtonOkOnClick then raises either an open-form event for the mini-game
 * or an item-used event carrying the counts.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ObstaclePopUpUIController : BasePopUpController
{
    private int _obstacleId;
    private string _itemName;
    private GameData.ItemType _itemType;
    private GameObject _iconItem;
    private GameObject _labelItem;
    private GameObject _character;
    private GameObject _bubble;
    private GameObject _buttonOk;
    private GameObject _obstacleName;
    private GameObject _background;
    private GameObject _puzzleIcon;

    /// <summary>
    /// Set true in OnShowObstaclePopupEvent when enough of that resource is available; read by Show
    /// for the button state and by ButtonOkOnClick to choose which counts to send. They are set
    /// false when that resource falls short, and by OnHideObstaclePopupEvent and ReInit.
    /// </summary>
    private bool _woodBridge;
    private bool _stoneBridge;
    private bool _goldBridge;

    /// <summary>
    /// Required counts from the show event, stored as float though the event supplies boxed ints;
    /// labels print them with ToString, so 5 shows as "5".
    /// </summary>
    private float _woodCount;
    private float _goldCount;
    private float _stoneCount;
    /// <summary>
    /// Starts equal to _obsName, but addBackGround prefixes it with "ob_pop_" in place, so after
    /// Show it holds the background sprite key.
    /// </summary>
    private string _type;
    private string _obsName;
    private GameObject _woodplanks;
    private GameObject _requiresText;
    private GameObject woodLabel;
    /// <summary>
    /// Requirement kind from the event, compared with "minigame", "resource" and "item+resource";
    /// any other value falls to the item branch of Show.
    /// </summary>
    private string _required;

    /// <summary>
    /// Local positions of the required-item icon and its label inside the pop-up.
    /// </summary>
    private readonly Vector3 _iconItemPos = new Vector3(-220, -206, 0);
    private readonly Vector3 _iconLabelPos = new Vector3(-113, -206, 0);
    private TextMeshProUGUI characterText;
    private bool _tutor37lock;

    void Start()
    {
        ClickOutside = true;
        MouseOutside = false;
        ReInit();
        _obstacleName = HelperFunctions.GetChildGameObject(gameObject, "ObstacleName");
        // Child names are looked up exactly as written and must match the prefab.
        _labelItem = HelperFunctions.GetChildGameObject(gameObject, "labrlItem");
        _requiresText = HelperFunctions.GetChildGameObject(gameObject, "Text");
        woodLabel = HelperFunctions.GetChildGameObject(gameObject, "woodLabel");
        // The pop-up starts hidden and becomes visible only through Show; the lookups above skip
        // inactive objects, so they come first.
        gameObject.SetActive(false);
    }

    void Update()
    {
        UpdateInput();
    }

    /// <summary>
    /// Hides first, then raises exactly one kind of request: the mini-game branch returns early, so
    /// mini-games send no item-used event and close no tutorial step. The item branch hides once it
    /// has read the resource flags, which hiding clears.
    /// </summary>
    public void ButtonOkOnClick()
    {
        _tutor37lock = false;
        
        if (_required == "minigame")
        {
            Hide();
            EventData minigameEventData = new EventData("OnOpenFormNeededEvent");
            minigameEventData.Data["type"] = _obsName;
            minigameEventData.Data["form"] = UIConsts.FORM_ID.MINIGAME;
            minigameEventData.Data["obstacleId"] = _obstacleId;
            Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(minigameEventData);
            return;
        }

        // Each count is added only when its flag is set, so an obstacle whose wood requirement was
        // not met sends just the item name and id.
        EventData closekeyEventData = new EventData("OnObstacleItemUsedEvent");
        closekeyEventData.Data["itemName"] = _itemName;
        closekeyEventData.Data["obstacleId"] = _obstacleId;
        if (_woodBridge)
        {
            // Waterfall and item+resource river send wood under "riverwood", other wood obstacles
            // under "woodCount". Example: a waterfall needing 5 wood with the flag set sends
            // riverwood = 5.
            if (_obsName == "waterfall" || (_obsName == "river" && _required == "item+resource"))
            {
                closekeyEventData.Data["riverwood"] = _woodCount;
            }
            else
            {
                closekeyEventData.Data["woodCount"] = _woodCount;
            }
        }

        if (_stoneBridge)
        {
            closekeyEventData.Data["stoneCount"] = _stoneCount;
        }

        if (_goldBridge)
        {
            closekeyEventData.Data["goldCount"] = _goldCount;
        }

        Hide();
        Singleton<GameManager>.Instance.EventManager.CallOnObstacleItemUsedEvent(closekeyEventData);

        // On level four using the item also closes tutorial step TUTORIAL_28 and logs an analytics
        // event, after the item-used event is raised.
        if (Singleton<GameManager>.Instance.Player.CurrentLevelNumber == Consts.FOUR)
        {
            EventData tutorialCompleteEvent = new EventData("OnTutorialCloseNeededEvent");
            tutorialCompleteEvent.Data["id"] = TutorialConsts.TUTORIAL_28;
            Singleton<GameManager>.Instance.EventManager.CallOnTutorialCloseNeededEvent(tutorialCompleteEvent);
            
            Singleton<GameManager>.Instance.Player.AddAnalyticsEvent("tutorial_lvl4_pickaxe_used");
        }

    }

    public override void Show(Vector3 pos)
    {
        // Clears what an earlier Show built: icons and labels are hidden for reuse, while the
        // character and bubble are destroyed and rebuilt only when a branch needs them.
        if (_iconItem != null)
        {
            _iconItem.SetActive(false);
        }

        if (_labelItem != null)
        {
            _labelItem.SetActive(false);
        }

        if (woodLabel != null)
        {
            woodLabel.SetActive(false);
        }

        if (_woodplanks != null)
        {
            _woodplanks.SetActive(false);
        }

        if (_character != null)
        {
            GameObject.Destroy(_character);
        }

        if (_bubble != null)
        {
            GameObject.Destroy(_bubble);
        }

        gameObject.SetActive(true);
        // addBackGround must run after _type is set from the event, because it rewrites _type with
        // the prefix.
        addBackGround();
        addObstacleName();

        if (_required == "minigame")
        {
            // Button text is the solve text, replaced by the fix text for watermill. Mini-games
            // are never greyed out, so label alpha is forced to 1 and the button enabled.
            _buttonOk.GetComponent<UIButton>().Label = Localer.GetText("ObstaclePopupSolve");
            if (_obsName == "watermill")
            {
                _buttonOk.GetComponent<UIButton>().Label = Localer.GetText("ObstaclePopupFixButton");
            }

            // Only gate adds a character; river, castle and waterfall mini-games pass this check
            // but show no character.
            if (_obsName == "river" || _obsName == "gate" || _obsName == "castle" || _obsName == "waterfall")
            {
                if (_obsName == "gate")
                {
                    if (_character != null)
                    {
                        GameObject.Destroy(_character);
                    }

                    _character = MatchAnimFabrik.InstantiateObjectWithName(
                        "DLG_GATEKEEPER_Main", gameObject);
                    // Index 1 puts the gatekeeper just above the background, which addBackGround
                    // has made the first child.
                    _character.transform.SetSiblingIndex(1);
                    _character.transform.localPosition =
                        new Vector3(-153f, 31f, 0);
                    if (_bubble != null)
                    {
                        GameObject.Destroy(_bubble);
                    }

                    _bubble = MatchAnimFabrik.InstantiateObjectWithName(
                        "Bubble", gameObject);
                    _bubble.transform.localPosition =
                        new Vector3(110f, 100f, 0);
                    characterText = _bubble.GetComponentInChildren<TextMeshProUGUI>();
                    characterText.text = Localer.GetText("Obstacle.Gatekeeper");
                }
            }

            var label = HelperFunctions.GetChildGameObject(_buttonOk, "Label").GetComponent<TextMeshProUGUI>();
            label.color = new Color(label.color.r, label.color.g, label.color.b, 1f);
            _buttonOk.GetComponent<Button>().interactable = true;

            addPuzzleIcon();
            // The requirement text is hidden and the puzzle chest icon is shown instead of an item
            // icon.
            _requiresText.SetActive(false);
        }
        else if (_obsName == "river" && _required == "resource")
        {
            // Gold payment to cross a river. _itemName is overwritten with "icon_gold" before the
            // icon and label are built, so the label reads the gold count followed by the
            // localized gold name, and the ferryman replaces any earlier character.
            _buttonOk.GetComponent<UIButton>().Label = Localer.GetText("ObstaclePopupPayButton");
            _itemName = "icon_gold";
            addIconImage(_iconItemPos);
            addIconLabel(_iconLabelPos);
            Image img = _iconItem.GetComponent<Image>();
            var imgColor = img.color;
            var label = HelperFunctions.GetChildGameObject(_buttonOk, "Label").GetComponent<TextMeshProUGUI>();
            if (_character != null)
            {
                GameObject.Destroy(_character);
            }

            _character = MatchAnimFabrik.InstantiateObjectWithName(
                "DLG_FERRYMAN_Main", gameObject);
            _character.transform.SetSiblingIndex(1);
            _character.transform.localPosition =
                new Vector3(-153f, 31f, 0);
            if (_character != null)
            {
                GameObject.Destroy(_bubble);
            }

            _bubble = MatchAnimFabrik.InstantiateObjectWithName(
                "Bubble", gameObject);
            _bubble.transform.localPosition =
                new Vector3(110f, 100f, 0);
            characterText = _bubble.GetComponentInChildren<TextMeshProUGUI>();
            characterText.text = Localer.GetText("Obstacle.Ferryman");


            var labelColor = label.color;
            // Only _goldBridge decides here: enough gold gives full alpha and an enabled button,
            // otherwise icon and label drop to half alpha and the button is disabled.
            if (_goldBridge)
            {
                imgColor.a = 1f;
                labelColor.a = 1f;
                _buttonOk.GetComponent<Button>().interactable = true;
            }
            else
            {
                imgColor.a = 0.5f;
                labelColor.a = 0.5f;
                _buttonOk.GetComponent<Button>().interactable = false;
            }

            img.color = imgColor;
            label.color = labelColor;

            _requiresText.SetActive(true);
            if (_puzzleIcon != null)
            {
                _puzzleIcon.SetActive(false);
            }
        }
        else
        {
            // The item comes from the saved board data for this obstacle id, so _obstacleId must
            // index ObstaclesData before Show runs.
            _itemName = Singleton<GameManager>.Instance.Player.MatchBoardData.ObstaclesData[_obstacleId].Item;
            _itemType = GameData.GetInventoryItemFromString(_itemName);

            // Build text for bridges, waterfall and item+resource river. The planks icon and wood
            // label appear only for waterfall and item+resource river, which need both an item and
            // wood.
            if ((_obsName == "river" && _required == "item+resource") ||
                (_obsName == "woodbridge") || _obsName == "waterfall" || _obsName == "stonebridge")
            {
                _buttonOk.GetComponent<UIButton>().Label = Localer.GetText("ObstaclePopupBuildButton");
                if (_obsName == "waterfall" || (_obsName == "river" && _required == "item+resource"))
                {
                    addWoodPlanks();
                    addWoodLabel();
                }
            }
            else
            {
                _buttonOk.GetComponent<UIButton>().Label = Localer.GetText("ObstaclePopupUseButton");
            }

            addIconImage(_iconItemPos);
            addIconLabel(_iconLabelPos);
            Image img = _iconItem.GetComponent<Image>();
            var imgColor = img.color;
            var label = HelperFunctions.GetChildGameObject(_buttonOk, "Label").GetComponent<TextMeshProUGUI>();
            var labelColor = label.color;
            Color color;
            // Passes if the player holds the item or the wood or stone flag is set. A woodbridge
            // with enough wood but no item takes the plain branch below and gets an enabled
            // button.
            if (Singleton<GameManager>.Instance.Player.ObstacleItems.Contains(_itemType)
                || _woodBridge || _stoneBridge)
            {
                // Item and wood: all full and enabled. Wood but no item: planks full, icon and
                // label half, disabled. Item but no wood: icon full, planks and label half,
                // disabled. Neither but the stone flag set: enabled.
                if (_obsName == "waterfall" ||
                    (_obsName == "river" && _required == "item+resource"))
                {
                    color = _woodplanks.GetComponent<Image>().color;
                    if (Singleton<GameManager>.Instance.Player.ObstacleItems.Contains(_itemType) &&
                        _woodBridge)
                    {
                        color.a = 1f;
                        imgColor.a = 1f;
                        labelColor.a = 1f;
                        _buttonOk.GetComponent<Button>().interactable = true;
                        _woodplanks.GetComponent<Image>().color = color;
                    }
                    else if (!Singleton<GameManager>.Instance.Player.ObstacleItems.Contains(_itemType) &&
                             _woodBridge)
                    {
                        color.a = 1f;
                        imgColor.a = 0.5f;
                        labelColor.a = 0.5f;
                        _buttonOk.GetComponent<Button>().interactable = false;
                        _woodplanks.GetComponent<Image>().color = color;
                    }
                    else if (Singleton<GameManager>.Instance.Player.ObstacleItems.Contains(_itemType) &&
                             !_woodBridge)
                    {
                        color.a = 0.5f;
                        imgColor.a = 1f;
                        labelColor.a = 0.5f;
                        _buttonOk.GetComponent<Button>().interactable = false;
                        _woodplanks.GetComponent<Image>().color = color;
                    }
                    else if (_stoneBridge)
                    {
                        color.a = 1f;
                        imgColor.a = 1f;
                        labelColor.a = 1f;
                        _buttonOk.GetComponent<Button>().interactable = true;
                        _woodplanks.GetComponent<Image>().color = color;
                    }
                }
                else
                {
                    // Plain item obstacles and the other bridges: any one of item, wood flag or
                    // stone flag is enough.
                    imgColor.a = 1f;
                    labelColor.a = 1f;
                    _buttonOk.GetComponent<Button>().interactable = true;
                }
            }
            else
            {
                // Nothing available: planks (when shown), icon and label all go to half alpha and
                // the button stays disabled.
                if (_obsName == "waterfall" ||
                    (_obsName == "river" && _required == "item+resource"))
                {
                    color = _woodplanks.GetComponent<Image>().color;
                    color.a = 0.5f;
                    _woodplanks.GetComponent<Image>().color = color;
                }

                imgColor.a = 0.5f;
                labelColor.a = 0.5f;
                _buttonOk.GetComponent<Button>().interactable = false;
            }

            img.color = imgColor;
            label.color = labelColor;
            
            // Item cases show the requirement text and hide any puzzle icon left from an earlier
            // mini-game show.
            _requiresText.SetActive(true); 
            if (_puzzleIcon != null)
            {
                _puzzleIcon.SetActive(false);
            }           
        }

        // Position is applied last, after every child has been built, using the value corrected in
        // OnShowObstaclePopupEvent.
        gameObject.GetComponent<RectTransform>().anchoredPosition3D = pos;
    }

    /// <summary>
    /// Creates the planks image once and reuses it on later shows; the sprite and layout are
    /// reapplied every time.
    /// </summary>
    private void addWoodPlanks()
    {
        RectTransform itemTransform;
        Image itemImage;
        if (_woodplanks == null)
        {
            _woodplanks = new GameObject();
            _woodplanks.name = "WoodPlanks";
            _woodplanks.transform.parent = gameObject.transform;
            itemTransform = _woodplanks.AddComponent<RectTransform>();
            itemImage = _woodplanks.AddComponent<Image>();
        }
        else
        {
           
            itemTransform = _woodplanks.GetComponent<RectTransform>();
            itemImage = _woodplanks.GetComponent<Image>();
        }

        _woodplanks.SetActive(true);

        Sprite sprite = Singleton<GameManager>.Instance.PrefabsCache.GetItemSprite("wood");
        itemImage.sprite = sprite;

        itemTransform.anchoredPosition3D = new Vector3(0, 0, 0);
        itemTransform.pivot = new Vector2(0.5f, 0.5f);
        itemTransform.anchorMin = new Vector2(0.5f, 0.5f);
        itemTransform.anchorMax = new Vector2(0.5f, 0.5f);
        itemTransform.anchoredPosition3D = new Vector3(-76f, -201f, 0);

        // The background goes back to first child so the newly placed image draws above it.
        _background.transform.SetAsFirstSibling();
        // SetNativeSize sizes the rect to the sprite, then scale is reset to 1.
        itemImage.SetNativeSize();
        itemImage.transform.localScale = new Vector3(1, 1, 1);
    }
    
    /// <summary>
    /// Same create-once pattern as addWoodPlanks, with the TreasureChestPuzzle sprite placed left
    /// of the planks slot.
    /// </summary>
    private void addPuzzleIcon()
    {
        RectTransform itemTransform;
        Image itemImage;
        if (_puzzleIcon == null)
        {
            _puzzleIcon = new GameObject();
            _puzzleIcon.name = "PuzzleIcon";
            _puzzleIcon.transform.parent = gameObject.transform;
            itemTransform = _puzzleIcon.AddComponent<RectTransform>();
            itemImage = _puzzleIcon.AddComponent<Image>();
        }
        else
        {
            itemTransform = _puzzleIcon.GetComponent<RectTransform>();
            itemImage = _puzzleIcon.GetComponent<Image>();
        }

        _puzzleIcon.SetActive(true);

        Sprite sprite = Singleton<GameManager>.Instance.PrefabsCache.GetItemSprite("TreasureChestPuzzle");
        itemImage.sprite = sprite;

        itemTransform.anchoredPosition3D = new Vector3(0, 0, 0);
        itemTransform.pivot = new Vector2(0.5f, 0.5f);
        itemTransform.anchorMin = new Vector2(0.5f, 0.5f);
        itemTransform.anchorMax = new Vector2(0.5f, 0.5f);
        itemTransform.anchoredPosition3D = new Vector3(-140f, -201f, 0);

        _background.transform.SetAsFirstSibling();
        itemImage.SetNativeSize();
        itemImage.transform.localScale = new Vector3(1, 1, 1);
    }

    private void addObstacleName()
    {
        // The name is localized from _obsName, the raw type from the event, not from the prefixed
        // _type.
        _obstacleName.GetComponent<TextMeshProUGUI>().text = Localer.GetText(_obsName);
    }

    /// <summary>
    /// The sprite key is "ob_pop_" plus the type, so type "river" gives "ob_pop_river". Because
    /// _type itself is rewritten, a second call without resetting it would ask for
    /// "ob_pop_ob_pop_river"; OnShowObstaclePopupEvent resets it before each Show.
    /// </summary>
    private void addBackGround()
    {
        RectTransform itemTransform;
        Image itemImage;
        if (_background == null)
        {
            _background = new GameObject();
            _background.name = "background";
            _background.transform.parent = gameObject.transform;
            itemTransform = _background.AddComponent<RectTransform>();
            itemImage = _background.AddComponent<Image>();
        }
        else
        {
            itemTransform = _background.GetComponent<RectTransform>();
            itemImage = _background.GetComponent<Image>();
        }


        _type = "ob_pop_" + _type;
        Sprite sprite = Singleton<GameManager>.Instance.PrefabsCache.GetObstacleSprite(_type);
        itemImage.sprite = sprite;

        itemTransform.anchoredPosition3D = new Vector3(0, 0, 0);
        itemTransform.pivot = new Vector2(0.5f, 0.5f);
        // Anchored at the top centre and moved 210 units down, unlike the other images, which are
        // anchored at the centre.
        itemTransform.anchorMin = new Vector2(0.5f, 1f);
        itemTransform.anchorMax = new Vector2(0.5f, 1f);
        itemTransform.anchoredPosition3D = new Vector3(0f, -210f, 0);

        _background.transform.SetAsFirstSibling();
        itemImage.SetNativeSize();
        itemImage.transform.localScale = new Vector3(1, 1, 1);
    }

    /// <summary>
    /// Prefixes the localized item name with the count for woodbridge, stonebridge and gold-paid
    /// river; other obstacles show the name alone. Example: stonebridge with _stoneCount 3 shows
    /// "3" followed by the localized item name.
    /// </summary>
    private void addIconLabel(Vector3 pos)
    {
        _labelItem.SetActive(true);
        TextMeshProUGUI label = _labelItem.GetComponent<TextMeshProUGUI>();
        if (_obsName == "woodbridge")
        {
            label.text = string.Format("{0} {1}", _woodCount.ToString(), Localer.GetText(_itemName));
        }
        else if (_obsName == "stonebridge")
        {
            label.text = string.Format("{0} {1}", _stoneCount.ToString(), Localer.GetText(_itemName));
        }
        else if (_obsName == "river" && _required == "resource")
        {
            label.text = string.Format("{0} {1}", _goldCount.ToString(), Localer.GetText(_itemName));
        }
        else
        {
            label.text = Localer.GetText(_itemName);
        }
    }

    /// <summary>
    /// Fills the wood label with the count and the localized "OB_wood" text, so 4 wood shows "4"
    /// followed by that text.
    /// </summary>
    private void addWoodLabel()
    {
        woodLabel.SetActive(true);
        var woodTransform = woodLabel.GetComponent<RectTransform>();
        TextMeshProUGUI woodtext = woodLabel.GetComponent<TextMeshProUGUI>();
        woodtext.text = string.Format("{0} {1}", _woodCount.ToString(), Localer.GetText("OB_wood"));
        woodLabel.SetActive(true);
        TextMeshProUGUI woodLabelTemp = woodLabel.GetComponent<TextMeshProUGUI>();
    }

    /// <summary>
    /// Creates the icon once; later calls reactivate it. The sprite comes from _itemName, so
    /// callers set _itemName first, as both item branches of Show do.
    /// </summary>
    private void addIconImage(Vector3 pos)
    {
        RectTransform itemTransform;
        Image itemImage;
        if (_iconItem == null)
        {
            _iconItem = new GameObject();
            _iconItem.name = "iconItem";
            _iconItem.transform.parent = gameObject.transform;
            itemTransform = _iconItem.AddComponent<RectTransform>();
            itemImage = _iconItem.AddComponent<Image>();
        }
        else
        {
            _iconItem.SetActive(true);
            itemTransform = _iconItem.GetComponent<RectTransform>();
            itemImage = _iconItem.GetComponent<Image>();
        }

        Sprite sprite = MatchAnimFabrik.InstantiateInventoryItemSprite(_itemName);
        itemImage.sprite = sprite;

        itemTransform.anchoredPosition3D = new Vector3(0, 0, 0);
        itemTransform.pivot = new Vector2(0.5f, 0.5f);
        itemTransform.anchorMin = new Vector2(0.5f, 0.5f);
        itemTransform.anchorMax = new Vector2(0.5f, 0.5f);
        itemTransform.anchoredPosition3D = pos;

        itemImage.SetNativeSize();
        // Scaled to 0.7 after SetNativeSize, so the item icon draws smaller than its sprite.
        itemImage.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
    }

    /// <summary>
    /// Deactivates; hiding a shown pop-up raises OnHideObstaclePopupEvent, so the board's obstacle
    /// strategy knows it is closed and the resource flags are cleared. Built children stay.
    /// </summary>
    public override void Hide()
    {
        bool shown = gameObject.activeSelf;
        gameObject.SetActive(false);
        if (shown)
            Singleton<GameManager>.Instance.EventManager.CallOnHideObstaclePopupEvent(new EventData("OnHideObstaclePopupEvent"));
    }

    private void OnShowObstaclePopupEvent(EventData e)
    {
        // Each count key is optional; a missing key leaves the previous count and flag untouched.
        if (e.Data.ContainsKey("woodCount"))
        {
            // The unboxing cast needs a boxed int in the event data; any other numeric type throws
            // InvalidCastException.
            _woodCount = (int)e.Data["woodCount"];
            // Available amount is the board's collected resources plus the player's stock.
            // Example: 3 collected and 2 held against a woodCount of 5 sets the flag; a total of 4
            // clears it.
            if ((Singleton<GameManager>.Instance.Player.SavedActiveLevelData.BoardData
                     .CollectedResources[ResourceType.Wood] +
                 Singleton<GameManager>.Instance.Player.Resources[ResourceType.Wood]) >= _woodCount)
            {
                _woodBridge = true;
            }
            else
            {
                _woodBridge = false;
            }
        }

        if (e.Data.ContainsKey("stoneCount"))
        {
            _stoneCount = (int)e.Data["stoneCount"];
            if ((Singleton<GameManager>.Instance.Player.SavedActiveLevelData.BoardData
                     .CollectedResources[ResourceType.Stone] +
                 Singleton<GameManager>.Instance.Player.Resources[ResourceType.Stone]) >= _stoneCount)
            {
                _stoneBridge = true;
            }
            else
            {
                _stoneBridge = false;
            }
        }

        if (e.Data.ContainsKey("goldCount"))
        {
            _goldCount = (int)e.Data["goldCount"];
            if ((Singleton<GameManager>.Instance.Player.SavedActiveLevelData.BoardData
                     .CollectedResources[ResourceType.Gold] +
                 Singleton<GameManager>.Instance.Player.Resources[ResourceType.Gold]) >= _goldCount)
            {
                _goldBridge = true;
            }
            else
            {
                _goldBridge = false;
            }
        }

        // These keys are read without a ContainsKey check, so every show event must carry them,
        // with x and y as boxed floats.
        _required = (string)e.Data["required"];
        _type = (string)e.Data["type"];
        _obsName = _type;
        _obstacleId = (int)e.Data["obstacleId"];
        Vector3 pos = new Vector3((float)e.Data["x"], (float)e.Data["y"], 0);
        pos = UiCorrect(pos);
        Show(pos);
        // On level five, opening the pop-up closes tutorial step TUTORIAL_45, after Show has run.
        if (Singleton<GameManager>.Instance.Player.CurrentLevelNumber == Consts.FIVE)
        {
            EventData tutorialCompleteEvent = new EventData("OnTutorialCloseNeededEvent");
            tutorialCompleteEvent.Data["id"] = TutorialConsts.TUTORIAL_45;
            Singleton<GameManager>.Instance.EventManager.CallOnTutorialCloseNeededEvent(tutorialCompleteEvent);
        }
    }

    private void OnHideObstaclePopupEvent(EventData e)
    {
        // Clears the three flags so the next show starts with nothing marked as affordable.
        _woodBridge = false;
        _stoneBridge = false;
        _goldBridge = false;
        Hide();
    }

    public override void ReInit()
    {
        _woodBridge = false;
        _goldBridge = false;
        _stoneBridge = false;
        // The root rect takes the size of the ObstaclePopUpFon child before base.ReInit runs.
        FonGameObject = HelperFunctions.GetChildGameObject(gameObject, "ObstaclePopUpFon");
        GetComponent<RectTransform>().sizeDelta = FonGameObject.GetComponent<RectTransform>().sizeDelta;
        base.ReInit();
        // -1 marks no obstacle; the button starts with the use text and disabled until Show sets
        // it.
        _obstacleId = -1;
        _buttonOk = HelperFunctions.GetChildGameObject(gameObject, "ButtonOk");

        _buttonOk.GetComponent<UIButton>().Label = Localer.GetText("ObstaclePopupUseButton");
        _buttonOk.GetComponent<Button>().interactable = false;
    }

    void Awake()
    {
        _tutor37lock = false;
        // Subscribes in Awake, before Start deactivates the object, so show events still reach the
        // hidden pop-up; OnDestroy removes both handlers.
        EventManager.OnShowObstaclePopupEvent += OnShowObstaclePopupEvent;
        EventManager.OnHideObstaclePopupEvent += OnHideObstaclePopupEvent;
    }

    void OnDestroy()
    {
        EventManager.OnShowObstaclePopupEvent -= OnShowObstaclePopupEvent;
        EventManager.OnHideObstaclePopupEvent -= OnHideObstaclePopupEvent;
    }
    
    /// <summary>
    /// Moves the origin to the centre of the design resolution with y pointing up: x becomes x
    /// minus half the width, y becomes half the height minus y. With a width of 1000, x 700 becomes
    /// 200.
    /// </summary>
    private Vector3 LocalToFixed(Vector3 pos)
    {
        pos.x = (UIConsts.DESIGN_RESOLUTION.x / 2 - pos.x) * -1.0f;
        pos.y = UIConsts.DESIGN_RESOLUTION.y / 2 - pos.y;

        return pos;
    }
}
