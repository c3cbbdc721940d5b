/*
 * Buttons on a sliding panel that change player state directly through GameManager: they add
 * resources, power-ups, gems and quest or tribute items, refill power-up meters, open the debug
 * level list, force a level win or add time. Each change is followed by the matching EventManager
 * call so the rest of the game redraws. The panel slides between two serialized positions with
 * LeanTween, and _opened records which end it last reached.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CheatPanel : MonoBehaviour {
    private bool _opened;
    RectTransform _rectTransform;

    /// <summary>
    /// Looks up the RectTransform on first use and caches it.
    /// </summary>
    public RectTransform myRect
    {
        get
        {
            if(_rectTransform == null)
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
    [SerializeField]
    private Vector2 _openPos;
    [SerializeField]
    private Vector2 _closePos;

    public void SelectlevelOnClick() {
        // The saved level is cleared before moving to the level list scene.
        GameManager.Instance.Player.ClearSavedLevel();
	    GameManager.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.DEBUG_LEVELLIST);
    }

    public void ResourceOnClick() {
        AddResource(ResourceType.Gold);
        AddResource(ResourceType.Wood);
        AddResource(ResourceType.Stone);
    }

    /// <summary>
    /// Adds 10000 of the type, then reports an amount equal to what the saved level's board has
    /// collected plus the player's new total, and credits the same 10000 to daily quests.
    /// </summary>
    private void AddResource(ResourceType prizeType) {
        GameManager.Instance.Player.Resources[prizeType] += 10000;
        EventData OnResCollData = new EventData("OnResourceCollectedEvent");
        OnResCollData.Data["type"] = prizeType;
        OnResCollData.Data["amount"] = (int)GameManager.Instance.Player.SavedActiveLevelData.BoardData.CollectedResources[prizeType] + (int)GameManager.Instance.Player.Resources[prizeType];
        GameManager.Instance.EventManager.CallOnResourceCollectedEvent(OnResCollData);
        DailyQuestManager.OnCollectResource(prizeType, 10000);
    }

    public void UnlockPowerupsOnClick() {
        UnlockPowerUp(GameData.PowerUpType.Bomb);
        UnlockPowerUp(GameData.PowerUpType.Boots);
        UnlockPowerUp(GameData.PowerUpType.Lightning);
        UnlockPowerUp(GameData.PowerUpType.Morningstar);
        UnlockPowerUp(GameData.PowerUpType.Tornado);
        UnlockPowerUp(GameData.PowerUpType.Wind);
        UnlockPowerUp(GameData.PowerUpType.Zoom);
    }

    /// <summary>
    /// For every power-up in the user's state table, sets its meter to 1 and fires the changed and
    /// repaint events once per entry.
    /// </summary>
    public void RefillOnClick() {
        foreach (KeyValuePair<GameData.PowerUpType, int> pair in GameManager.Instance.Settings.User.PowerUpsState) {
				GameManager.Instance.EventManager.CallOnPowerUpChangedEvent(new EventData("OnPowerUpChangedEvent"));
				GameManager.Instance.Player.PowerUpMeter[pair.Key] = 1;
            	GameManager.Instance.EventManager.CallOnRepaintPowerUpsMeter(null);
        }
    }
	
	
    public void AddGemsOnClick()
	{
		GameManager.Instance.Settings.User.AddGems(10);
	}


    /// <summary>
    /// A negative state counts as locked: it becomes 1 and the event asks for the unlock animation.
    /// In both branches the counter ends at 1.
    /// </summary>
    static void UnlockPowerUp(GameData.PowerUpType type) {
        if (GameManager.Instance.Settings.User.PowerUpsState[type] < 0) {
            GameManager.Instance.Settings.User.PowerUpsState[type] = 1;
            EventData onPowerupChangedData = new EventData("OnPowerUpChangedEvent");
            onPowerupChangedData.Data["ShowUnlockAnim"] = true;
            GameManager.Instance.EventManager.CallOnPowerUpChangedEvent(onPowerupChangedData);
            GameManager.Instance.Settings.User.PowerUpCounter[type] = 1;
        } else {
            GameManager.Instance.Settings.User.PowerUpCounter[type] = 1;
            EventData onPowerupChangedData = new EventData("OnPowerUpChangedEvent");
            GameManager.Instance.EventManager.CallOnPowerUpChangedEvent(onPowerupChangedData);

        }
    }

    /// <summary>
    /// Only the first current quest is used, and its required items are topped up rather than added
    /// in full.
    /// </summary>
    public void CollectQuestItemsOnClick() {
        if (GameManager.Instance.Player.CurrentQuests.Count > 0) {
         foreach (var item in GameManager.Instance.GameData.QuestsData.GetGuest(GameManager.Instance.Player.CurrentQuests[0]).RequiredItems)
		{
			
			if (item.ItemType != GameData.ItemType.None)
			{
				int itemCount = item.Amount;
				// Subtracts what the inventory already holds so only the shortfall is added. For
				// example, 5 required with 2 owned adds 3, and nothing is added when 5 or more are
				// owned.
				if(GameManager.Instance.Player.InventoryItems.ContainsKey(item.ItemType))
				{
					itemCount -= GameManager.Instance.Player.InventoryItems[item.ItemType];
				}
				if(itemCount > 0 )
				{
                    GameManager.Instance.Player.AddItem(item.ItemType, itemCount);
                    Debug.Log(item.ItemType + "  Amount Added  " +itemCount);
				}
			}
			else
			{
							
				// Entries whose type is None are added by item name as a group, with the full
				// amount and no inventory check.
				GameManager.Instance.Player.AddItemByGroup(item.ItemName, item.Amount);
			}	
		}
		}
		else
		{
		Debug.Log("No active quest found");
		}

        // The button disables itself after one use, and the panel then toggles its slide.
        Transform button = transform.Find("CollectQuestItems");
        if (button != null) {
            button.GetComponent<Button>().enabled = false;
        }

        ButtonSlideOnClick();
    }

    public void ButtonSlideOnClick() {
        if (!_opened) {
            SlideOpen();
        } else {
            SlideClose();
        }
    }

    void SlideOpen() {
        // _opened changes only when the tween completes, so a click during the slide starts the
        // same move again.
        LeanTween.move(myRect, _openPos, UIConsts.SHOW_TWEEN_TIME/2f).setOnComplete(() => { _opened = true; });
    }

    void SlideClose() {
        LeanTween.move(myRect, _closePos, UIConsts.HIDE_TWEEN_TIME/2f).setOnComplete(() => { _opened = false; });
    }

    /// <summary>
    /// Does nothing before level 5. A current tribute whose UpgradeName is "empty" is replaced by
    /// the tribute data entry at index TributesCount; otherwise the player's current tribute is
    /// used.
    /// </summary>
    void CollectTributeItemsOnClick() {
		if(GameManager.Instance.Player.CurrentLevelNumber < 5 )
		{
			return;
		}
      
        TributeElement trib = new TributeElement();

        if(GameManager.Instance.Player.currentTribute.UpgradeName == "empty")
            trib = GameManager.Instance.GameData.TributesData.TributeItems[GameManager.Instance.Player.TributesCount];
        else
        { 
            trib = GameManager.Instance.Player.currentTribute;
        }
        


        foreach (var item in trib.RequiredItems)
        {
            
            GameManager.Instance.Player.GetItemsCount(item.Name);
            // Names that map to an item group are added in full by group, and single items are
            // topped up to the required amount as in the quest handler.
            if (GameData.GetInventoryGroupFromString(item.Name) !=
                GameData.ItemGroup.None) {
                GameManager.Instance.Player.AddItemByGroup(item.Name, item.Amount);
            }
            else
            {

                int itemCount = item.Amount;
                if (GameManager.Instance.Player.InventoryItems.ContainsKey(GameData.GetInventoryItemFromString(item.Name)))
                {
                    itemCount -= GameManager.Instance.Player.InventoryItems[GameData.GetInventoryItemFromString(item.Name)];
                }
                if (itemCount > 0)
                {
                    GameManager.Instance.Player.AddItem(GameData.GetInventoryItemFromString(item.Name), itemCount);
                    Debug.Log(item.Name + "  Amount Added  " + itemCount);
                }
            }
        

        }

    }


    void WinLevelOnClick() {
        // Moves items into the inventory and adds one CronicleRune1 for each item in stones
        // counted by the board's badge statistics. It then fires finish-level with nextlvl set,
        // opens the finish window and recalculates the map, in that order.
        GameManager.Instance.Player.CopyItemsToInventory();
        for (int i = 0; i < GameManager.Instance.Player.MatchBoardData.BadgeStatistic.ItemsInStonesTotal; i++)
        {
            GameManager.Instance.Player.ChronicleRunes.Add(GameData.ItemType.CronicleRune1);  
        }
        EventData onFinishLevelData = new EventData("OnFinishLevelButtonPressed");
        onFinishLevelData.Data["nextlvl"] = true;

        GameManager.Instance.EventManager.CallOnFinishLevelButtonPressed(onFinishLevelData);

        EventData onOpenFormData = new EventData("OnOpenFormNeededEvent");


        onOpenFormData.Data["form"] = UIConsts.FORM_ID.FINISHLEVEL_WINDOW;
        GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(onOpenFormData);

        GameManager.Instance.EventManager.CallOnCalculateMap(null);
    }

    void AddTimeOnClick() {
        EventData data = new EventData("OnModeSelect");
        // Sends a mode select event carrying 600 seconds.
        data.Data["sec"] = 600;
        GameManager.Instance.EventManager.CallOnModeSelect(data);
    }
}
