/*
 * Runs the tribute feature: a button that shows once the player reaches a later level, a popup
 * listing the required items, and the wagon's visual state. All game state lives in the
 * GameManager singleton's Player and Settings, and shared events connect it to other screens.
 * Sending a tribute takes the required items, advances the tribute counter, builds a random
 * tribute once the fixed list runs out, and records the current level. That recorded level hides
 * the button and wagon until the player moves to a later level.
 */
using Zenvarex;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static GameData;
using static TributeWagon;
using Random = UnityEngine.Random;

public class TributeUIController : MonoBehaviour
{

    [SerializeField]
    private TributePopUpUIController _tributePopUp;
    [SerializeField]
    private Button _tributeButton;
    [SerializeField]
    private CanvasGroup _sunBurst;


    VillageScript _village;
    /// <summary>
    /// Finds the scene's VillageScript on first use and caches it; while none exists, the search
    /// runs again on every access.
    /// </summary>
    private VillageScript Village
    {
        get
        {
            if (_village == null)
            {
                _village = FindObjectOfType<VillageScript>();
            }
            return _village;
        }
        set
        {
            _village = value;
        }
    }

    /// <summary>
    /// Registers this controller on the village. A VillageScript must exist when Awake runs,
    /// otherwise the property returns null and the assignment throws.
    /// </summary>
    void Awake()
    {
        Village._tributeUIController = this;
    }

    /// <summary>
    /// Subscribes to the static event hub while enabled; OnDisable removes the same handlers so a
    /// disabled or destroyed controller gets no callbacks.
    /// </summary>
    void OnEnable()
    {
        EventManager.OnResourceCollectedEvent += OnResourceCollected;
        EventManager.OnUpdateTribute += OnUpdateTribute;
    }
    void OnDisable()
    {
        EventManager.OnResourceCollectedEvent -= OnResourceCollected;
        EventManager.OnUpdateTribute -= OnUpdateTribute;

    }
    /// <summary>
    /// Shows the button only when the current level is past the level of the last tribute and the
    /// dialog with that ID has been shown. For example, level 7 against 6 gives 1 and shows it,
    /// while equal values hide it. The sunburst follows IsAllItemsCollected, but only while the
    /// button is visible.
    /// </summary>
    public void TryHideTribute()
    {
        if (Singleton<GameManager>.Instance.Player.CurrentLevelNumber - Singleton<GameManager>.Instance.Player.TributeAchivedlevel > 0 && Singleton<GameManager>.Instance.Player.ShowedDialogs.Contains("StoryDialogue-2"))
        {
            _tributeButton.gameObject.SetActive(true);

            if (Singleton<GameManager>.Instance.Settings.IsAllItemsCollected())
            {
                _sunBurst.gameObject.SetActive(true);
               
            }
            else
            {
                 _sunBurst.gameObject.SetActive(false);
            }
            
               
        }
        else
        {
            _tributeButton.gameObject.SetActive(false);
            _sunBurst.gameObject.SetActive(false);
           
        }

    }
    /// <summary>
    /// Closes the popup and refreshes the button before the tutorial below targets the sunburst.
    /// Tutorial 14 is requested only while it is not yet marked shown, and closing it may open the
    /// slot machine window.
    /// </summary>
    public void ShowTributeAfterDialog()
	{
        SwitchCartPopup(false);
        TryHideTribute();
        if (!Singleton<GameManager>.Instance.Player.IsTutorialShowed(TutorialConsts.TUTORIAL_14) && Singleton<GameManager>.Instance.Settings.IsAllItemsCollected())
		{
			EventData data = new EventData("OnTutorialNeededEvent");
			data.Data["id"] = TutorialConsts.TUTORIAL_14;
			data.Data["obj"] = _sunBurst.gameObject;
			data.Data["closeCallback"] = new UnityEngine.Events.UnityAction(ShowSlotMachineIntroduceWindow);
			Singleton<GameManager>.Instance.EventManager.CallOnTutorialNeededEvent(data);
		}
	}
    /// <summary>
    /// Requests tutorial 15 on the tribute button once a tribute level has been recorded
    /// (TributeAchivedlevel above zero) and that tutorial is not yet marked shown.
    /// </summary>
    public void TryToShowTutorial_15()
    {
		if (!Singleton<GameManager>.Instance.Player.IsTutorialShowed(TutorialConsts.TUTORIAL_15) &&
			Singleton<GameManager>.Instance.Player.TributeAchivedlevel > 0)
		{
			EventData data = new EventData("OnTutorialNeededEvent");
			data.Data["id"] = TutorialConsts.TUTORIAL_15;
			data.Data["obj"] = _tributeButton.gameObject;
			data.Data["closeCallback"] = new UnityEngine.Events.UnityAction(ShowSlotMachineIntroduceWindow);
			Singleton<GameManager>.Instance.EventManager.CallOnTutorialNeededEvent(data);
		}
    }

