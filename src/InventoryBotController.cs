/*
 * Runs a sliding panel that shows collected obstacle items in a scrolling row of slots. Collection
 * events place an item's icon (refillers stack in their own slot, others take the first empty slot
 * or a new one), fly a copy toward it and record the icon in a dictionary keyed by item name. Use
 * events take the oldest icon out, animate it away and remove its slot. Scrolling stores a
 * first-visible index, tweens the content to it and toggles the arrows. Save and load events copy
 * per-name counts to and from the player's level data.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Linq;

public class InventoryBotController : MonoBehaviour 
{
    /// <summary>
    /// Set only when an open or close tween completes, so during a tween it still holds the
    /// previous state and a second click repeats the same direction.
    /// </summary>
    private bool _opened;
    /// <summary>
    /// Anchored positions the panel tweens to when shown and hidden; both are passed straight to
    /// LeanTween.move.
    /// </summary>
    [SerializeField] private Vector2 _openPos;
    [SerializeField] private Vector2 _closePos;

    [SerializeField] private GameObject _buttonLeft;
    [SerializeField] private GameObject _buttonRight;
    [SerializeField] private ScrollRect _slotsContainer;
    [SerializeField] private GameObject _slotPrefab;

    /// <summary>
    /// Number of slots visible at once; UpdateButtons uses it to decide whether the right arrow is
    /// shown, and the used-item handler uses it to decide whether to add a replacement slot.
    /// </summary>
    [SerializeField] private int _visibleItems = 7;

    /// <summary>
    /// Cleared each time an item is collected and set back by Update once the timer passes 0.5 s;
    /// while false, a click outside does not close the panel.
    /// </summary>
    private bool noFlying = true;
    
    /// <summary>
    /// Every new slot gets this local x (with y -108) when it is created in Addslot.
    /// </summary>
    private const float SLOTS_DX_DY = 104;
    private RectTransform _rectTransform;

    /// <summary>
    /// Slots in creation order; the first-visible index and all scroll targets are indices into
    /// this list.
    /// </summary>
    public List<InventorySlot> _slotList;
    /// <summary>
    /// Static, so it is shared by every instance, and it only grows: BagOpen keeps the larger of
    /// the requested time and this value, so after a 3 s request it stays 3 instead of 2.
    /// </summary>
    private static float _timeToClose = 2f;
    /// <summary>
    /// Index of the first visible slot; SetFirstElementId clamps it at 0 from below only, so
    /// callers keep it below the slot count before SnapTo reads the list with it.
    /// </summary>
    private int _currentSlotIndex;

    /// <summary>
    /// Fetches the RectTransform on first use and caches it; the setter replaces the cached value.
    /// </summary>
    public RectTransform myRect //gets my rect transform
    {
        get
        {
            if (_rectTransform == null)
            {
                _rectTransform = gameObject.GetComponent<RectTransform>();
            }
            return _rectTransform;
        }
        set { _rectTransform = value; }
    }
    
    /// <summary>
    /// Chooses the direction from _opened, which changes only when a tween ends.
    /// </summary>
    public void InventoryHeadOnClick()
    {
        if (!_opened)
        {
            SlideOpen();
        }
        else
        {
            SlideClose();
        }
    }
    
    /// <summary>
    /// Moves over half of SHOW_TWEEN_TIME and marks the panel open only once it arrives.
    /// </summary>
    private void SlideOpen()
    {
        LeanTween.move(myRect, _openPos, UIConsts.SHOW_TWEEN_TIME/2).setOnComplete(() =>
        {
            _opened = true;
        });
    }

    /// <summary>
    /// Cleared by tutorial conditions when items are collected and set back only by
    /// OnTryToCloseInventory; while false SlideClose does nothing, so neither an outside click nor
    /// BagOpen's timer can hide the panel.
    /// </summary>
    public bool canClose = true;
    private void SlideClose()
    {
        if (canClose)
        {
            LeanTween.move(myRect, _closePos, UIConsts.HIDE_TWEEN_TIME/2).setOnComplete(() =>
            {
                _opened = false;
            });
        }
    }
    
    /// <summary>
    /// Builds seven empty slots and the item dictionary before AddRefillers runs, because inserting
    /// the refillers needs both; collection events that arrive before Start would find no
    /// dictionary.
    /// </summary>
    private void Start()
    {
        _slotList = new List<InventorySlot>();

        for (int i = 0; i < 7; i++)
        {
            Addslot();
        }
        UpdateButtons();
        _InventoryItemsContainerList = new Dictionary<string, List<GameObject>>();
        _scrollView = transform.Find("Scroll View").gameObject;

        AddRefillers();
    }

    /// <summary>
    /// Creates a slot under the scroll content, names it "InventorySlot" plus the current count
    /// (GetinvImage finds slots by this name), initialises it, appends it and returns it.
    /// </summary>
    public InventorySlot Addslot()    //add a slot to the invertory list
    {
        var slotObj = Instantiate(_slotPrefab, _slotsContainer.content.transform, false);
        slotObj.name = "InventorySlot" + _slotList.Count;
        var slot = slotObj.GetComponent<InventorySlot>();
        slotObj.transform.localPosition = new Vector3(SLOTS_DX_DY, -108, 0);
        slot.InitSlot();
        _slotList.Add(slot);
        return slot;
    }
    
    /// <summary>
    /// Reuses one EventData for both refillers, changing only the name and count; "NoAnim" and the
    /// zero x and y make each icon appear in place, and since neither name is in the dictionary yet
    /// each takes the first empty slot.
    /// </summary>
    private void AddRefillers()     //adds at the very beggining the both refillers when we start playing
    {
        EventData data = new EventData("ObstacleItemCollectedEvent");
        data.Data["NoAnim"] = true;
        data.Data["itemName"] = GameData.ItemType.refill_powerup.ToString();
       
        var ammountPower = Singleton<GameManager>.Instance.Player.GetItemsCount(GameData.ItemType.refill_powerup);
        
        data.Data["itemCount"] = ammountPower;
        data.Data["x"] = 0f;
        data.Data["y"] = 0f;
        OnObstacleItemCollectedEvent(data);
        
        data.Data["itemName"] = GameData.ItemType.refill_timer.ToString();
        
        var ammountTimer = Singleton<GameManager>.Instance.Player.GetItemsCount(GameData.ItemType.refill_timer);
        
        data.Data["itemCount"] = ammountTimer;

        OnObstacleItemCollectedEvent(data);
    }

    /// <summary>
    /// Updates the count of the slots that contain REFILLERS.
    /// </summary>
    private void UpdateItemsCounters() {
      // Only slots holding one of the two refiller types refresh their counter; other slots are
      // left untouched.
      foreach (InventorySlot slot in _slotList) {
        if (slot.ItemType == GameData.ItemType.refill_powerup ||
            slot.ItemType == GameData.ItemType.refill_timer) {
              slot.RefreshCounter();
        }
      }
    }

    public void UpdateButtons()
    {
        // Left arrow shows when the first index is above 0; right arrow shows while more slots lie
        // past the visible window, e.g. 10 slots, 7 visible, first index 3 gives 3 < 3, so it
        // hides.
        _buttonLeft.SetActive(GetFirstElementId() > 0);
        _buttonRight.SetActive(GetFirstElementId() < _slotList.Count - _visibleItems);
    }

    public int GetFirstElementId()
    {
        return _currentSlotIndex;
    }

    private void SetFirstElementId(int index)
    {
        // Only negative values are clamped; there is no upper bound here.
        if (index < 0) index = 0;
        _currentSlotIndex = index;
    }

    /// <summary>
    /// Tweens the content so the current first slot's left edge (anchoredPosition.x plus rect.x)
    /// sits at the content origin, keeping y. E.g. a slot at x 520, width 100 and centred pivot has
    /// rect.x -50, giving content x -470.
    /// </summary>
    private void SnapTo()
    {
        var secondAnimations = _slotList[_currentSlotIndex];
        var targetRect = secondAnimations.GetComponent<RectTransform>();
        var currentState = _slotsContainer.content.anchoredPosition;
        var targetPosition = targetRect.anchoredPosition;
        var halfOfSize = new Vector2(targetRect.rect.width/2, targetRect.rect.height/2);
        
        var newPos = new Vector2(-targetPosition.x - targetRect.rect.x, currentState.y);
        LeanTween.value(_slotsContainer.gameObject, currentState, newPos, UIConsts.SHOW_TWEEN_TIME*0.5f)
            .setOnUpdate((Vector2 val) =>
            {
                _slotsContainer.content.anchoredPosition = val;
            }).setOnComplete(() =>
            {
                // Sets the exact end value after the tween so no rounding from the last update
                // remains.
                _slotsContainer.content.anchoredPosition = newPos;
            });
    }
    
    public void InventoryButtonLeftOnClick()
    {
        ScrollUpgradesList(-1);
    }
    
    public void InventoryButtonRightOnClick()
    {
        ScrollUpgradesList(1);
    }
    
    private void ScrollUpgradesList(int dir)
    {
        // The index must change before SnapTo, which reads it to pick the target slot.
        SetFirstElementId(GetFirstElementId() + dir);
        SnapTo();
        UpdateButtons();
    }
    
     public void ScrollUpgradesToIndex(int index, bool right)
    {
        // Turns an absolute target into a relative step, clamping the target to the last slot;
        // with right set it stops one short. E.g. first 2, index 5, 10 slots: right steps by 2 to
        // 4, otherwise by 3 to 5.
        int first = GetFirstElementId();        
        if (first != index)
        {
            if(right)
            {
                ScrollUpgradesList(Mathf.Min(_slotList.Count-1, index)-first-1);
            }
            else
            {
                ScrollUpgradesList(Mathf.Min(_slotList.Count-1, index)-first);
            }
        }
    }

    public Vector3 GetNextSlotPosition()
    {
        // Reuses the shared slot field, filling it with GetEmptySlot (which may append a slot)
        // only when it is null.
        if (slot == null) slot = GetEmptySlot();
        return (slot.InverseTransformPoint()+new Vector3(51, 0, 0));
    }

    public Vector3 SlotPosition(InventorySlot slt)
    {
        
        // Same x offset of 51 as GetNextSlotPosition but for a given slot; the flying icon calls
        // it every frame so its target follows the slot if it moves.
        return (slt.InverseTransformPoint()+new Vector3(51, 0, 0));
        
    }

     private Transform GetinvImage(int imageIndex)
     {
         // Relies on the "InventorySlot" plus index naming done in Addslot.
         return _slotsContainer.content.transform.Find("InventorySlot" + imageIndex + "/Icon").transform;
     }

     public InventorySlot GetEmptySlot() 
     {
          // Overwrites the shared slot field, then takes the first slot whose type is None; if
          // none is free a new slot is appended, so the result is never null but the list may
          // grow.
          slot = null;
         for (int i = 0; i < _slotList.Count; i++)
         {
             if (_slotList[i].GetItemType() == GameData.ItemType.None)
             {
                 slot = _slotList[i];
                 break;
             }
         }

         if (slot == null)
         {
             slot = Addslot();
         }
         return slot;
     }

     /// <summary>
     /// Look for the slot in the inventory that has an item of a certain type.
     /// </summary>
     private InventorySlot FindSlotWithItem(GameData.ItemType itemType) {
       // Returns the first slot whose type matches, or null when none does.
       foreach (InventorySlot slot in _slotList) {
            if (slot.ItemType == itemType) {
                return slot;
            }
       }
       return null;
     }

    private void OnObstacleItemCollectedEvent(EventData e)
    {
        // Starts the 0.5 s window during which Update ignores outside clicks.
        noFlying = false;
        
        // Stored in a field shared across calls, so delayed callbacks below use their own captured
        // copy.
        itemName = (string)(e.Data["itemName"]);
        GameData.ItemType itemType = GameData.GetInventoryItemFromString(itemName);
        // IF TUTORIAL PHASE 28 AND LEVEL 4 CAN_CLOSE = FALSE
        if(itemType != GameData.ItemType.refill_powerup && itemType != GameData.ItemType.refill_timer) {

            // Only non-refiller items can lock the panel open, here when tutorial 28 is unseen on
            // level 4.
            if (!Singleton<GameManager>.Instance.Player.IsTutorialShowed(TutorialConsts.TUTORIAL_28) &&
                Singleton<GameManager>.Instance.Player.CurrentLevelNumber == 4) {
                canClose = false;
            }
            // IF TUTORIAL PHASE 12 AND LEVEL >1 CAN_CLOSE = FALSE
            if (!Singleton<GameManager>.Instance.Player.IsTutorialShowed(TutorialConsts.TUTORIAL_12) &&
                Singleton<GameManager>.Instance.Player.CurrentLevelNumber > 1) {
                // Tutorial 12 locks the panel only for items whose name doesn't start with "OB"
                // and that are not OB_hatchet.
                if (itemName.StartsWith("OB") == false && itemType != GameData.ItemType.OB_hatchet) {
                    canClose = false;
                }
            }
        }
        // A fresh list is used only for a first-seen name; for a known name it is replaced by the
        // stored list.
        _inventoryKeysList = new List<GameObject>();
       
        if (_InventoryItemsContainerList.ContainsKey(itemName))
        {
            _inventoryKeysList = _InventoryItemsContainerList[itemName];
            
            // Refillers stack in the slot already set to their type, so the same icon object is
            // added to the list again; other items take a new empty slot for each unit.
            if(itemType == GameData.ItemType.refill_powerup || itemType == GameData.ItemType.refill_timer) {
              // We have special slots for refillers.
              slot = FindSlotWithItem(itemType);
            } else {
              slot = GetEmptySlot();
            }

           
            invSlot = slot.Icon.gameObject;

            
            _inventoryKeysList.Add(invSlot);
            _InventoryItemsContainerList[itemName] = _inventoryKeysList;
        }
        else
        {
            slot = GetEmptySlot();

            invSlot = slot.Icon.gameObject;

            _inventoryKeysList.Add(invSlot);
            _InventoryItemsContainerList.Add(itemName, _inventoryKeysList);
        }
        // With more than 7 slots the view moves so the last 7 show; e.g. 9 slots target index 2.
        if (_slotList.Count > 7)
        {
            ScrollUpgradesToIndex(_slotList.Count - 7, false);
        }
        
        // The slot's type is set from the raw name only after the slot has been chosen.
        slot.SetItemType((string)(e.Data["itemName"]));
        slot.SetTextActive(0);
        slot.AddPopUp();
        
        var popupText = "";
        // The popup shows the localized name, plus the localized "Cat_" group name on a second
        // line when the item has a group.
        var grName = GetItemGroup((string)(e.Data["itemName"]));
        if (grName != "")
            popupText = Localer.GetText((string)(e.Data["itemName"])) + "\n" + Localer.GetText("Cat_" + grName);
        else
            popupText = Localer.GetText((string)(e.Data["itemName"]));
            
        slot.Trigger.Popup.GetComponent<AutosizedPopup>().Text.text = popupText;
        
        // Captured copies, because the slot and itemName fields are overwritten by later
        // collections before the delayed callbacks run.
        var goalSlot = slot;
        var goalItemName = itemName;
        // Start of the fly-in, read from the event's x and y, which must be boxed floats for these
        // casts to succeed.
        Vector3 startTo = new Vector3((float)e.Data["x"], (float)e.Data["y"], 0);
        
        Vector3 finishTo = new Vector3(0, 0, 0);

        GameObject slotInventory = invSlot;

        // Hides the slot icon instantly, then fades it in over 0.2 s regardless of time scale.
        slotInventory.GetComponent<Image>().CrossFadeAlpha(0, 0, true);
        slotInventory.GetComponent<Image>().CrossFadeAlpha(1, 0.2f, true);

        var sprite = Singleton<GameManager>.Instance.PrefabsCache.GetItemSprite(itemName);
        // The inner "Icon" child is set to the item sprite at the start position with alpha 0, so
        // it stays invisible until placed.
        var currentIconInstance = HelperFunctions.GetChildGameObject(slotInventory, "Icon");
        var rt = currentIconInstance.GetComponent<RectTransform>();
        rt.anchoredPosition3D = startTo;

        var currentImage = currentIconInstance.GetComponent<Image>();
        currentImage.sprite = sprite;

        Color tempColor = currentImage.color;
        tempColor.a = 0f;
        currentImage.color = tempColor;

        // Only the presence of "NoAnim" is checked, so any value for it, even false, skips the
        // animation.
        if (!e.Data.ContainsKey("NoAnim"))
        {
            // After the shared delay the inner icon scales from 1 down to the in-slot scale while
            // moving from the start point to the slot origin; turning it white on completion makes
            // it visible.
            LeanTween
                .value(currentIconInstance, 1, ITEMS_SCALE_IN_SLOT, UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME)
                .setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_DELAY_TIME)
                .setOnUpdate((val) =>
                {
                    if (rt != null)
                        rt.localScale = new Vector3(val, val, 1);
                });

            LeanTween
                .value(currentIconInstance, startTo, finishTo, UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME)
                .setEase(UIConsts.EFFECTS_FLY_OBSTACLE_EASE)
                .setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_DELAY_TIME)
                .setOnUpdate((Vector3 val) =>
                {
                    if (rt != null)
                        rt.anchoredPosition3D = val;
                }).setOnComplete(() =>
                {
                    currentImage.color = Color.white;
                });

            // A separate copy flies over the panel; each frame it lerps from where it is toward
            // the slot's current position by a factor easing from 0 to 1, so it closes in faster
            // than linear and lands exactly at 1.
            GameObject currentTreasureImage = addTreasureImage(startTo, itemName);
            var iconImage = currentTreasureImage.GetComponent<Image>();
            var rtr = currentTreasureImage.GetComponent<RectTransform>();

            LeanTween
                .value(gameObject, 0, 1, UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME)
                .setEase(LeanTweenType.easeInOutCubic)
                .setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_DELAY_TIME)
                .setOnUpdate((float val) =>
                {
                    if (goalSlot != null && rtr != null)
                    {
                        Vector3 lastPosition = SlotPosition(goalSlot);
                        rtr.anchoredPosition3D = Vector3.Lerp(rtr.anchoredPosition3D, lastPosition, val);
                    }

                });

            // After the flight the copy fades over 0.5 s but is destroyed by the scale tween after
            // 0.2 s; the null check lets the remaining fade updates do nothing once it is gone.
            LeanTween.value(currentTreasureImage, 1, 0, 0.5f)
                .setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME)
                .setOnUpdate(val =>
                {
                    if (iconImage != null)
                    {
                        var colorLerp = iconImage.color;
                        colorLerp.a = val;
                        iconImage.color = colorLerp;
                    }
                });
            
            LeanTween
                .scale(currentTreasureImage, new Vector3(0.8f, 0.8f, 0.8f), 0.2f)
                .setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME)
                .setOnComplete(() =>
                                {
                                  // destroy object
                                  currentTreasureImage.transform.SetParent(null);
                                  // Detaching first takes the copy out of the hierarchy at once,
                                  // since Destroy only completes at the end of the frame.
                                  Destroy(currentTreasureImage);

                                  //---------------------------------KEYS----------------------------------\\
                                  if (!Singleton<GameManager>.Instance.Player.IsTutorialShowed(TutorialConsts.TUTORIAL_28) &&
                                  Singleton<GameManager>.Instance.Player.CurrentLevelNumber == 4) {
                                    PlayTutor_28(goalSlot.gameObject);
                                    canClose = false;
                                  }
                                  if (!Singleton<GameManager>.Instance.Player.IsTutorialShowed(TutorialConsts.TUTORIAL_12) &&
                                      Singleton<GameManager>.Instance.Player.CurrentLevelNumber > 1 && goalItemName != "Key" &&
                                      goalItemName.StartsWith("OB") == false) {
                                          PlayTutor_12(goalSlot.gameObject, goalItemName);
                                          canClose = false;
                                      }
                                  //---------------------------------KEYS----------------------------------\\
                                }
                );
        }
        else
        {
            // Without animation the icon goes straight to the slot origin at final scale and fully
            // visible.
            var rect = currentIconInstance.GetComponent<RectTransform>();
            rect.localScale = new Vector3(ITEMS_SCALE_IN_SLOT, ITEMS_SCALE_IN_SLOT, 1);
            rect.anchoredPosition3D = finishTo;

            currentImage.color = Color.white;
        }
        
        // Collection may have appended a slot, so the arrows are re-evaluated.
        UpdateButtons();
    }

    // ---------------------------------KEYS----------------------------------\\
    private void PlayTutor_28(GameObject obj) {
      // Points the tutorial at the slot with a 55-unit x offset, raises the tutor-28 event, marks
      // TUTORIAL_18 as shown in user settings and logs an analytics event.
      EventData evnt = new EventData("OnTutorialNeededEvent");
      evnt.Data["id"] = TutorialConsts.TUTORIAL_28;
      evnt.Data["obj"] = obj;
      evnt.Data["offset"] = new Vector2(55, 0);
      Singleton<GameManager>.Instance.EventManager.CallOnTutorialNeededEvent(evnt);
      Singleton<GameManager>.Instance.EventManager.CallOnNeedTutor28Event(null);
      Singleton<GameManager>.Instance.Settings.User.SetTutorialShowed(TutorialConsts.TUTORIAL_18);

      Singleton<GameManager>.Instance.Player.AddAnalyticsEvent("tutorial_lvl4_pickaxe_found");
    }

    private void PlayTutor_12(GameObject obj, string item) {
      EventData evnt = new EventData("OnTutorialNeededEvent");
      evnt.Data["id"] = TutorialConsts.TUTORIAL_12;
      evnt.Data["obj"] = obj;
      // Passes the localized item name for the tutorial text.
      evnt.Data["name"] = Localer.GetText(item);
      evnt.Data["offset"] = new Vector2(55, 0);
      Singleton<GameManager>.Instance.EventManager.CallOnTutorialNeededEvent(evnt);
    }




   string GetItemGroup(string item)
    {
        // Returns the item's group name, or an empty string when its group is None.
        var result = "";
        if (GameData.GetGroupByType(GameData.GetInventoryItemFromString(item)) == GameData.ItemGroup.None)
            item = "";
        else
            result = GameData.GetGroupByType(GameData.GetInventoryItemFromString(item)).ToString();
        return result;
    }

    GameObject addTreasureImage(Vector3 pos, string itemName)
    {
        // The flying copy ignores raycasts through its CanvasGroup so it never blocks clicks while
        // passing over the UI.
        var iconObj = new GameObject(){name = "_iconTreasure"};
        var iconCanvasGroup = iconObj.AddComponent<CanvasGroup>();
        iconCanvasGroup.blocksRaycasts = false;
        iconObj.transform.parent = gameObject.transform.parent.parent;
        // Adding a RectTransform replaces the plain Transform, turning the object into a UI
        // element with centred anchors, centred pivot and 100 by 100 size.
        var rt = iconObj.AddComponent<RectTransform>();
        var iconImage = iconObj.AddComponent<Image>();
        iconImage.sprite = MatchAnimFabrik.InstantiateInventoryItemSprite(itemName);
        
        rt.anchoredPosition3D = new Vector3(0, 0, 0);
        rt.pivot = new Vector2(0.5f, 0.5f);
        rt.anchorMin = new Vector2(0.5f, 0.5f);
        rt.anchorMax = new Vector2(0.5f, 0.5f);
        rt.sizeDelta = new Vector2(100, 100);
        rt.anchoredPosition3D = pos;
        iconImage.preserveAspect = true;
        iconImage.transform.localScale = new Vector3(1, 1, 1);
        return iconObj;
    }
    
    private void Awake()
    {
        // Subscribes to six static events; OnDestroy removes the same six so a destroyed panel is
        // not called.
        EventManager.OnObstacleItemCollectedEvent += OnObstacleItemCollectedEvent;
        EventManager.OnObstacleItemUsedEvent += OnObstacleItemUsedEvent;
        EventManager.OnObstacleItemSaveLoadEvent += OnObstacleItemSaveLoadEvent;
        EventManager.OnNeedAddItemToBagEvent += OnNeedAddItemToBag;
        EventManager.OnTryToCloseInventory += OnTryToCloseInventory;
        EventManager.OnRefreshInvenoryItemCounterEvent += OnRefreshInvenoryItemCounter;
    }

    private void OnDestroy()
    {
        EventManager.OnObstacleItemCollectedEvent -= OnObstacleItemCollectedEvent;
        EventManager.OnObstacleItemUsedEvent -= OnObstacleItemUsedEvent;
        EventManager.OnObstacleItemSaveLoadEvent -= OnObstacleItemSaveLoadEvent;
        EventManager.OnNeedAddItemToBagEvent -= OnNeedAddItemToBag;
        EventManager.OnTryToCloseInventory -= OnTryToCloseInventory;
        EventManager.OnRefreshInvenoryItemCounterEvent -= OnRefreshInvenoryItemCounter;

    }

    private void OnRefreshInvenoryItemCounter(EventData eventData) {
      UpdateItemsCounters();
    }


    /// <summary>
    /// Events carrying a wood, stone or gold count only play the unlock animation for their
    /// obstacle and leave the inventory untouched.
    /// </summary>
    private void OnObstacleItemUsedEvent(EventData e)
    {
        if (e.Data.ContainsKey("woodCount"))
        {
            
            EventData ev = new EventData("OnPlayObstacleUnlockAnimEvent");
            ev.Data["obstacleId"] = (int)e.Data["obstacleId"];
            Singleton<GameManager>.Instance.EventManager.CallOnPlayObstacleUnlockAnimEvent(ev);
            return;
        }
        else if (e.Data.ContainsKey("stoneCount"))
        {
            var stoneObstacle = (int) e.Data["obstacleId"];
            
            EventData ev = new EventData("OnPlayObstacleUnlockAnimEvent");
            ev.Data["obstacleId"] = (int)e.Data["obstacleId"];
            Singleton<GameManager>.Instance.EventManager.CallOnPlayObstacleUnlockAnimEvent(ev);
            return;
        }
        else if (e.Data.ContainsKey("goldCount"))
        {
            
            EventData ev = new EventData("OnPlayObstacleUnlockAnimEvent");
            ev.Data["obstacleId"] = (int)e.Data["obstacleId"];
            Singleton<GameManager>.Instance.EventManager.CallOnPlayObstacleUnlockAnimEvent(ev);
            return;
        }

        // Does nothing when nothing has been collected or this name has no entry.
        if (_InventoryItemsContainerList.Count <= 0)
        {
            return;   
        }
        
        
        var itemName = (string) (e.Data["itemName"]);
        
        

        InventorySlot slot = null;
        if (!_InventoryItemsContainerList.ContainsKey(itemName))
        {
            return;
        }

        var itemType = GameData.GetInventoryItemFromString(itemName);
        // Stays 0 when no slot of this type is found.
        var slotIndex = 0;
        for (var i = 0; i < _slotList.Count; i++)
        {
            if (_slotList[i].GetItemType() == itemType)
            {
                slot = _slotList[i];
                slotIndex = i;
                break;
            }
        }
        
        var inventoryKeysList = _InventoryItemsContainerList[itemName];

        // With more than 7 slots the view moves toward the used item's slot first.
        if (_slotList.Count > 7)
        {
            MoveInInventoryToItem(slotIndex);
        }
        
        // The clone is placed at the oldest icon's world position, so its anchored position under
        // the panel's parent becomes the start of the exit animation.
        var obj = Instantiate(inventoryKeysList[0], transform.parent, false);
        obj.transform.position = inventoryKeysList[0].transform.position;
        
        Vector3 startTo = obj.GetComponent<RectTransform>().anchoredPosition3D;
        Vector3 finishTo = new Vector3(0, 0, 0);

        // Icons leave in collection order: the oldest is removed first.
        inventoryKeysList.RemoveAt(0);
        
        _InventoryItemsContainerList[itemName] = inventoryKeysList;
        
        
        // add a just a bit of time so multiple items could see the bag just one time
        EventData eventData = new EventData("OnNeedAddItemToBagEvent");
        // Passed to BagOpen through the event, where it only raises the shared close time.
        const float AUTOCLOSE_DELAY = 3.0f;
        eventData.Data["time"] = AUTOCLOSE_DELAY;
        
        Singleton<GameManager>.Instance.EventManager.CallOnNeedAddItemToBagEvent(eventData);

        LeanTween.value(obj, ITEMS_SCALE_IN_SLOT, 1, UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME)
            .setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_DELAY_TIME)
            .setOnUpdate(val =>
            {
                obj.GetComponent<RectTransform>().localScale = new Vector3(val, val, 1);
            });
        // After 0.2 s the slot is removed; its side is checked first because IndexOf needs it
        // still in the list. With 7 or fewer slots a replacement empty slot is appended so the row
        // keeps its size; otherwise the view scrolls to count minus 8.
        LeanTween.delayedCall(0.2f,() =>
        {
        var oth_right = IsSlotToTheRight(slot);
        if (_slotList.Count - 1 < _visibleItems)
        {
            Addslot();
        }
        else ScrollUpgradesToIndex(_slotList.Count - 8, oth_right);
        
        DestroySlot(slot);
        //refresh list on bot
        
        UpdateButtons();
        });
        LeanTween.value(obj, startTo, finishTo, UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME)
            .setEase(UIConsts.EFFECTS_FLY_OBSTACLE_EASE)
            .setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_DELAY_TIME)
            .setOnUpdate((Vector3 val) =>
            {
                obj.GetComponent<RectTransform>().anchoredPosition3D = val;
            }).setOnComplete(() =>
            {
                // Once the clone reaches the origin the obstacle's unlock animation plays, a
                // second time when "riverwood" is present, and the clone is destroyed.
                var obstacleId = (int) e.Data["obstacleId"];
                
                EventData ev = new EventData("OnPlayObstacleUnlockAnimEvent");
                ev.Data["obstacleId"] = obstacleId;
                Singleton<GameManager>.Instance.EventManager.CallOnPlayObstacleUnlockAnimEvent(ev);
                
                if (e.Data.ContainsKey("riverwood"))
                {
                    EventData ev1 = new EventData("OnPlayObstacleUnlockAnimEvent");
                    ev1.Data["obstacleId"] = (int)e.Data["obstacleId"];
                    Singleton<GameManager>.Instance.EventManager.CallOnPlayObstacleUnlockAnimEvent(ev1);
                }
                
                obj.transform.SetParent(null);
                Destroy(obj);
            });
    }

    public void MoveInInventoryToItem(int index)
    {
        // Targets the used item's index but no further than count minus 8, floored at 0; e.g. 12
        // slots and index 9 gives 4.
        SetFirstElementId(Mathf.Min(_slotList.Count - 8, index));
        SnapTo();
        UpdateButtons();
    }

    private void OnObstacleItemSaveLoadEvent(EventData e)
    {
        if (e.Data.ContainsKey("Save")) // SaveCurrentLevelProgress
        {
            // Save rewrites the saved map from scratch with each name's icon count, skipping
            // refillers, whose amount AddRefillers reads from the player's item counts.
            Singleton<GameManager>.Instance.Player.SavedActiveLevelData.InGameInventoryItems.Clear();
            
            foreach (var keyValuePair in _InventoryItemsContainerList)
            {
                var itemType = GameData.GetInventoryItemFromString(keyValuePair.Key);

                if (itemType != GameData.ItemType.refill_powerup &&
                    itemType != GameData.ItemType.refill_timer) {

                  if (Singleton<GameManager>.Instance.Player.SavedActiveLevelData.InGameInventoryItems.ContainsKey(itemType))
                  {
                    Singleton<GameManager>.Instance.Player.SavedActiveLevelData.InGameInventoryItems[itemType] =  keyValuePair.Value.Count;
                  }
                  else
                  {
                    Singleton<GameManager>.Instance.Player.SavedActiveLevelData.InGameInventoryItems.Add(itemType, keyValuePair.Value.Count);
                  }
                }
            }
        }
        else if (e.Data.ContainsKey("Load"))
        {
            // Load
            foreach (var data in Singleton<GameManager>.Instance.Player.SavedActiveLevelData.InGameInventoryItems) {
                // Load replays one silent collection per saved unit, reusing one event object, and
                // adds each unit to the player's obstacle items; the saved map is cleared
                // afterwards so it is not replayed twice.
                EventData eventData = new EventData("ObstacleItemCollectedEvent");
                eventData.Data["NoAnim"] = true;
                eventData.Data["itemName"] = data.Key.ToString();
                eventData.Data["itemCount"] = data.Value;
                eventData.Data["x"] = 0f;
                eventData.Data["y"] = 0f;
                for (int i=0; i < data.Value; i++) {
                  OnObstacleItemCollectedEvent(eventData);
                  Singleton<GameManager>.Instance.Player.ObstacleItems.Add(data.Key);
                }
            }
            Singleton<GameManager>.Instance.Player.SavedActiveLevelData.InGameInventoryItems.Clear();
        }
    }

    /// <summary>
    /// Scale of icons sitting in a slot; the used-item clone grows from it back to 1.
    /// </summary>
    private static float ITEMS_SCALE_IN_SLOT = 0.8f;
    /// <summary>
    /// Each call schedules its own delayed close without cancelling earlier ones, so with 3 s
    /// requests 1 s apart the panel closes 3 s after the first; SlideClose still does nothing while
    /// closing is locked.
    /// </summary>
    private void BagOpen(float time)
    {
        if (!_opened)
        {
            SlideOpen();
        }
        
        _timeToClose = Mathf.Max(time, _timeToClose);
        
        LeanTween.delayedCall(_timeToClose, ()=>
        {
            SlideClose();
        });
    }
    
    private void OnNeedAddItemToBag(EventData e)
    {
        // The "time" value must be a boxed float for this cast.
        var time = (float) (e.Data["time"]);
        BagOpen(time);
    }
    
    private void HideIfClickedOutside()
    {
            // Closes only when the pointer's screen position falls outside the panel rectangle as
            // seen from the UI camera.
            if (!RectTransformUtility.RectangleContainsScreenPoint(myRect, Input.mousePosition, Singleton<GameManager>.Instance.GameFlow.GetUICamera()))
            {
                SlideClose();
            }
    }

    /// <summary>
    /// Runs only while noFlying is false and restarts from 0 when it passes 0.5 s.
    /// </summary>
    float timer  = 0;
    
    void Update()
    {
      if (noFlying == false)
      {
        // A second collection 0.3 s after the first does not reset the timer, so the quiet window
        // still ends 0.5 s after the first.
        timer += Time.deltaTime;
        if (timer > 0.5f)
        {
          noFlying = true;
          timer = 0;
        }
      }
      if (_opened)       // Hide if clicked outside
        {
            // Any frame with a touch counts, not only its start, so a held touch is checked every
            // frame.
            if (Input.GetMouseButtonDown(0) || Input.touchCount > 0)
            {
                if (noFlying == true && canClose == true){
                    HideIfClickedOutside();
                }
            }
        }
    }
    
    private void OnTryToCloseInventory(EventData e)
    {
      // The only place that unlocks closing after a tutorial lock.
      canClose = true;
    }
    
    public bool DestroySlot(InventorySlot slot)
    {
        // True when the first visible index is at or after the slot's index, measured before
        // removal; a slot not in the list has index -1, which also gives true.
        var rtsoc = false;
        if (GetFirstElementId() >= _slotList.IndexOf(slot))
        {
            
            rtsoc = true;
        }
        _slotList.Remove(slot);
        Destroy(slot.gameObject);

        return rtsoc;
    }
    public bool IsSlotToTheRight(InventorySlot slot)
    {
        // Same test as DestroySlot without removing anything.
        var rtsoc = false;
        if (GetFirstElementId() >= _slotList.IndexOf(slot))
        {
            
            rtsoc = true;
        }

        return rtsoc;
    }
 
    /// <summary>
    /// Item name to icon objects, one entry per collected unit (refillers repeat their single
    /// icon); the list length is the count that save writes.
    /// </summary>
    public Dictionary<string, List<GameObject>> _InventoryItemsContainerList;
    public List<GameObject> _inventoryKeysList;
  
    GameObject invSlot;
    /// <summary>
    /// Shared by GetEmptySlot, GetNextSlotPosition and the collection handler, each of which may
    /// overwrite it.
    /// </summary>
    private InventorySlot slot;
    string itemName;
    GameObject _scrollView;
}
