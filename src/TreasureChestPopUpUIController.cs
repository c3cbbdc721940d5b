/*
 * Runs a popup over a treasure chest on the match board. Awake subscribes it to the show and hide
 * chest events. The show handler stores the chest, board, type, target and flip data, and Show
 * then sets the OK button from the player's key count. On click the popup hides and either spends
 * a key, asks for the shop, or asks for the minigame. Spending a key runs flyTreasure, which takes
 * one key out of the inventory bar and tweens a key image from its slot to the chest, using the
 * fields the show handler stored.
 */
using System.Collections.Generic;
using System;
using TMPro;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;


public class TreasureChestPopUpUIController : BasePopUpController
{
    int _chestId;
    /// <summary>
    /// Set in Show by counting the player's items of _itemType, and read on click, so a key is
    /// spent only when Show counted at least one.
    /// </summary>
    int _keysCount;
    string _itemName;
    /// <summary>
    /// Assigned only for key chests in the show handler; for other chest types it keeps
    /// whatever value it had before.
    /// </summary>
    GameData.ItemType _itemType;

    GameObject _iconItem;
    GameObject _labelItem;
    GameObject _buttonOk;
    /// <summary>
    /// Offsets from the popup centre: the icon sits 100 units left, and the count label sits 50
    /// right and 28 up.
    /// </summary>
    Vector3 _iconItemPos = new Vector3(-100, 0, 0);
    Vector3 _iconLabelPos = new Vector3(50f, 28, 0f);

    private Vector3 _finalPos;
    /// <summary>
    /// Taken from the show event; when true, the flying key image is mirrored and its horizontal
    /// offset onto the chest changes sign.
    /// </summary>
    private bool _flipped;
    GameObject _btnInventory;
    private TreasureChestType chestType;
    private MatchBoard board;
    private Cell chestCenterCell;

    void Start()
    {
        MouseOutside = true;
        ReInit();
        // Stays hidden until the show event arrives; the handlers were already added in Awake.
        gameObject.SetActive(false);
        _labelItem = transform.Find("labrlItem").gameObject;
    }

    void Update()
    {
        UpdateInput();
    }

    public void TCButtonOkOnClick()
    {
        // Hiding comes first, so the popup closes whichever branch follows.
        Hide();
        if (chestType == TreasureChestType.TCT_ItemKey) {
            if (_keysCount > 0) //расходуем ключи
            {
                // The key-used event carries the chest id and the item type cast to int.
                EventData e = new EventData("OnChestKeyUsedEvent");
                e.Data["chestId"] = _chestId;
                e.Data["itemType"] = (int)_itemType;
                GameManager.Instance.EventManager.CallOnChestKeyUsedEvent(e);
                // flyTreasure depends on board and chestCenterCell stored by the show handler.
                flyTreasure();
            }
            else
            {
                // With no keys counted, the shop form is requested instead.
                EventData e = new EventData("OnOpenFormNeededEvent");
                e.Data["form"] = UIConsts.FORM_ID.SHOP;
                GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(e);
            }
        }
        else { //Если сокровищница сокровищница
            // Chests that are not key chests open the minigame form, tagged with the chest id and
            // the "treasure_chest" type.
            EventData e = new EventData("OnOpenFormNeededEvent");
            e.Data["chestId"] = _chestId;
            e.Data["type"] = "treasure_chest";
            e.Data["form"] = UIConsts.FORM_ID.MINIGAME;
            GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(e);
        }
    }

