/*
 * The village scene's flow. The quest, tribute and upgrade panels register themselves here, and
 * the dialogue viewer is the scene's. On entry: a new player first watches the intro (IntroScene,
 * loaded over the village until it marks "Intro" shown); then the tribute wagon and button are
 * set, the quests panel is filled, and ShowStoryDialog lets the panel add the visit's new quest or
 * plays the level's story dialogue (IntroDialogue on level 1, StoryDialogue-<level> later; each
 * once). Every dialogue request ends in the viewer's OnEndDialogs, after which ContinueFlow takes
 * the next step: a new quest's "before_" dialogue and then its panel, a quest ready to complete:
 * its "after_" dialogue and then the panel completes it (reward), and otherwise the panel's
 * TryToCompleteQuest, which comes back through ShowDialog("ShowStoryDialog") when nothing is
 * left to complete. Then, once a visit (FinishFlow): the new upgrades (the tribute table's first
 * LEVEL_UPGRADES upgrades together from level 2, later ones through ZPlayerSettings.CheckNewUpgrade),
 * the 7-day reward window on a new day, the tribute and level-2 upgrade tutorials, and the end of
 * game messages.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VillageScript : MonoBehaviour
{
    /// <summary>
    /// The panels set these themselves when they wake, so they are not scene references.
    /// </summary>
    [NonSerialized] public UpgradesPanelUIController _upgradesPanelUIController;
    [NonSerialized] public QuestsPanelUIController _questsPanelUIController;
    [NonSerialized] public TributeUIController _tributeUIController;

    public DialogsViewer _dialogsViewer;

    /// <summary>
    /// The daily reward window while it is open, null otherwise.
    /// </summary>
    [NonSerialized] public GameObject drWindow;

    /// <summary>
    /// ZPlayerSettings.CheckNewUpgrade unlocks the upgrade of each tribute from the fifth on; the
    /// first four tribute entries' upgrades are given together from level 2, which fills the
    /// upgrades panel's four visible places and lets the level-2 tutorial buy the Stove.
    /// </summary>
    private const int LEVEL_UPGRADES = 4;
    private const int LEVEL_UPGRADES_LEVEL = 2;

    private const string INTRO_DIALOGUE = "IntroDialogue";
    private const string STORY_DIALOGUE = "StoryDialogue-";

    /// <summary>
    /// Quests waiting for their "before_" dialogue; the first one's is playing when
    /// _questDialogPlaying is set.
    /// </summary>
    private List<QuestsSO.Quest> _activatedQuests = new List<QuestsSO.Quest>();
    private bool _questDialogPlaying;

    private bool _hasQuestToComplete;
    private QuestsSO.Quest _questToComplete;

    private bool _flowDone;

    private UserData Player
    {
        get { return Singleton<GameManager>.Instance.Player; }
    }

    private void Awake()
    {
        EventManager.OnHideWindowEvent += OnHideWindow;
        EventManager.OnResourceCollectedEvent += OnResourceCollected;
    }

    private void OnDestroy()
    {
        EventManager.OnHideWindowEvent -= OnHideWindow;
        EventManager.OnResourceCollectedEvent -= OnResourceCollected;
        if (_dialogsViewer != null)
        {
            _dialogsViewer.OnStartDialogs -= OnStartDialogs;
            _dialogsViewer.OnEndDialogs -= OnEndDialogs;
        }
    }

    private IEnumerator Start()
    {
        _dialogsViewer.InitDialogsViewer();
        _dialogsViewer.OnStartDialogs += OnStartDialogs;
        _dialogsViewer.OnEndDialogs += OnEndDialogs;

        // The upgrades panel registers in its Start.
        yield return null;

        if (!Player.IsTutorialShowed("Intro"))
        {
            Singleton<GameManager>.Instance.GameFlow.LoadSceneAdditive(UIConsts.SCENE_ID.INTRO_SCENE);
            yield return new WaitUntil(() => Player.IsTutorialShowed("Intro"));
            Singleton<GameManager>.Instance.GameFlow.UnloadLoadedScene(UIConsts.SCENE_ID.INTRO_SCENE);
        }
        else
        {
            MusicManager.PlayMapTrack();
        }

        _tributeUIController.UpdateTributes();
        _tributeUIController.TryHideTribute();

        _questsPanelUIController.InitActiveQuests();
        ShowStoryDialog();
    }

    #region Dialogues

    /// <summary>
    /// Runs the named step of this flow after the dialogue viewer's fade time; the quests panel
    /// asks for "ShowStoryDialog" when it has no quest left to complete.
    /// </summary>
    public void ShowDialog(string step)
    {
        Invoke(step, DialogsViewer.CHANGE_BACK_SPEED);
    }

    /// <summary>
    /// Lets the quests panel add the visit's new quest, or else show the story; when neither
    /// leaves anything to wait for, the visit's flow ends.
    /// </summary>
    private void ShowStoryDialog()
    {
        int questsCount = Player.CurrentQuests.Count;
        bool questCanComplete = _questsPanelUIController.SpawnQuest();
        if (Player.CurrentQuests.Count > questsCount)
        {
            // One new quest a visit: later calls only show the story.
            _questsPanelUIController.RefreshQuestPauses();
        }
        // A quest dialogue or completion still waiting comes back here through the quests panel.
        if (questCanComplete && _activatedQuests.Count == 0 && !_hasQuestToComplete)
        {
            FinishFlow();
        }
    }

    /// <summary>
    /// Plays the level's story dialogue unless it was shown before (or there is none), and
    /// answers whether nothing is shown, so that quests may complete now.
    /// </summary>
    public bool TryShowStoryDialog()
    {
        string dialogName = Player.CurrentLevelNumber <= 1 ? INTRO_DIALOGUE : STORY_DIALOGUE + Player.CurrentLevelNumber;
        if (Player.IsDialogShowed(dialogName) || !_dialogsViewer.HasDialogue(dialogName))
        {
            return true;
        }
        Player.SetDialogShowed(dialogName);
        _dialogsViewer.TryShowDialogue(dialogName);
        return false;
    }

    /// <summary>
    /// A quest whose dialogue was not shown yet: its "before_" dialogue plays first, then its panel
    /// slides in.
    /// </summary>
    public void OnQuestActivated(QuestsSO.Quest quest)
    {
        foreach (QuestsSO.Quest activated in _activatedQuests)
        {
            if (activated.QuestId == quest.QuestId)
            {
                return;
            }
        }
        _activatedQuests.Add(quest);
        ContinueFlowLater();
    }

    /// <summary>
    /// The quest's "after_" dialogue plays, then the quests panel completes it.
    /// </summary>
    public void QuestReadyToComplete(QuestsSO.Quest quest)
    {
        _questToComplete = quest;
        _hasQuestToComplete = true;
        ContinueFlowLater();
    }

    private void ContinueFlowLater()
    {
        CancelInvoke("ContinueFlow");
        Invoke("ContinueFlow", DialogsViewer.CHANGE_BACK_SPEED);
    }

    /// <summary>
    /// The next step once no dialogue shows; a step that starts a dialogue stops here, and the
    /// dialogue's end brings the flow back. A quest dialogue the viewer does not have is skipped.
    /// </summary>
    private void ContinueFlow()
    {
        if (_dialogsViewer.IsShowing())
        {
            return;
        }

        while (_activatedQuests.Count > 0)
        {
            QuestsSO.Quest quest = _activatedQuests[0];
            string dialogName = QuestDialogName(quest);
            if (!_questDialogPlaying && _dialogsViewer.HasDialogue("before_" + dialogName))
            {
                _questDialogPlaying = true;
                _dialogsViewer.ShowQuestDialog(dialogName);
                return;
            }
            // Its dialogue is over (or it has none): its panel comes in.
            _questDialogPlaying = false;
            _activatedQuests.RemoveAt(0);
            Player.SetDialogShowed(dialogName);
            _questsPanelUIController.ShowQuest(quest, true);
        }

        if (_hasQuestToComplete)
        {
            _hasQuestToComplete = false;
            string dialogName = QuestDialogName(_questToComplete);
            if (_dialogsViewer.HasDialogue("after_" + dialogName))
            {
                _dialogsViewer.ShowAfterQuestDialog(dialogName);
                return;
            }
        }
        _questsPanelUIController.TryToCompleteQuest();
    }

    /// <summary>
    /// As the quests panel names it: the quest id of a random quest, the dialogue name of others.
    /// </summary>
    private string QuestDialogName(QuestsSO.Quest quest)
    {
        return quest.QuestType == QuestsSO.QuestType.Random ? quest.QuestId : quest.DialogName;
    }

    private void OnStartDialogs()
    {
        _upgradesPanelUIController.HideOnDialogue();
    }

    /// <summary>
    /// Called by the viewer when its queue is empty, also right after a name it does not know.
    /// </summary>
    private void OnEndDialogs(string lastDialog)
    {
        // The viewer lowers the music for dialogues.
        MusicManager.setMusicVolume(Singleton<GameManager>.Instance.Settings.User.MusicVolume, 1f);
        _upgradesPanelUIController.ShownDialogue();
        ContinueFlowLater();
    }

    #endregion

    #region End of the visit's flow

    private void FinishFlow()
    {
        if (_flowDone)
        {
            return;
        }
        _flowDone = true;

        CheckNewUpgrades();
        if (!ShowDailyRewards())
        {
            AfterDailyRewards();
        }
    }

    private void CheckNewUpgrades()
    {
        if (Player.CurrentLevelNumber >= LEVEL_UPGRADES_LEVEL)
        {
            for (int i = 0; i < LEVEL_UPGRADES; i++)
            {
                string upgradeName = Singleton<GameManager>.Instance.GameData.TributesData.TributeItems[i].UpgradeName;
                if (Singleton<GameManager>.Instance.Settings.GetUpgradeProgress(upgradeName) < 0)
                {
                    Singleton<GameManager>.Instance.Settings.SetUpgradeProgress(upgradeName, 0);
                    EventData eventData = new EventData("OnNewUpgradeEvent");
                    eventData.Data.Add("upgrade", upgradeName);
                    Singleton<GameManager>.Instance.EventManager.CallOnNewUpgradeEvent(eventData);
                }
            }
        }
        Singleton<GameManager>.Instance.Settings.CheckNewUpgrade();
    }

    /// <summary>
    /// Opens the 7-day reward window when a reward is ready and the window was not shown since;
    /// answers whether it opened.
    /// </summary>
    private bool ShowDailyRewards()
    {
        Player.RefreshDailyRewardsTable();
        if (!Player.NeedShowDailyRewards())
        {
            return false;
        }

        GameObject prefab = Singleton<GameManager>.Instance.PrefabsCache.GetPrefab("DailyRewards7Window");
        drWindow = Instantiate(prefab, Singleton<GameManager>.Instance.GameFlow.GetUICreator().transform, false);
        Player.DailyRewardWindowShowed = true;
        Player.TimeStop = true;
        drWindow.GetComponent<BaseUIController>().Show();
        return true;
    }

    private void OnHideWindow(EventData e)
    {
        if (drWindow != null && e != null && e.Data.ContainsKey("form")
            && (UIConsts.FORM_ID)e.Data["form"] == UIConsts.FORM_ID.DAILY_REWARD7_WINDOW)
        {
            drWindow = null;
            AfterDailyRewards();
        }
    }

    private void AfterDailyRewards()
    {
        _tributeUIController.ShowTributeAfterDialog();
        _tributeUIController.TryToShowTutorial_15();
        TryShowTutorial_8();

        ShowFinalMessage();
        if (!Player.IsTutorialShowed("Outro"))
        {
            StartCoroutine(ShowFinalMessageAfterOutro());
        }
    }

    /// <summary>
    /// Level 2 teaches buying an upgrade: the upgrades panel opens and the tutorial points at the
    /// Stove until it is bought (the upgrade pop-up asks again when it closes unbought).
    /// </summary>
    public void TryShowTutorial_8()
    {
        if (Player.CurrentLevelNumber != 2 || Player.IsTutorialShowed(TutorialConsts.TUTORIAL_8)
            || Singleton<GameManager>.Instance.Settings.GetUpgradeProgress(GameData.UpgradeName.Stove.ToString()) == 99)
        {
            return;
        }

        GameObject stove = null;
        GameObject item;
        for (int i = 0; (item = _upgradesPanelUIController.GetItemByIndex(i)) != null; i++)
        {
            if (item.GetComponent<UpgradeItemUIController>().Type == GameData.UpgradeName.Stove)
            {
                stove = item;
                break;
            }
        }
        if (stove == null)
        {
            return;
        }

        if (!_upgradesPanelUIController.IsOpened())
        {
            _upgradesPanelUIController.SlideOpen();
        }
        EventData data = new EventData("OnTutorialNeededEvent");
        data.Data["id"] = TutorialConsts.TUTORIAL_8;
        data.Data["obj"] = stove;
        Singleton<GameManager>.Instance.EventManager.CallOnTutorialNeededEvent(data);
    }

    /// <summary>
    /// The end-of-game message: once every tribute's upgrade is given (LastQuestUIController
    /// records "FinalMessage"), and once more after the outro. The message picks its text from
    /// these records when it starts, so "AfterOutroMessage" is recorded only after that.
    /// </summary>
    private void ShowFinalMessage()
    {
        bool afterOutro = Player.IsTutorialShowed("Outro");
        if (afterOutro ? Player.IsTutorialShowed("AfterOutroMessage")
            : Player.TributesCount < Consts.MAX_UPGRADES || Player.IsTutorialShowed("FinalMessage"))
        {
            return;
        }
        Singleton<GameManager>.Instance.EventManager.CallOnShowFinalMessage(new EventData("OnShowFinalMessage"));
        if (afterOutro)
        {
            StartCoroutine(SetTutorialShowedLater("AfterOutroMessage"));
        }
    }

    private IEnumerator SetTutorialShowedLater(string id)
    {
        yield return null;
        Player.SetTutorialShowed(id);
    }

    /// <summary>
    /// The outro plays over the village when the last upgrade is built.
    /// </summary>
    private IEnumerator ShowFinalMessageAfterOutro()
    {
        yield return new WaitUntil(() => Player.IsTutorialShowed("Outro"));
        ShowFinalMessage();
    }

    #endregion

    private void OnResourceCollected(EventData e)
    {
        if (_questsPanelUIController != null)
        {
            _questsPanelUIController.UpdateQuestsProgress();
        }
    }
}
