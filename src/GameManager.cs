/*
 * The game's one shared state: the event hub, the settings with the current player, the static
 * game data, the scene and window flow, and the server statistic. Initialize creates them and Load
 * reads the data and the saved settings; until Initialize runs, EventManager and GameFlow are null
 * (MatchManager's direct-start fallback tests this).
 */
using UnityEngine;

public class GameManager : Singleton<GameManager>
{
    public EventManager EventManager;
    public ZPlayerSettings Settings;
    public GameData GameData;
    public GameFlow GameFlow;
    public ServerStatistic ServerStatistic;
    public ObjectsPool VillageParticlesPool;
    public AtlasFramesCache AtlasFramesCache = new AtlasFramesCache();
    public MatchPrefabsCache PrefabsCache;

    /// <summary>
    /// The current profile; Settings must be loaded first.
    /// </summary>
    public UserData Player
    {
        get { return Settings == null ? null : Settings.User; }
    }

    public bool LocalSettingsLoaded;
    public bool ColdStart = true;
    public bool MainMenuFirstStart = true;
    public bool isNeedReminder;
    public bool allowQuit;

    public void Initialize()
    {
        EventManager = new EventManager();
        Settings = new ZPlayerSettings();
        GameData = new GameData();
        GameFlow = new GameFlow();
        ServerStatistic = new ServerStatistic();
        Tutorials.Init();
    }

    public void Load()
    {
        GameData.Load();
        GameData.UpgradesData = Resources.Load<VillageUpgradesSO>("Data/Village/VillageUpgrades");
        GameData.QuestsData = Resources.Load<QuestsSO>("Data/Village/Quests");
        GameData.BonusesData = Resources.Load<BonusesSO>("Data/Village/Bonuses");
        GameData.TributesData = Resources.Load<TributeSO>("Data/Village/Tributes");
        Settings.LoadLocal();
    }

    /// <summary>
    /// Tutorials are shown by whoever handles OnTutorialNeededEvent; the id names a TutorialsData item.
    /// </summary>
    public void ShowTutorial(string id, bool destroyWithObject)
    {
        EventData e = new EventData("OnTutorialNeededEvent");
        e.Data["id"] = id;
        e.Data["destroyWithObject"] = destroyWithObject;
        EventManager.CallOnTutorialNeededEvent(e);
    }

    public void ShowTutorialDelayed(string id, float delay)
    {
        LeanTween.delayedCall(delay, () => ShowTutorial(id, false));
    }

    /// <summary>
    /// An empty id closes the tutorials shown.
    /// </summary>
    public void HideTutorial(string id)
    {
        EventData e = new EventData("OnTutorialCloseNeededEvent");
        e.Data["id"] = id;
        EventManager.CallOnTutorialCloseNeededEvent(e);
    }

    /// <summary>
    /// Quits only once the exit window has allowed it.
    /// </summary>
    public void TryApplicationQuit()
    {
        if (allowQuit)
        {
            Settings.SaveLocal();
            Application.Quit();
        }
    }
}