    /// <summary>
    /// Any resource change, including the ones TakeItems raises, re-initialises the popup and
    /// re-evaluates button visibility.
    /// </summary>
    private void OnResourceCollected(EventData eData)
        {
            onShow();
            TryHideTribute();
        }
    void  onShow()
        {
            _tributePopUp.Reinit();
            RefreshSendButton();
        
        }
    /// <summary>
    /// Closes tutorials 14 and 15, whichever is open, before opening the popup; each request gets
    /// its own EventData so the two ids stay separate.
    /// </summary>
    public void TributeButtonOnClick()
        {
        EventData data = new EventData("OnTutorialCloseNeededEvent");
        data.Data["id"] = TutorialConsts.TUTORIAL_14;
        Singleton<GameManager>.Instance.EventManager.CallOnTutorialCloseNeededEvent(data);
        data = new EventData("OnTutorialCloseNeededEvent");
        data.Data["id"] = TutorialConsts.TUTORIAL_15;
        Singleton<GameManager>.Instance.EventManager.CallOnTutorialCloseNeededEvent(data);
        _tributePopUp.Show();
        }

    void RefreshSendButton()
    {
    }

    /// <summary>
    /// Order matters: TakeItems reads TributesCount and currentTribute before CheckEndGame advances
    /// the count and may replace the tribute, so swapping them would charge the next tribute's
    /// items. The button and sunburst stay hidden until TryHideTribute shows them on a later level.
    /// </summary>
    public void SendButtonOnClick()
    {
        PlayTributeAnim();
        TakeItems();
        CheckEndGame();
        _sunBurst.gameObject.SetActive(false);
        _tributeButton.gameObject.SetActive(false);
        SwitchCartPopup(false);
        Singleton<GameManager>.Instance.Player.TributesSending++;
    }

    private void TakeItems()
    {
        // Picks the tribute to pay: while currentTribute is named "empty", the fixed list entry at
        // index TributesCount is used, otherwise the stored tribute. An item is removed only if
        // the player holds the full amount; a short item is logged and skipped while the others
        // are still taken.
        TributeElement tributeElement = new TributeElement();
        if (Singleton<GameManager>.Instance.Player.currentTribute.UpgradeName == "empty")
        {
            tributeElement = Singleton<GameManager>.Instance.GameData.TributesData.TributeItems[Singleton<GameManager>.Instance.Player.TributesCount];
        }
        else
        {
            tributeElement = Singleton<GameManager>.Instance.Player.currentTribute;
        }
        foreach (var item in tributeElement.RequiredItems)
        {
            if (Singleton<GameManager>.Instance.Player.GetItemsCount(item.Name) >= item.Amount)
            {
                // Names that map to an ItemType are removed directly; any other name is treated as
                // a group and removed through RemoveItemByGroup.
                GameData.ItemType itemType = GameData.GetInventoryItemFromString(item.Name);
                if (itemType != GameData.ItemType.None)
                {
                    Singleton<GameManager>.Instance.Player.RemoveItem(itemType, item.Amount);
                    // Gold, wood and stone removals raise OnResourceCollectedEvent with the new
                    // total, which this controller and the upgrade popup both handle to refresh.
                    if (itemType == GameData.ItemType.Gold || itemType == GameData.ItemType.Wood || itemType == GameData.ItemType.Stone)
                    {
                        EventData eventData = new EventData("OnResourceCollectedEvent");
                        if (itemType == GameData.ItemType.Gold)
                        {
                            eventData.Data["type"] = ResourceType.Gold;
                        }
                        else if (itemType == GameData.ItemType.Wood)
                        {
                            eventData.Data["type"] = ResourceType.Wood;
                        }
                        else if (itemType == GameData.ItemType.Stone)
                        {
                            eventData.Data["type"] = ResourceType.Stone;
                        }
                        eventData.Data["amount"] = Singleton<GameManager>.Instance.Player.GetItemsCount(itemType, GameData.ItemGroup.None);
                        Singleton<GameManager>.Instance.EventManager.CallOnResourceCollectedEvent(eventData);
                    }
                }
                else
                {
                    Singleton<GameManager>.Instance.Player.RemoveItemByGroup(item.Name, item.Amount);
                }
            }
            else
            {
                Debug.LogWarning("There is not enough resource " + item.Name);
            }
        }
    }