    public override void Show(Vector3 pos)
    {
        gameObject.SetActive(true);
        // _labelItem is assigned in Start, so this check covers a call to Show that happens before
        // Start.
        if (_labelItem != null)
        {
            _labelItem.SetActive(false);
        }
            
        TextMeshProUGUI label = HelperFunctions.GetChildGameObject(_buttonOk, "Label").GetComponent<TextMeshProUGUI>();
        Color c = label.color;
        if (chestType == TreasureChestType.TCT_ItemKey)
        {
            _buttonOk.GetComponent<UIButton>().Label = Localer.GetText("UseKey");
            // Example: a player holding three gold chest keys gets _keysCount 3 and full label
            // alpha; with none, the label drops to 0.65 alpha and the button leads to the shop.
            if (GameManager.Instance.Player.ObstacleItems.Contains(_itemType) && GameManager.Instance.Player.ObstacleItems.Count(i => i == _itemType) > 0)
            {// если есть ключи, 
                _keysCount = GameManager.Instance.Player.ObstacleItems.Count(i => i == _itemType);
                _buttonOk.GetComponent<Button>().interactable = true;
                c.a = 1;
            }
            else
            {//если нет ключей
                _keysCount = 0;
                _buttonOk.GetComponent<Button>().interactable = true;
                c.a = 0.65f;
            }

            label.color = c;
            addIconImage(_iconItemPos);
            addIconLabel(_iconLabelPos);
        }
        else {
            // Other chest types always get an enabled button, and the count label stays hidden
            // from the step above.
            _buttonOk.GetComponent<UIButton>().Label = Localer.GetText("PopupTreasureChest");
            _buttonOk.GetComponent<Button>().interactable = true;
            c.a = 1;
            label.color = c;
        }
        // addIconImage reuses one child object, so this second call only places it again at the
        // same spot.
        addIconImage(_iconItemPos);
        // pos has already been passed through UiCorrect by the show handler.
        gameObject.GetComponent<RectTransform>().anchoredPosition3D = pos;
    }

    /// <summary>
    /// Centres the anchors and pivot, gives the label a 200 by 50 box at pos, and writes the
    /// localized "popup_" + item name text followed by the key count, for example "... 3".
    /// </summary>
    private void addIconLabel(Vector3 pos)
    {
        RectTransform RTComp = _labelItem.GetComponent<RectTransform>();
        var textTMP = _labelItem.GetComponent<TextMeshProUGUI>();
        _labelItem.SetActive(true);
        RTComp.anchoredPosition3D = new Vector3(0, 0, 0);
        RTComp.pivot = new Vector2(0.5f, 0.5f);
        RTComp.anchorMin = new Vector2(0.5f, 0.5f);
        RTComp.anchorMax = new Vector2(0.5f, 0.5f);
        RTComp.sizeDelta = new Vector2(200f, 50f);
        RTComp.anchoredPosition3D = pos;
        textTMP.text = Localer.GetText("popup_" + _itemName) + " " + _keysCount.ToString();
        textTMP.transform.localScale = new Vector3(1, 1, 1);
    }
            
    /// <summary>
    /// Creates the icon child on first use and reuses it on later shows. The sprite depends on the
    /// chest type. Size is zeroed and then SetNativeSize sizes the icon to its sprite.
    /// </summary>
    private void addIconImage(Vector3 pos)
    {
        RectTransform RTComp;
        Image ImageController;
        if (_iconItem == null)
        {
            _iconItem = new GameObject();
            _iconItem.name = "iconItem";
            _iconItem.transform.parent = gameObject.transform;
            RTComp = _iconItem.AddComponent<RectTransform>();
            ImageController = _iconItem.AddComponent<Image>();
        }
        else
        {
            RTComp = _iconItem.GetComponent<RectTransform>();
            ImageController = _iconItem.GetComponent<Image>();
        }


        Sprite s;
        if (chestType == TreasureChestType.TCT_ItemKey)
        {
            s = MatchAnimFabrik.InstantiateInventoryItemSprite("treasure_chest_key");
            ImageController.sprite = s;
        }
        else {
            s = GameManager.Instance.PrefabsCache.GetItemSprite("TreasureChestPuzzle");
            ImageController.sprite = s;
        }
        RTComp.anchoredPosition3D = new Vector3(0, 0, 0);
        RTComp.pivot = new Vector2(0.5f, 0.5f);
        RTComp.anchorMin = new Vector2(0.5f, 0.5f);
        RTComp.anchorMax = new Vector2(0.5f, 0.5f);
        RTComp.sizeDelta = new Vector2(0, 0);
        RTComp.anchoredPosition3D = pos;
        ImageController.SetNativeSize();
        ImageController.transform.localScale = new Vector3(1, 1, 1);

    }

