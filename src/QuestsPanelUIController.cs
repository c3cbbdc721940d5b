/*
 * Keeps the stack of quest tabs in step with the player's current quests and decides when a quest
 * is offered, completed or removed. InitActiveQuests builds the missing tabs, reports the lowest
 * complete one to the village, and rolls whether a new quest may come. SpawnQuest later activates
 * the next quest if that roll succeeded, then rebuilds the tabs. _dontCreateQuest blocks new
 * quests while a complete quest waits on the village, and RemoveQuestPanel clears it after a tab
 * finishes.
 */
using CI.QuickSave;
using System;
using System.Collections.Generic;
using UnityEngine;

public class QuestsPanelUIController : BaseUIController
{
    [SerializeField]
    private GameObject _questPanelItemPrefab;

    /// <summary>
    /// Tabs in display order; ShowQuest places each new tab 150 units below the previous one.
    /// </summary>
    private List<QuestPanelItemUIController> _questPanelItems;

    private VillageScript _village;

    /// <summary>
    /// Set once a complete quest has been reported to the village, and cleared by
    /// RefreshQuestPauses or RemoveQuestPanel.
    /// </summary>
    private bool _dontCreateQuest;
    /// <summary>
    /// Records a successful roll in CheckNewQuestCanGenerate; RefreshQuestPauses resets it.
    /// </summary>
    private bool _newQuestGenerated;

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
        set { _village = value; }
    }

    // Use this for initialization
    void Awake()
    {
        _questPanelItems = new List<QuestPanelItemUIController>();
        // Registers this panel with the village, so a VillageScript must exist when this object
        // wakes.
        Village._questsPanelUIController = this;
    }

    void Start()
    {

    }

    public void RefreshQuestPauses()
    {
        _dontCreateQuest = false;
        _newQuestGenerated = false;
    }

    public void RemoveQuestPanel(string questName)
    {
        bool remove = false;
        // Destroys the matching tab and moves every tab after it up one slot; RemoveAll then drops
        // it, so the loop indices stay stable.
        for (int i = 0; i < _questPanelItems.Count; i++)
        {
            if (_questPanelItems[i].Quest.Name == questName)
            {
                Destroy(_questPanelItems[i].gameObject);
                remove = true;
            }
            else if (remove)
            {
                _questPanelItems[i].MoveUp();
            }
        }
        _questPanelItems.RemoveAll(item => item.Quest.Name == questName);
        _dontCreateQuest = false;
        // Clearing the block and checking again reports the next complete tab; if none is
        // complete, TryToCompleteQuest shows the story dialog.
        CheckComplete(true);
    }

    public bool SpawnQuest()
    {
        if (_dontCreateQuest)
        {
            return false;
        }
        bool questCanComplete = false;

        bool tryToShowDlg = true;
        // A queued quest is activated only after a successful roll and when SetActiveNextQuest
        // returns true; in that case the story dialog is skipped.
        if (_newQuestGenerated && GameManager.Instance.Player.SetActiveNextQuest())
        {
            if (GameManager.Instance.Player.AllRegularQuestsUsed)
            {
                EventData ob = new EventData("OnBigTextConfirmEvent");
                ob.Data["message"] = "UI.NewQuest";
                GameManager.Instance.EventManager.CallOnBigTextConfirmEvent(ob);
            }
            tryToShowDlg = false;
        }

        RefreshQuestsPanels();

        if (tryToShowDlg)
        {
            questCanComplete = Village.TryShowStoryDialog();
        }
        return questCanComplete;

    }

    private void CheckNewQuestCanGenerate()
    {
        if (_dontCreateQuest)
        {
            return;
        }
        int levelNum = GameManager.Instance.Player.CurrentLevelNumber;
        int lastQuestLevel = GameManager.Instance.Player.LastQuestOnLevel;
        // Quests start after level 5. With none active, a new one comes when more than 3 levels
        // have passed since the last quest or on a 75% roll, e.g. level 10 after a quest on level
        // 6 always qualifies. With 1 or 2 active and a level above 7, it comes on a 75% roll only.
        if (levelNum > 5)
        {
            if (GameManager.Instance.Player.CurrentQuests.Count == 0)
            {
                if (levelNum - lastQuestLevel > 3 || GetEventWithChance(75))
                {
                    _newQuestGenerated = true;
                }
            }
            else if (GameManager.Instance.Player.CurrentQuests.Count < 3 && levelNum > 7)
            {
                if (GetEventWithChance(75))
                {
                    _newQuestGenerated = true;
                }
            }
        }
    }

    private void RefreshQuestsPanels()
    {
        // Requests a tab for each current quest id not yet shown, reactivating every existing tab
        // along the way.
        for (int i = 0; i < GameManager.Instance.Player.CurrentQuests.Count; i++)
        {
            string questName = GameManager.Instance.Player.CurrentQuests[i];
            bool addNew = true;
            for (int j = 0; j < _questPanelItems.Count; j++)
            {
                _questPanelItems[j].gameObject.SetActive(true);
                if (_questPanelItems[j].Quest.QuestId == questName)
                {
                    addNew = false;
                }
            }
            if (addNew)
            {
                ShowQuest(GameManager.Instance.GameData.QuestsData.GetGuest(questName));
            }
        }
    }


    private void CheckComplete(bool tryToCompleteQuest = false)
    {
        // Walks backwards from the last tab; once a complete tab is reported, the flag stops
        // further reports, so only the lowest complete tab reaches the village.
        for (int i = _questPanelItems.Count - 1; i >= 0; i--)
        {
            if (!_dontCreateQuest)
            {
                QuestPanelItemUIController item = _questPanelItems[i];
                if (item.IsComplete())
                {
                    _village.QuestReadyToComplete(item.Quest);
                    _dontCreateQuest = true;
                }
            }
        }
        if (tryToCompleteQuest)
        {
            if (!_dontCreateQuest)
            {
                TryToCompleteQuest();
            }
        }
    }

    public void ShowQuest(QuestsSO.Quest quest, bool bSlide = false)
    {
        // Unless sliding is forced, a quest whose dialog was never shown goes to the village
        // instead of getting a tab; random quests key that dialog by quest id.
        if (!bSlide)
        {
            string questDlg = quest.QuestType == QuestsSO.QuestType.Random ? quest.QuestId : quest.DialogName;
            if (!GameManager.Instance.Player.IsDialogShowed(questDlg))
            {
                _village.OnQuestActivated(quest);
                return;
            }
        }
        QuestPanelItemUIController questPanelItem = Instantiate(_questPanelItemPrefab, transform, false).GetComponent<QuestPanelItemUIController>();
        // The list count before adding serves as the new tab's slot id, which picks its
        // alternating sprite.
        questPanelItem.Init(quest, _questPanelItems.Count);

        int count = _questPanelItems.Count;

        if (count > 0)
        {
            Vector2 pos = _questPanelItems[count - 1].CurrentPosition;
            pos.y -= 150;
            questPanelItem.SetPosition(pos);
        }

        _questPanelItems.Add(questPanelItem);

        // A freshly generated non-regular quest that is not yet complete slides open on its own.
        if (_newQuestGenerated)
        {
            if (quest.QuestType != QuestsSO.QuestType.Regular)
            {
                if (!questPanelItem.IsComplete())
                {
                    bSlide = true;
                }
            }
        }
        if (bSlide)
        {
            questPanelItem.SlideIn();
        }
    }

    public void InitActiveQuests()
    {
        RefreshQuestsPanels();
        CheckComplete();
        CheckNewQuestCanGenerate();
    }

    public void UpdateQuestsProgress()
    {
        for (int i = 0; i < _questPanelItems.Count; i++)
        {
            _questPanelItems[i].UpdateInfo();
        }
    }


    public void TryToCompleteQuest()
    {
        bool complete = false;
        // Opens the last complete tab, whose slide-in then runs its completion; if none is
        // complete, the village shows the story dialog.
        for (int i = _questPanelItems.Count - 1; i >= 0; i--)
        {
            if (_questPanelItems[i].IsComplete())
            {
                complete = true;
                _questPanelItems[i].SlideIn();
                break;
            }
        }
        if (!complete)
        {
            _village.ShowDialog("ShowStoryDialog");
        }
    }

    bool GetEventWithChance(int percent)
    {
        // Turns a percent into a 0..1 threshold, e.g. 75 gives true about three times in four.
        float chance = ((float)percent) / 100;
        return (UnityEngine.Random.Range(0f, 1f) < chance) ? true : false;
    }


}