    /// <summary>
    /// Plays the two send sounds and tells the wagon to switch to its driving state.
    /// </summary>
    private void PlayTributeAnim()
    {
        MusicManager.playSound("send_tribute");
        MusicManager.playSound("cart_rolling_away");
        EventData data = new EventData("OnSetTributeWagonStateEvent");
        data.Data.Add("state", TributeWagon.WagonState.Drive);
        Singleton<GameManager>.Instance.EventManager.CallOnSetTributeWagonStateEvent(data);
    }

    /// <summary>
    /// Uses the same level difference as TryHideTribute. Above zero gives WithItems or NoItems
    /// depending on IsAllItemsCollected; zero or less makes the wagon Invisible.
    /// </summary>
    public void UpdateTributes()
    {
        onShow();
        int q = Singleton<GameManager>.Instance.Player.CurrentLevelNumber - Singleton<GameManager>.Instance.Player.TributeAchivedlevel;
        EventData data = new EventData("OnSetTributeWagonStateEvent");
        if (q > 0)
        {
            if (Singleton<GameManager>.Instance.Settings.IsAllItemsCollected())
            {
                data.Data.Add("state", TributeWagon.WagonState.WithItems);
            }
            else
            {
                data.Data.Add("state", TributeWagon.WagonState.NoItems);
            }
        }
        else
        {
            data.Data.Add("state", TributeWagon.WagonState.Invisible);
        }
        Singleton<GameManager>.Instance.EventManager.CallOnSetTributeWagonStateEvent(data);
    }


    private void SwitchCartPopup(bool state)
    {
        if (state)
        {
            _tributePopUp.Show();
        }
        else
        {
            _tributePopUp.Hide();
        }
    }

    private void ShowTributeAlpha()
    {
    }