    public override void Hide()
    {
        // Moves the popup to the shared start position before deactivating it.
        gameObject.GetComponent<RectTransform>().anchoredPosition3D = UIConsts.START_POSITION;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Expects the event data to hold chestId, board, finalX, finalY, flipped, chestCenterCell, x
    /// and y. The chest type is read from the player's board data indexed by chestId.
    /// </summary>
    void OnShowTreasureChestPopupEvent(EventData e)
    {
        _chestId = (int)e.Data["chestId"];
        board = (MatchBoard)e.Data["board"];
        chestType = GameManager.Instance.Player.MatchBoardData.TreasureChestsData[_chestId].Type;
        if (chestType == TreasureChestType.TCT_ItemKey)
        {
            _itemType = GameData.ItemType.gold_treasure_chest_key;
            _itemName = GameData.GetStringFromInventoryItem(_itemType);
        }

        _finalPos = new Vector3((float)e.Data["finalX"], (float)e.Data["finalY"], 0);
        _flipped = (bool)e.Data["flipped"];
        chestCenterCell = (Cell)e.Data["chestCenterCell"];

        Vector3 pos = new Vector3((float)e.Data["x"], (float)e.Data["y"], 0);
        pos = UiCorrect(pos);
        Show(pos);
    }
    void OnHideTreasureChestPopupEvent(EventData e)
    {
        Hide();
    }

    /// <summary>
    /// Sizes the popup to its background, then finds the inventory under the sibling
    /// "match_3_main_menu". It resets _chestId to -1 after the base re-init and looks up the OK
    /// button.
    /// </summary>
    public override void ReInit()
    {
        FonGameObject = HelperFunctions.GetChildGameObject(gameObject, "TreasureChestPopUpFon");
        GetComponent<RectTransform>().sizeDelta = FonGameObject.GetComponent<RectTransform>().sizeDelta;
        _btnInventory = transform.parent.Find("match_3_main_menu").transform.Find("Inventory").gameObject;
        base.ReInit();
        _chestId = -1;
        _buttonOk = HelperFunctions.GetChildGameObject(gameObject, "TCButtonOk");
    }

    /// <summary>
    /// Marks the board's chest as working and asks for a 2-second add-to-bag effect. It then picks
    /// the first inventory slot holding the key type as the start of the flight.
    /// </summary>
    void flyTreasure()
    {
        if(board != null ) {
            board.MatchBoardData.IsChestWorks = true;
        }
        EventData eData1 = new EventData("OnNeedAddItemToBagEvent");
        eData1.Data["time"] = 2f;
        GameManager.Instance.EventManager.CallOnNeedAddItemToBagEvent(eData1);
        InventoryBotController inventory = _btnInventory.GetComponent<InventoryBotController>();
        List<InventorySlot> slotList = inventory._slotList;
        Dictionary<string, List<GameObject>> dictionary = inventory._InventoryItemsContainerList;

        InventorySlot needSlot = null;
        GameData.ItemType needItemType = _itemType;
        for (int i = 0; i < slotList.Count; i++)
        {
            if (slotList[i].GetItemType() == needItemType)
            {
                needSlot = slotList[i];
                break;
            }
        }
        _itemName = GameData.GetStringFromInventoryItem(_itemType);
        Vector3 startPos = ((needSlot.transform).GetComponent<RectTransform>()).anchoredPosition3D;
        //Нам нужно удалить ключ из инвентаря и нарисовать его на поле. Потом удаляем объект. Аниматор запустить надо@

        GameObject currentTreasureImage = addTreasureImage(Vector3.zero, needSlot.transform);
        // The image is created under the slot so it starts at the slot's position. SetParent keeps
        // its world position while moving it under the popup's parent, where it can outlive the
        // slot destroyed below.
        currentTreasureImage.transform.SetParent(gameObject.transform.parent.transform);

        // Starts the flight 85 units above the image's anchored position under its new parent.
        startPos = currentTreasureImage.transform.GetComponent<RectTransform>().anchoredPosition3D + new Vector3(0, 85f, 0);

        // Removes one entry from the key's list in the inventory containers, or drops the whole
        // entry when it was the last one.
        if (dictionary[_itemName].Count > 1)
        {
            dictionary[_itemName].RemoveAt(0);
        }
        else
        {
            dictionary[_itemName] = null;
            dictionary.Remove(_itemName);
        }
        bool IsSlotOnTheRight = inventory.IsSlotToTheRight(needSlot);
        if (_flipped)
        {
            currentTreasureImage.transform.Rotate(new Vector3(0f, 1f, 0f), 180f);
        }

        // With seven or fewer slots a slot is added; otherwise the bar scrolls to Count minus 8,
        // so ten slots scroll to index 2.
        if (inventory._slotList.Count - 1 < 7)
        {
            inventory.Addslot();
        }
        else {
            inventory.ScrollUpgradesToIndex((inventory._slotList.Count - 8), IsSlotOnTheRight);
        }
        inventory.DestroySlot(needSlot);

        inventory.UpdateButtons();
        // Aims at a point 0.55 right of and 0.25 below the chest centre cell in world units, with
        // the x sign changed when the chest is flipped.
        Vector3 centerOffset = Vector3.zero;
        centerOffset.x = 0.55f;
        centerOffset.y = -0.25f;
        if (_flipped)
        {
            centerOffset.x *= -1;
        }
        Vector3 chestPos = board.ConvertPositionFromLocalToScreenSpace(chestCenterCell.transform.position + centerOffset);
        // After 0.4 seconds the key tweens from startPos to the chest's screen position over the
        // shared fly time. On arrival its animator is reset, the gold-key rotation plays, and the
        // image is destroyed 3 seconds later.
        LeanTween.delayedCall(0.4f, () =>
        {
            LeanTween.value(currentTreasureImage, startPos, chestPos, UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME)
            .setEase(UIConsts.EFFECTS_FLY_OBSTACLE_EASE)
            .setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_DELAY_TIME)
            .setOnUpdate((Vector3 val) =>
            {
                currentTreasureImage.GetComponent<RectTransform>().anchoredPosition3D = val;
            })
            .setOnComplete(() =>
            {
                currentTreasureImage.GetComponent<Animator>().Rebind();
                if (_itemType == GameData.ItemType.gold_treasure_chest_key)
                {
                    currentTreasureImage.GetComponent<Animator>().Play("GoldKeyRotation");
                }
                Destroy(currentTreasureImage, 3f);
            });
        });
    }

    /// <summary>
    /// Instantiates the key animation prefab under the given parent at local zero and gives it an
    /// Image at native size. It then scales the size by the default camera size divided by the
    /// current orthographic size, so a camera zoomed out to twice the default halves the image.
    /// </summary>
    private GameObject addTreasureImage(Vector3 pos, Transform parentTransform)
    {
        GameObject go = Instantiate(Resources.Load("Prefabs/Match3/ObstaclesAnims/keyRotation"), parentTransform, false) as GameObject;
        go.name = "_iconTreasure";
        RectTransform RTComp = go.AddComponent<RectTransform>();
        Image ImageController = go.AddComponent<Image>();
        Sprite cellSprite;
        if (_itemType == GameData.ItemType.gold_treasure_chest_key)
        {
            cellSprite = Resources.Load<Sprite>("art/match3/obstacles_animations/TC_Gold_Key_Anim");
        }
        else
        {
            cellSprite = Resources.Load<Sprite>("art/match3/obstacles_animations/TC_Gold_Key_Anim");
        }
        ImageController.sprite = cellSprite;

        RTComp.anchoredPosition3D = new Vector3(0, 0, 0);
        RTComp.pivot = new Vector2(0.5f, 0.5f);
        RTComp.anchorMin = new Vector2(0.5f, 0.5f);
        RTComp.anchorMax = new Vector2(0.5f, 0.5f);
        RTComp.sizeDelta = new Vector2(0, 0);
        RTComp.anchoredPosition3D = pos;
        ImageController.SetNativeSize();
        float sizeMultiply = BoardCameraScaler.DEFAULT_CAMERA_SIZE / Camera.main.orthographicSize;
        RTComp.sizeDelta = RTComp.sizeDelta * sizeMultiply;
        ImageController.transform.localScale = new Vector3(1, 1, 1);

        return go;
    }

    void Awake()
    {
        // Both handlers are added here and removed in OnDestroy, so the events stop calling into a
        // destroyed popup.
        EventManager.OnShowTreasureChestPopupEvent += OnShowTreasureChestPopupEvent;
        EventManager.OnHideTreasureChestPopupEvent += OnHideTreasureChestPopupEvent;
    }
    void OnDestroy()
    {
        EventManager.OnShowTreasureChestPopupEvent -= OnShowTreasureChestPopupEvent;
        EventManager.OnHideTreasureChestPopupEvent -= OnHideTreasureChestPopupEvent;
    }

}