    /// <summary>
    /// While TributesCount is at most MAX_UPGRADES it is incremented. Reaching exactly MAX_UPGRADES
    /// generates the first random tribute, stores its reward and renames it "random"; going past it
    /// generates another. Above MAX_UPGRADES, the reward of the tribute just paid is stored before
    /// a new one is generated.
    /// </summary>
    private void CheckEndGame()
    {
        if (Singleton<GameManager>.Instance.Player.TributesCount <= Consts.MAX_UPGRADES)
        {
            Singleton<GameManager>.Instance.Player.TributesCount++;
            if (Singleton<GameManager>.Instance.Player.TributesCount == Consts.MAX_UPGRADES)
            {
                GenerateRandomTribute();
                Singleton<GameManager>.Instance.Player.RandomTributeGemsReward =Singleton<GameManager>.Instance.Player.currentTribute.Reward;
                Singleton<GameManager>.Instance.Player.currentTribute.UpgradeName = "random";
            }
            else if (Singleton<GameManager>.Instance.Player.TributesCount > Consts.MAX_UPGRADES)
            {
                GenerateRandomTribute();
            }
        }
        else
        {
            Singleton<GameManager>.Instance.Player.RandomTributeGemsReward = Singleton<GameManager>.Instance.Player.currentTribute.Reward;
            GenerateRandomTribute();
        }
        // Recording the current level makes the difference in TryHideTribute and UpdateTributes
        // zero, which hides the tribute until a later level.
        Singleton<GameManager>.Instance.Player.TributeAchivedlevel = Singleton<GameManager>.Instance.Player.CurrentLevelNumber;
       
    }
    /// <summary>
    /// Installs the new tribute as currentTribute before adding items, because GetRandomItem checks
    /// for duplicates against that list.
    /// </summary>
    private void GenerateRandomTribute(bool isTribute = true)
    {
        TributeElement tribute = new TributeElement();
        tribute.RequiredItems = new List<TributeItem>();
        Singleton<GameManager>.Instance.Player.currentTribute = tribute;
        int val = 0;
        // Every generated tribute starts with a rune entry of 6 to 12 before the random items.
        var item = newTributeItem("ChronicleRune", 6, 12);
        val += item.Amount;
        tribute.RequiredItems.Add(item);
        // The int overload of Random.Range excludes its upper bound, so this gives 2 to 4, and the
        // inclusive loop adds 3 to 5 items of 1 to 4 each.
        int numOfRequirements = Random.Range(2, 5);
        for (int i = 0; i <= numOfRequirements; i++)
        {
            item = newTributeItem(GetRandomItem(isTribute), 1, 4);
            val += item.Amount;
            tribute.RequiredItems.Add(item);
        }
        // The reward is three eighths of the summed amounts, truncated and capped at 18. For
        // example, a rune of 9 plus items 2, 3 and 1 sum to 15, giving (int)5.625 = 5.
        val = (int)(0.75f * val / 2);
        if (val > 18)
        {
            val = 18;
        }
        tribute.Reward = val;
    }
    /// <summary>
    /// Adds one to max because the int Random.Range excludes its upper bound, which makes max
    /// inclusive.
    /// </summary>
    private TributeItem newTributeItem(string name, int min, int max)
    {
        return new TributeItem
        {
            Name = name,
            Amount = Random.Range(min, max + 1)
        };
    }

    /// <summary>
    /// Draws an enum value from 39 to 93, since the bound 94 is excluded, turns 70 into 71 and
    /// returns the enum name. For tributes it redraws while that name is already listed, stopping
    /// after 10 redraws, so a repeat can still come back.
    /// </summary>
    private string GetRandomItem(bool _isTribute)//39 - 94
    {
        int cnt = 0;
        int item = Random.Range(39, 94);
        if (item == 70)
            item++;
        bool check = true;
        if (_isTribute)
        {
            while (check && cnt < 10)
            {
                check = false;
                foreach (var itemInList in Singleton<GameManager>.Instance.Player.currentTribute.RequiredItems)
                {
                    if (itemInList.Name == ((GameData.ItemType)item).ToString())
                    {
                        check = true;
                        item = Random.Range(39, 94);
                        if (item == 70)
                            item++;
                        cnt++;

                        break;
                    }
                }
            }
        }


        return ((GameData.ItemType)item).ToString();
    }

    /// <summary>
    /// Refreshes both the button and the wagon state when a tribute update is announced.
    /// </summary>
    private void OnUpdateTribute(EventData e)
    {
        TryHideTribute();
        UpdateTributes();
    }

    /// <summary>
    /// Opens the slot machine introduction after level 2 if its unlock tutorial hasn't been shown
    /// and no tutorial is active; nothing happens when no VillageRootUIController is found.
    /// </summary>
    void ShowSlotMachineIntroduceWindow()
    {
        if (Singleton<GameManager>.Instance.Player.CurrentLevelNumber > 2 && !Singleton<GameManager>.Instance.Player.IsTutorialShowed(TutorialConsts.TUTORIAL_SLOTMACHINE_UNLOCK) && Tutorials.Instance.CurrentTutorials.Count == 0)
        {
            FindObjectOfType<VillageRootUIController>()?.ShowSlotMachineIntroductionWindow();
        }
    }

}
