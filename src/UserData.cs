/*
 * Holds one player's saved progress as serializable fields, plus the methods that change those
 * fields during play. Gold, wood and stone live in Resources, and other items live in
 * InventoryItems and ChronicleRunes; AddItem, RemoveItem and GetItemsCount send each type to the
 * right store. Quests move from CurrentQuests to CompletedQuests. SetActiveNextQuest tries regular
 * quests first, then fixed ones, then a small pool of generated random quests, which CompleteQuest
 * refills. The daily reward table is built at random under reroll rules and is advanced by
 * RefreshDailyRewardsTable once 24 hours have passed. Several methods go through
 * GameManager.Instance for events, quest data and the current Player.
 */
using System.Collections.Generic;
using System;
using Melvedex.io;
using UnityEngine;
using UnityEngine.Analytics;
using TbsFramework.Cells;

[Serializable]
public class UserData
{
	/// <summary>
	/// Kept out of serialization, so the score is lost when the profile is saved and reloaded.
	/// </summary>
	[NonSerialized]
	public double	currentLevelScore;

	/// <summary>
	/// Read and written only through the MatchBoardData property; the constructor starts it as
	/// null.
	/// </summary>
	MatchBoardData _matchBoardData;

	public string Name;
	public int AvatarId;

	public int RockArtefactsCounter;

	public int RestoreLevelNumberAfterLevelList;
	/// <summary>
	/// One-based. GetCurrentLevelName reads randomlevels[CurrentLevelNumber - 1],
	/// IsCurrentLevelSaved compares it with SavedLevel, and SetNewTimer varies the time only above
	/// 42.
	/// </summary>
	public int CurrentLevelNumber;

	public bool WinLevel;
	public int LevelsCompleted;
	[Serializable]
	public class DictMapPointsData : SerializableDictionary<string, MapPointData> { }
	/// <summary>
	/// Keyed by level number as a string. GetMaxLevel parses every key with int.Parse, and the
	/// badge and completion checks look up the keys "1" to "200".
	/// </summary>
	public DictMapPointsData MapPointsData;

	[Serializable]
	public class DictPowerUpCounter : SerializableDictionary<GameData.PowerUpType, int> { }
	public DictPowerUpCounter PowerUpCounter;

	[Serializable]
	public class DictPowerUpsState : SerializableDictionary<GameData.PowerUpType, int> { }
	/// <summary>
	/// SetDefaults sets every type to -1. Matching upgrade bonuses in ReceiveBonusForUpgrade raise
	/// a negative value to 0 and leave values of 0 or more alone.
	/// </summary>
	public DictPowerUpsState PowerUpsState;

	[Serializable]
	public class DictPowerUpsUpgradeLevel : SerializableDictionary<GameData.PowerUpType, int> { }

	[Serializable]
	public class DictPowerUpMeter : SerializableDictionary<GameData.PowerUpType, float> { }
	/// <summary>
	/// Also created by the constructor, because SetDefaults writes into it through the indexer
	/// without creating it again.
	/// </summary>
	public DictPowerUpMeter PowerUpMeter;
	[Serializable]
	public class DictMinigames : SerializableDictionary<EMinigameType, int> { }
	/// <summary>
	/// Running totals. OnWinLevel adds the per-level counts from InGameMinigamesProgress into
	/// these.
	/// </summary>
	public DictMinigames MinigamesProgress;
	/// <summary>
	/// Progress for the level in play. MakeTheMinigameCompleted adds to it, OnWinLevel merges it
	/// into MinigamesProgress, and ClearSavedLevel empties it.
	/// </summary>
	public DictMinigames InGameMinigamesProgress;

	public DictPowerUpsUpgradeLevel PowerUpsUpgradeLevel;
	public float MapLastPosX;
	public float MapLastPosY;
	public float RoyalCommendation;

	public List<string> ShowedDialogs;

	public List<string> NewQuests;
	public List<string> CurrentQuests;
	public List<string> CompletedQuests;
	[Serializable]
	public class DictRandomizedQuests : SerializableDictionary<int, QuestsSO.Quest> { }
	/// <summary>
	/// Pool of generated quests keyed by the random index 0 to 13 that produced them.
	/// CurrentRandomQuests holds the same keys.
	/// </summary>
	public DictRandomizedQuests RandomQuests;
	public List<int> CurrentRandomQuests;
	/// <summary>
	/// Rises by one with each generated quest and is added to its QuestId, so two quests made from
	/// the same template get different ids.
	/// </summary>
	public int RandomQuestIndex;
	public bool AllRegularQuestsUsed;
	public bool AllFixedQuestsUsed;
	public int LastQuestOnLevel;
	public bool LastAddedQuestIsFixed;

	[Serializable]
	public class DictInventoryItems : SerializableDictionary<GameData.ItemType, int> { }
	public DictInventoryItems InventoryItems;

	public List<GameData.ItemType> ObstacleItems;
	/// <summary>
	/// Runes are taken from the front of this list. Its length counts toward the ChronicleRune
	/// group in GetItemsCount.
	/// </summary>
	public List<GameData.ItemType> ChronicleRunes;
	public List<int> ChronicleRunesOnlvl;

	public int TotalRunesOnLevel;

	public int	ShieldGamePieceTrigger;
	public int Gem;
	public int Stars;
	public int Badges;
	public int Lives;
	public long LivesStartCounterTime;
	public int Feathers;
	public int SlotTokens;
	public int SpinCounter;
	public long NextFreeSpinTimeTicks;

	public int TradeTickets;

	public float Shields;
	public float BluePotionsMeter;
	[Serializable]
	public class DictUpgradesProgress : SerializableDictionary<string, int> { }
	public DictUpgradesProgress UpgradesProgress;
	public int TributesCount;
	public int TributesSending;
	public int TributeAchivedlevel;

	public bool ItemMap;
	public bool UpgradeTreasureChestShownOnMap;
	public bool JumpMeterx2;
	public bool UpgradeCompass;

	[Serializable]
	public class DictResources : SerializableDictionary<ResourceType, float> { }
	/// <summary>
	/// Values are floats, but every read in this class truncates them to int.
	/// RemoveResourcesForUpgrade uses price index i as (ResourceType)i, so Price arrays follow the
	/// enum order.
	/// </summary>
	public DictResources Resources;

	[Serializable]
	public class DictChipUpgrades : SerializableDictionary<int, int> { }
	/// <summary>
	/// Keys run from 0 to MatchConsts.MaxChipsCount - 1. ReceiveBonusForUpgrade increments keys 0
	/// to 4 for the gold, wood, stone, power-up and jump piece bonuses.
	/// </summary>
	public DictChipUpgrades ChipUpgrades;

	public bool LastLevelWinTrigger;
	public bool FlashSaleShown;
	public List<string> TimedSalesShown;
	public bool IntroSkipped;
	public int BringingHomeTheBeaconCounter;

	[Serializable]
	public class DictArtefactSetsProgress : SerializableDictionary<string, bool> { }
	public DictArtefactSetsProgress ArtefactSetsProgress;

	[Serializable]
	public class DictArtefactItems : SerializableDictionary<GameData.ItemType, int> { }
	public DictArtefactItems ArtefactItems;

	public int StartLevelTime;
	public bool TimeStop;
	public bool TimedMode;
	public bool AlwaysMode;
	public string CustomCursorName;

	public bool CustomCursor;
	public bool Fullscreen;
	public bool AspectRatio;
	public bool AutoDialogs;
	public bool Tutorials;
	public float MusicVolume;
	public float SoundVolume;
	public float VoiceVolume;
	public string LastMatch3Track;
	public bool DontShowExitGameWindow;
	public bool ShowReminderOnExit;
	public List<string> TutorialsShowed;
	public int BadgesStage;

	public int gameDayCount;
	public int realDayCount;
	/// <summary>
	/// Local DateTime.Now ticks. GenerateNewDailyRewardsTable resets it, and
	/// RefreshDailyRewardsTable measures the 24-hour gap from it.
	/// </summary>
	public long lastLoginDateTicks;
	/// <summary>
	/// A new table gives day 1 Collected 0 and every later day -1. The refresh opens the next -1
	/// entry, and a 1 on the last entry starts a new table.
	/// </summary>
	public List<DailyReward> DailyRewardsTable;
	public bool DailyRewardWindowShowed;
	public DailyQuest CurrentDailyQuest;
	public List<DailyQuest> DailyQuestsQueue;
	public bool FreeGemsBonus;
	public long lastMapDateTicks;
	public long lastRessurectDateTicks;

	public bool Extractor;
	public bool PowerSlots;
	public bool Sequencer;
	public bool Spawner;
	public bool DowsingRod;
	public int Lantern;
	public int EnterTheGameAmount;
	public int TimeForLevel;
	public int SavedTimeForLevel;
	public bool TimeEnded;
	public int screenWidth;
	public int screenHeight;
	/// <summary>
	/// -1 means no saved level. IsCurrentLevelSaved needs a positive value that matches
	/// CurrentLevelNumber.
	/// </summary>
	public int SavedLevel;
	public SavedLevelData SavedActiveLevelData;
	public bool IsLevelSaved;
	public bool IsLevelFinished;
	public string FacebookID;
	public long LastOnlineSaveTimeStamp;
	public bool Sunburst;
	public bool ShowAds;

	/// <summary>
	/// Maps a level position to the number in its asset name. It starts as 1 to 42 in order and
	/// grows in shuffled batches of 32.
	/// </summary>
	public List<int> randomlevels;
	public int randomIndex;

	public TributeElement currentTribute;
	public int RandomTributeGemsReward;
	public bool EyeBallMapOpened;
	public int RestartCounter;

	/// <summary>
	/// Holds the indices 0 to PUSH_NOTIFICATIONS_COUNT - 1 in shuffled order.
	/// </summary>
	public List<int> RandomizedPushNotifications;

	public bool UnlockMapFreeButton;
	public bool OutOfTime;
	public int Resurrections;
	public int ResurrectionsWithGems;
	public int ResurrectionsWithAds;
	public int Attempts;
	public bool player_bought_inapp;
	public bool review_game_window;
	public long FlashSaleEndTime;
	public List<string> RedeemedCodes;
	public float AmountOfAditionalLevelTimes;
	public int AmountOfAditionalLevelMoves;

	public bool WoodCollectedLog;
	public int WoodCollected;
	public int TreasureChestsUnlocked;
	public int BombsCreated;
	public int SequencesCompleted;
	/// <summary>
	/// Names of progression events already sent, so AddAnalyticsEvent reports each name only once.
	/// </summary>
	public List<string> AnalyticEvents;



    public MatchBoardData MatchBoardData
    {
        get
        {
            return _matchBoardData;
        }

        set
        {
            _matchBoardData = value;
        }
    }

    /// <summary>
    /// Creates only ObstacleItems and PowerUpMeter. Every other collection stays null until
    /// SetDefaults runs or a saved profile is deserialized into the object.
    /// </summary>
    public UserData()
	{
		_matchBoardData = null;
		ObstacleItems = new List<GameData.ItemType>();
		PowerUpMeter = new DictPowerUpMeter();

	}

	//---------------------------------------------------------------------------------------------------------
	//---------------------------------------------------------------------------------------------------------

	public bool IsCurrentLevelSaved()
	{
		// With the default SavedLevel of -1 this is always false. SavedLevel 5 with
		// CurrentLevelNumber 5 gives true.
		return ((SavedLevel > 0) && (SavedLevel == CurrentLevelNumber));
	}

	//---------------------------------------------------------------------------------------------------------
	//---------------------------------------------------------------------------------------------------------

	public string GetCurrentLevelName()
	{
		// Grows randomlevels when the current level lies past its end. With 42 entries and level
		// 43, the test 42 <= 42 passes, one batch of 32 is appended, and index 42 then points at
		// the first of the shuffled 11 to 30 block. One call adds only one batch.
		if (randomlevels.Count <= CurrentLevelNumber - 1)
		{
			AddRandom32Levels();
		}

		// Produces names such as "level_17" from the stored number, not from the position itself.
		return string.Format("level_{0}", randomlevels[CurrentLevelNumber - 1]);
	}

	/// <summary>
	/// Builds a new profile. It creates the collections the constructor leaves null and sets the
	/// starting counts, volumes and flags.
	/// </summary>
	public void SetDefaults()
	{
		EnterTheGameAmount = 0;
		RockArtefactsCounter = 0;

		// -1 is the "no saved level" value checked by IsCurrentLevelSaved.
		SavedLevel = -1;

		RestoreLevelNumberAfterLevelList = 0;
		CurrentLevelNumber = 1;
		LevelsCompleted = 0;

		SetDefMapData();

		Resources = new DictResources();
		Resources.Add(ResourceType.Gold, 0);
		Resources.Add(ResourceType.Wood, 0);
		Resources.Add(ResourceType.Stone, 0);

		ChipUpgrades = new DictChipUpgrades();
		randomlevels = new List<int>();

		AvatarId = 1;

		DowsingRod = false;
		Extractor = false;
		PowerSlots = false;
		Sequencer = false;
		Spawner = false;
		Sunburst = false;
		ItemMap = false;
		UpgradeTreasureChestShownOnMap = false;
		JumpMeterx2 = false;
		UpgradeCompass = false;
		Lantern = 0;
		TimedMode = false;
		TimeForLevel = 0;
		SavedTimeForLevel = 0;
		TimeEnded = false;
		AlwaysMode = true;
		TimeStop = false;
		EyeBallMapOpened = false;
		RestartCounter = 0;
		FlashSaleEndTime = 0;

		IsLevelSaved = false;
		IsLevelFinished = false;





		// Gives each chip index an upgrade count of 0, so the += in ReceiveBonusForUpgrade finds
		// an entry.
		for (int i = 0; i < MatchConsts.MaxChipsCount; i++)
		{
			ChipUpgrades.Add(i, 0);
		}

		ShowedDialogs = new List<string>();

		CurrentQuests = new List<string>();
		CompletedQuests = new List<string>();
		RandomQuests = new DictRandomizedQuests();
		CurrentRandomQuests = new List<int>();

		NewQuests = new List<string>();

		ObstacleItems = new List<GameData.ItemType>();

		ChronicleRunes = new List<GameData.ItemType>();
		ChronicleRunesOnlvl = new List<int>();
		TotalRunesOnLevel = 0;

		InventoryItems = new DictInventoryItems();

        PowerUpCounter = new DictPowerUpCounter();
        PowerUpsState = new DictPowerUpsState();
        PowerUpsUpgradeLevel = new DictPowerUpsUpgradeLevel();
        MinigamesProgress = new DictMinigames();
        // Gives every minigame type an entry, so OnWinLevel has a total to add each per-level
        // count to.
        foreach (EMinigameType t in Enum.GetValues(typeof(EMinigameType)))
        {
            MinigamesProgress.Add(t,0);
        }
        InGameMinigamesProgress = new DictMinigames();
        foreach (EMinigameType t in Enum.GetValues(typeof(EMinigameType)))
        {
            InGameMinigamesProgress.Add(t, 0);
        }

        SavedActiveLevelData = new SavedLevelData();
		review_game_window = false;

		RoyalCommendation = 5;

		Stars = 0;
		Badges = 0;
		Lives = Consts.MAX_LIVES_COUNT;

		Feathers = Consts.START_FEATHERS_COUNT;
		SlotTokens = Consts.START_TOKENS_COUNT; ;
		TradeTickets = Consts.START_TICKETS_COUNT;

		Shields = 0;
		BluePotionsMeter = 0;

		gameDayCount = 1;
		realDayCount = 1;
		// Starts the daily reward clock at profile creation.
		lastLoginDateTicks = DateTime.Now.Ticks;
		DailyRewardsTable = new List<DailyReward>();
		FlashSaleShown = false;
		TimedSalesShown = new List<string>();
		lastMapDateTicks = 0;
		FreeGemsBonus = true;
		lastRessurectDateTicks = 0;

		player_bought_inapp = false;

		IntroSkipped = false;

		// The stored resolution starts at the UI design resolution, truncated to whole pixels.
		screenWidth = (int)UIConsts.DESIGN_RESOLUTION.x;
		screenHeight = (int)UIConsts.DESIGN_RESOLUTION.y;

		ShieldGamePieceTrigger = -1;

		UpgradesProgress = new DictUpgradesProgress();
		Gem = Consts.START_GEMS_COUNT;

		BringingHomeTheBeaconCounter = -1;
		ArtefactSetsProgress = new DictArtefactSetsProgress();

		ArtefactItems = new DictArtefactItems();

		AutoDialogs = true;
		Tutorials = true;
		MusicVolume = 0.55f;
		SoundVolume = 0.50f;
		VoiceVolume = 0.78f;

		// The first 42 positions map to levels 1 to 42 in order. Only later batches from
		// AddRandom32Levels are shuffled.
		for (int i = 1; i <= 42; ++i)
			randomlevels.Add(i);

		randomIndex = 0;

		LastMatch3Track = "";
		DontShowExitGameWindow = true;

		// Covers every PowerUpType value. PowerUpMeter is written here through the indexer and
		// needs the instance made by the constructor.
		foreach (GameData.PowerUpType type in Enum.GetValues(typeof(GameData.PowerUpType)))
		{
			PowerUpCounter[type] = Consts.START_POWERUP_COUNT;
			PowerUpsState[type] = -1;
			PowerUpsUpgradeLevel[type] = 0;
			PowerUpMeter[type] = 0;
		}

		OutOfTime = false;
		Resurrections = 0;
		// Starts at 1, and OnWinLevel resets it to 1 as well, unlike the other resurrection
		// counters, which reset to 0.
		ResurrectionsWithGems = 1;
		ResurrectionsWithAds = 0;
		Attempts = 0;


		WoodCollectedLog = false;
		WoodCollected = 0;
		TreasureChestsUnlocked = 0;
		BombsCreated = 0;
		SequencesCompleted = 0;

		TutorialsShowed = new List<string>();

		BadgesStage = 0;
		currentTribute = new TributeElement();
		currentTribute.UpgradeName = "empty";
		FacebookID = "";

		// random push notifications list
		RandomizedPushNotifications = new List<int>();
		// Fills 0 to PUSH_NOTIFICATIONS_COUNT - 1 in order, then shuffles it with
		// SharpTools.Shuffle.
		for (int i = 0; i < Consts.PUSH_NOTIFICATIONS_COUNT; i++)
			RandomizedPushNotifications.Add(i);
		SharpTools.Shuffle(RandomizedPushNotifications);

		ShowAds = true;
		AnalyticEvents = new List<string>();

		AmountOfAditionalLevelTimes = 0;
	}

	/// <summary>
	/// Sets the starting map scroll position and creates one map point, level "1", with State 1 and
	/// its animation marked as shown.
	/// </summary>
	private void SetDefMapData()
	{
		MapLastPosX = 18.64681f;
		MapLastPosY = 23.70441f;
		MapPointsData = new DictMapPointsData();
        MapPointData mapPointData = new MapPointData();
        mapPointData.Id = "1";
        mapPointData.Stars = 0;
        mapPointData.State = 1;
        mapPointData.Badge = false;
        mapPointData.AnimationShowed = true;
        mapPointData.MaxPoints = 0;
        mapPointData.DepletedResourceVeins = new List<int>();
        mapPointData.OpenedTreasureChests = new List<int>();
        mapPointData.DestroyedRocks = new List<int>();
        // The dictionary key must equal the point's Id, because later lookups use the level number
        // as a string.
        MapPointsData[mapPointData.Id] = mapPointData;
		UnlockMapFreeButton = false;
	}


	public bool IsTutorialShowed(string id)
	{
		return TutorialsShowed.Contains(id);
	}

	public void SetTutorialShowed(string id)
	{
		// These four tutorial ids are never recorded, so IsTutorialShowed keeps returning false
		// for them.
		if (id == TutorialConsts.TUTORIAL_38 || id == TutorialConsts.TUTORIAL_39 || id == TutorialConsts.TUTORIAL_8 || id == TutorialConsts.TUTORIAL_47) return;

		if (!IsTutorialShowed(id))
			TutorialsShowed.Add(id);
	}

	/// <summary>
	/// Appends 32 entries: levels 11 to 30 shuffled, then levels 31 to 42 shuffled. Each batch
	/// therefore lists all of 11 to 30 before any of 31 to 42. It also resets randomIndex to 0.
	/// </summary>
	public void AddRandom32Levels()
	{
        List<int> randomLevelsForAdd = new List<int>();
		for (int i = 11; i <= 30; ++i)
			randomLevelsForAdd.Add(i);
		SharpTools.Shuffle(randomLevelsForAdd);
		randomlevels.AddRange(randomLevelsForAdd);

		randomLevelsForAdd.Clear();
		for (int i = 31; i <= 42; ++i)
			randomLevelsForAdd.Add(i);
		SharpTools.Shuffle(randomLevelsForAdd);
		randomlevels.AddRange(randomLevelsForAdd);

		randomIndex = 0;
	}

	public void OnWinLevel(string id, int starsCount, bool badge, int points)
	{
		// Reported first because it reads OutOfTime, Resurrections, Attempts and
		// AmountOfAditionalLevelTimes, which the lines below reset.
		MelvedexAnalyticsWrapper.LevelComplete(id, OutOfTime, Resurrections, Attempts, AmountOfAditionalLevelTimes);
		StartLevelTime = 0;
		TimeForLevel = 0;
		SavedTimeForLevel = 0;
		RestartCounter = 0;
		TimeEnded = false;
        // Moves the per-level minigame counts into the totals before ClearSavedLevel and the Clear
        // call empty them.
        foreach (KeyValuePair<EMinigameType, int> pair in InGameMinigamesProgress)
        {
            MinigamesProgress[pair.Key] += pair.Value;
        }
        InGameMinigamesProgress.Clear();
        ClearSavedLevel();
		Attempts = 0;
		Resurrections = 0;
		ResurrectionsWithGems = 1;
		ResurrectionsWithAds = 0;
		AmountOfAditionalLevelTimes = 0;
		OutOfTime = false;
		FreeGemsBonus = true;
		WinLevel = true;
		MapPointData point;
		// Counts a badge only once per level. A repeat win on a point whose Badge is already true
		// adds nothing. If the point is missing, Badges still rises but nothing is marked.
		if (badge && (!MapPointsData.TryGetValue(id, out point) || !point.Badge))
		{
			Badges++;
			if (point != null)
				point.Badge = true;
		}

		DailyQuestManager.OnDailyQuestEvent(DailyQuestType.Win_X_levels, 1);



	}

	/// <summary>
	/// Adds count to the per-level tally, starting from 0 when the type is absent. Two calls with
	/// count 1, then 2, leave 3.
	/// </summary>
	public void MakeTheMinigameCompleted(EMinigameType type, int count = 1)
	{
        int currCount = 0;
		if (InGameMinigamesProgress.ContainsKey(type))
        {
            currCount = InGameMinigamesProgress[type];
        }
		InGameMinigamesProgress[type] = currCount + count;
    }

    /// <summary>
    /// Makes sure the player holds at least itemsNeeded of a type. Resources that fall short get
    /// the shortfall plus a random bonus, are written straight into Resources and are reported to
    /// daily quests. Other items get exactly the shortfall through AddItem.
    /// </summary>
    public void TryAddItemsForBombAndFirstQuest(GameData.ItemType itemType, int itemsNeeded)
    {

        if (itemType == GameData.ItemType.Wood)
        {
            // Example: itemsNeeded 50 and 20 wood held gives toAdd 30. With a bonus of 10, wood
            // becomes 60 and 40 is reported.
            float toAdd = itemsNeeded - Resources[ResourceType.Wood];
            if(toAdd > 0)
            {
               
                // The integer overload of Random.Range excludes the upper bound, so the bonus is 3
                // to 24.
                int bonus = UnityEngine.Random.Range(3, 25);
                Resources[ResourceType.Wood] += toAdd + bonus;
                DailyQuestManager.OnCollectResource(ResourceType.Wood, (int)toAdd + bonus);
            }
           


            return;
        }
        if (itemType == GameData.ItemType.Stone)
        {
            float toAdd = itemsNeeded - Resources[ResourceType.Stone];
            if (toAdd > 0)
            {
                
                int bonus = UnityEngine.Random.Range(3, 25);
                Resources[ResourceType.Stone] += toAdd + bonus;
                DailyQuestManager.OnCollectResource(ResourceType.Stone, (int)toAdd + bonus);
            }



            return;
        }
        if (itemType == GameData.ItemType.Gold)
        {
            float toAdd = itemsNeeded - Resources[ResourceType.Gold];
            if (toAdd > 0)
            {
                
                int bonus = UnityEngine.Random.Range(3, 25);
                Resources[ResourceType.Gold] += toAdd + bonus;
                DailyQuestManager.OnCollectResource(ResourceType.Gold, (int)toAdd + bonus);
            }
            return;
        }
        else
        {
            // Other item types are topped up with no bonus. This path fires AddItem's inventory
            // refresh event, which the resource paths above do not.
            int toAdd = itemsNeeded - GetItemsCount(itemType);
            if (toAdd > 0)
            {
                AddItem(itemType, toAdd);
            }
        }
    }

	public int GetGemsCount()
	{
		return Gem;
	}

	/// <summary>
	/// A zero amount returns before the gems-changed event fires. Negative amounts still go through
	/// and raise the event.
	/// </summary>
	public void AddGems(int amount)
	{
		if (amount == 0) return;

		Gem += amount;
		EventData eventData = new EventData("OnGemsCountChangedEvent");
		GameManager.Instance.EventManager.CallOnGemsCountChangedEvent(eventData);
	}

	/// <summary>
	/// Changes the balance without firing the gems-changed event.
	/// </summary>
	public void AddGemsWithoutMessage(int amount)
	{
		Gem += amount;
	}

	/// <summary>
	/// Gem is not clamped, so removing more than is held leaves a negative count.
	/// </summary>
	public void RemoveGems(int amount)
	{
		Gem -= amount;
		EventData eventData = new EventData("OnGoldCountChangedEvent");
		GameManager.Instance.EventManager.CallOnGemsCountChangedEvent(eventData);
	}

	public bool IsDialogShowed(string dialogName)
	{
		return ShowedDialogs.Contains(dialogName);
	}

	public void SetDialogShowed(string dialogName)
	{
		if (!IsDialogShowed(dialogName))
			ShowedDialogs.Add(dialogName);
	}


	/// <summary>
	/// True only when some entry has Collected 0 and the window has not been shown yet. The shown
	/// flag is read from GameManager.Instance.Player, not from this instance.
	/// </summary>
	public bool NeedShowDailyRewards()
	{
		bool result = false;
		for (int i = 0; i < DailyRewardsTable.Count; i++)
		{
			if (DailyRewardsTable[i].Collected == 0)
			{
				result = true;
				break;
			}
		}
		return result && !GameManager.Instance.Player.DailyRewardWindowShowed;
	}

	/// <summary>
	/// False if any entry has Collected 0, or has -1 with a DayNum already reached. With
	/// gameDayCount 3, day 3 at -1 gives false, while day 5 at -1 is ignored.
	/// </summary>
	public bool IsAllDailyRewardsCollected()
	{
		bool result = true;
		for (int i = 0; i < DailyRewardsTable.Count; i++)
		{
			if (DailyRewardsTable[i].Collected == 0)
			{
				result = false;
				break;
			}
			if (DailyRewardsTable[i].Collected == -1 && DailyRewardsTable[i].DayNum <= gameDayCount)
			{
				result = false;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Creates the table if it is missing, converts a 30-entry table, and otherwise, after more
	/// than 24 hours, opens the next locked day or starts a new cycle once the last day is
	/// collected.
	/// </summary>
	public void RefreshDailyRewardsTable()
	{
		TimeSpan curDate = new TimeSpan(DateTime.Now.Ticks);
		TimeSpan lastDate = new TimeSpan(lastLoginDateTicks);
		CheckDailyRewardsTable();
		// A table of exactly 30 entries is rebuilt to the current slot count, keeping its first
		// six entries. Day 7 opens if day 6 was collected. The new table needs at least seven
		// slots.
		if (DailyRewardsTable.Count == 30)
		{
			List<DailyReward> oldRewards = new List<DailyReward>(DailyRewardsTable.ToArray());
			GenerateNewDailyRewardsTable();
			for (int i = 0; i < 6; i++)
				DailyRewardsTable[i] = oldRewards[i];
			if (oldRewards[5].Collected == 1)
				DailyRewardsTable[6].Collected = 0;
			return;
		}
		// Uses the gap since lastLoginDateTicks. This method does not update that value; only
		// GenerateNewDailyRewardsTable resets it.
		if ((curDate - new TimeSpan(lastLoginDateTicks)).TotalHours > 24)
		{
			DailyRewardWindowShowed = false;
			// A collected last day starts a new cycle with day 1 open. The loop below then stops
			// at that day.
			if (DailyRewardsTable[DailyRewardsTable.Count - 1].Collected == 1)
			{
				GenerateNewDailyRewardsTable();
				DailyRewardsTable[0].Collected = 0;
				DailyRewardWindowShowed = false;
			}
			// Stops at an already open day. Otherwise it opens the first locked one, so Collected
			// [1,1,-1,-1] becomes [1,1,0,-1].
			for (int i = 0; i < DailyRewardsTable.Count; i++)
			{
				if (DailyRewardsTable[i].Collected == 0)
					break;
				if (DailyRewardsTable[i].Collected == -1)
				{
					DailyRewardsTable[i].Collected = 0;
					DailyRewardWindowShowed = false;
					break;
				}
			}
		}
	}

	private void CheckDailyRewardsTable()
	{
		if (DailyRewardsTable == null || DailyRewardsTable.Count == 0)
			GenerateNewDailyRewardsTable();
	}

	/// <summary>
	/// Resets the day counters and login time, then builds SLOTS_COUNT entries. Each entry is
	/// rerolled until it passes the repeat rules, then its amounts are set with CorrectAmounts.
	/// </summary>
	public void GenerateNewDailyRewardsTable()
	{
		lastLoginDateTicks = DateTime.Now.Ticks;
		DailyRewardWindowShowed = false;
		realDayCount = 1;
		gameDayCount = 1;

		DailyRewardsTable = new List<DailyReward>();
		for (int i = 0; i < DailyReward7WindowUIController.SLOTS_COUNT; i++)
		{
			DailyReward newReward = new DailyReward();
			newReward.Collected = i == 0 ? 0 : -1;
			newReward.DayNum = i + 1;
			bool repeat = false;
			do
			{
				// There is a 25% chance of a gems-only reward in the third slot, never on the last
				// day.
				bool isBigReward = UnityEngine.Random.Range(0f, 1f) < 0.25f && i < DailyReward7WindowUIController.SLOTS_COUNT - 1;
				if (isBigReward)
				{
					newReward.RewardType3 = GameData.DailyRewardType.DRT_Gem;
					newReward.RewardType1 = GameData.DailyRewardType.None;
					newReward.RewardType2 = GameData.DailyRewardType.None;
				}
				else
				{

					// Draws two different types, then swaps so that a refill or gem type lands in
					// the first slot.
					if (i < DailyReward7WindowUIController.SLOTS_COUNT - 1)
					{
						newReward.RewardType1 = GetRandomDailyReward(GameData.DailyRewardType.None);
						newReward.RewardType2 = GetRandomDailyReward(newReward.RewardType1);
						newReward.RewardType3 = GameData.DailyRewardType.None;
						if ((newReward.RewardType2 == GameData.DailyRewardType.DRT_Refill_PowerUp) || (newReward.RewardType2 == GameData.DailyRewardType.DRT_Refill_Timer))
						{
							GameData.DailyRewardType buf = newReward.RewardType2;
							newReward.RewardType2 = newReward.RewardType1;
							newReward.RewardType1 = buf;
						}
						if (newReward.RewardType2 == GameData.DailyRewardType.DRT_Gem)
						{
							GameData.DailyRewardType buf = newReward.RewardType2;
							newReward.RewardType2 = newReward.RewardType1;
							newReward.RewardType1 = buf;
						}
					}
					else
					{
						// The last day always gives gems first, then one value from 1 to 3 and one
						// from 4 to 5, cast to DailyRewardType.
						newReward.RewardType1 = GameData.DailyRewardType.DRT_Gem;
						int type = UnityEngine.Random.Range(1, 4);
						newReward.RewardType2 = (GameData.DailyRewardType)type;
						type = UnityEngine.Random.Range(4, 6);
						newReward.RewardType3 = (GameData.DailyRewardType)type;
					}
					// Keeps gems in the first slot whenever they were drawn into the second.
					if (newReward.RewardType2 == GameData.DailyRewardType.DRT_Gem)
					{
						newReward.RewardType2 = newReward.RewardType1;
						newReward.RewardType1 = GameData.DailyRewardType.DRT_Gem;
					}
					// Without gems, a refill type in the second slot is swapped into the first.
					if (newReward.RewardType1 != GameData.DailyRewardType.DRT_Gem)
					{
						if ((newReward.RewardType2 == GameData.DailyRewardType.DRT_Refill_PowerUp) || (newReward.RewardType2 == GameData.DailyRewardType.DRT_Refill_Timer))
						{
							GameData.DailyRewardType buf = newReward.RewardType2;
							newReward.RewardType2 = newReward.RewardType1;
							newReward.RewardType1 = buf;
						}
					}
				}
				// Only non-last days are rerolled. A day is rejected if it repeats the previous
				// day's pair, follows a gems-only day with another, pairs two refills, has any
				// refill in the first three days, or pairs gems with a refill.
				if (i < DailyReward7WindowUIController.SLOTS_COUNT - 1)
				{
					if (i > 0)
					{
						repeat = (newReward.RewardType1 == DailyRewardsTable[i - 1].RewardType1) && (newReward.RewardType2 == DailyRewardsTable[i - 1].RewardType2);
						repeat = repeat || (isBigReward && DailyRewardsTable[i - 1].RewardType3 == GameData.DailyRewardType.DRT_Gem);
					}
					else
						repeat = false;
					repeat = repeat || ((newReward.RewardType1 == GameData.DailyRewardType.DRT_Refill_PowerUp) || (newReward.RewardType1 == GameData.DailyRewardType.DRT_Refill_Timer)) && ((newReward.RewardType2 == GameData.DailyRewardType.DRT_Refill_PowerUp) || (newReward.RewardType2 == GameData.DailyRewardType.DRT_Refill_Timer));
                    if (i < 3) repeat = repeat || ((newReward.RewardType1 == GameData.DailyRewardType.DRT_Refill_PowerUp) || (newReward.RewardType1 == GameData.DailyRewardType.DRT_Refill_Timer) || (newReward.RewardType2 == GameData.DailyRewardType.DRT_Refill_PowerUp) || (newReward.RewardType2 == GameData.DailyRewardType.DRT_Refill_Timer));
					repeat = repeat || ((newReward.RewardType1 == GameData.DailyRewardType.DRT_Gem) && ((newReward.RewardType2 == GameData.DailyRewardType.DRT_Refill_PowerUp) || (newReward.RewardType2 == GameData.DailyRewardType.DRT_Refill_Timer)));
				}
			} while (repeat);
			newReward = CorrectAmounts(newReward, newReward.DayNum);
			DailyRewardsTable.Add(newReward);
		}
	}

	/// <summary>
	/// Keeps drawing from 0 to 5 until the value is neither None nor exceptType. The second draw is
	/// therefore always different from the first.
	/// </summary>
	private GameData.DailyRewardType GetRandomDailyReward(GameData.DailyRewardType exceptType)
	{
		GameData.DailyRewardType result = GameData.DailyRewardType.None;
		while (result == GameData.DailyRewardType.None || result == exceptType)
		{
			result = (GameData.DailyRewardType)UnityEngine.Random.Range(0, 6);
		}
		return result;
	}

	/// <summary>
	/// Scales amounts by t = (dayNum - 1) / (SLOTS_COUNT - 1), which runs from 0 on day 1 to 1 on
	/// the last day. With seven slots, day 4 gives t = 0.5, so a gems-only reward gets (int)Lerp(3,
	/// 15, 0.5) = 9.
	/// </summary>
	private DailyReward CorrectAmounts(DailyReward reward, int dayNum)
	{
		int totalDays = DailyReward7WindowUIController.SLOTS_COUNT;
		float t = (dayNum - 1) / ((float)((float)totalDays - 1));
		if (reward.RewardType3 == GameData.DailyRewardType.DRT_Gem && reward.RewardType2 == GameData.DailyRewardType.None && reward.RewardType1 == GameData.DailyRewardType.None)
		{
			reward.Amount3 = (int)Mathf.Lerp(3, 15, t);
			reward.Amount2 = 0;
			reward.Amount1 = 0;
		}
		else if (dayNum == DailyReward7WindowUIController.SLOTS_COUNT)
		{
			reward.Amount1 = UnityEngine.Random.Range(8, 16);
			reward.Amount2 = UnityEngine.Random.Range(150, 251);
			reward.Amount3 = UnityEngine.Random.Range(1, 3);
		}
		else if (reward.RewardType1 == GameData.DailyRewardType.DRT_Gem && reward.RewardType2 != GameData.DailyRewardType.None)
		{
			reward.Amount1 = (int)Mathf.Lerp(2, 14, t);
			reward.Amount2 = (int)Mathf.Lerp(50f, 400f, t);
			reward.Amount3 = 0;
		}
		else if (reward.RewardType1 == GameData.DailyRewardType.DRT_Refill_PowerUp || reward.RewardType1 == GameData.DailyRewardType.DRT_Refill_Timer)
		{
			reward.Amount1 = (int)Mathf.Lerp(1, 5, t);
			reward.Amount2 = (int)Mathf.Lerp(50f, 400f, t);
			reward.Amount3 = 0;
		}
		else
		{
			int gemsAmount = (int)Mathf.Lerp(100f, 800f, t);
			reward.Amount1 = (int)(gemsAmount * 0.2f);
			reward.Amount2 = gemsAmount - reward.Amount1;
			reward.Amount3 = 0;
		}
		return reward;
	}

	/// <summary>
	/// Adds a quest only while fewer than three are active. Regular quests come first, then a fixed
	/// quest, and a random quest comes last.
	/// </summary>
	public bool SetActiveNextQuest()
	{
		bool result = false;
		if (CurrentQuests.Count < 3)
		{
			result = (!AllRegularQuestsUsed) && SetNextQuest(QuestsSO.QuestType.Regular);
			if (!result)
			{
				// After a fixed quest is added, fixed quests are skipped until a random quest
				// clears LastAddedQuestIsFixed; adding a regular quest does not clear it.
				if (!AllFixedQuestsUsed && !LastAddedQuestIsFixed)
				{
					result = SetNextQuest(QuestsSO.QuestType.Fixed);
				}

				if (!result)
				{
					result = SetNextRandomQuest();
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Takes the first quest of the type, in QuestsData order, that is neither active nor
	/// completed. It records the level it was added on and reports success.
	/// </summary>
	private bool SetNextQuest(QuestsSO.QuestType questType)
	{
		bool result = false;
		List<QuestsSO.Quest> quests = GameManager.Instance.GameData.QuestsData.GetQuestsByType(questType);
		for (int i = 0; i < quests.Count; i++)
		{
			if (!CurrentQuests.Contains(quests[i].Name) && !CompletedQuests.Contains(quests[i].Name))
			{
				AddQuest(quests[i].Name);
				LastQuestOnLevel = CurrentLevelNumber;
				result = true;
				if (questType == QuestsSO.QuestType.Fixed)
				{
					LastAddedQuestIsFixed = true;
					break;
				}
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Fills the pool when it is empty, then adds the first pooled quest whose QuestId is neither
	/// active nor completed. The loop reads the pool through GameManager.Instance.Player.
	/// </summary>
	private bool SetNextRandomQuest()
	{
		if (RandomQuests == null || RandomQuests.Count == 0)
			InitRandomQuestList();
		bool result = false;
		foreach (KeyValuePair<int, QuestsSO.Quest> pair in GameManager.Instance.Player.RandomQuests)
		{
			if (!CurrentQuests.Contains(pair.Value.QuestId) && !CompletedQuests.Contains(pair.Value.QuestId))
			{
				AddQuest(pair.Value.QuestId);
				LastQuestOnLevel = CurrentLevelNumber;
				result = true;
				LastAddedQuestIsFixed = false;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// The pool starts with five generated quests.
	/// </summary>
	private void InitRandomQuestList()
	{
		for (int i = 0; i < 5; i++)
		{
			AddRandomQuestToList();
		}
	}
	/// <summary>
	/// Draws an index from 0 to 13 not already in use, generates a quest from it, and names it
	/// Name-RandomQuestIndex. For example, quest Q with index 7 becomes Q-7.
	/// </summary>
	private void AddRandomQuestToList()
	{
		int maxRandomCount = 14;
		int rand = UnityEngine.Random.Range(0, maxRandomCount);
		while (CurrentRandomQuests.Contains(rand))
		{
			rand = UnityEngine.Random.Range(0, maxRandomCount);
		}
		QuestsSO.Quest quest = GameManager.Instance.GameData.QuestsData.GenerateRandomGuest(rand);
		quest.QuestId = quest.Name + "-" + RandomQuestIndex.ToString();
		RandomQuests.Add(rand, quest);
		CurrentRandomQuests.Add(rand);
		RandomQuestIndex++;
	}

	/// <summary>
	/// Adds the replacement before removing the old entry. The old key is still in
	/// CurrentRandomQuests during the draw, so the new quest cannot reuse it.
	/// </summary>
	private void RemoveRandomQuestFromList(QuestsSO.Quest quest)
	{
		AddRandomQuestToList();
		foreach (KeyValuePair<int, QuestsSO.Quest> pair in RandomQuests)
		{
			if (pair.Value.QuestId == quest.QuestId)
			{
				// The break right after Remove ends the enumeration, because RandomQuests has just
				// changed.
				RandomQuests.Remove(pair.Key);
				CurrentRandomQuests.Remove(pair.Key);
				break;
			}
		}
	}

	/// <summary>
	/// Refuses an id that is already active or is listed in NewQuests.
	/// </summary>
	public bool AddQuest(string id)
	{
		if (CurrentQuests.Contains(id)) return false;
		if (NewQuests.Contains(id)) return false;
		CurrentQuests.Add(id);
		return true;
	}

	/// <summary>
	/// Every required item must be held in at least the required amount. Named types are counted
	/// directly, and untyped entries are counted by the group parsed from ItemName.
	/// </summary>
	public bool IsCanCompleteQuest(string id)
	{
		QuestsSO.Quest q = GameManager.Instance.GameData.QuestsData.GetGuest(id);

		for (int i = 0; i < q.RequiredItems.Count; i++)
		{
			GameData.ItemType itemType = q.RequiredItems[i].ItemType;
			GameData.ItemGroup itemGroup = GameData.GetInventoryGroupFromString(q.RequiredItems[i].ItemName);
			int amount = q.RequiredItems[i].Amount;

			int count = itemType != GameData.ItemType.None ? GetItemsCount(itemType) : GetItemsCount(itemType, itemGroup);

			if (count < amount)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Spends the required items, deactivates the quest, replaces it in the random pool, records it
	/// as completed, and then rechecks whether all regular and fixed quests are done.
	/// </summary>
	public void CompleteQuest(string id)
	{
		if (CurrentQuests.Contains(id))
		{

			RemoveItemsForQuest(id);
			CurrentQuests.Remove(id);
			TryRemoveFromRandomQests(id);
			if (!CompletedQuests.Contains(id))
			{
				CompletedQuests.Add(id);
			}
			else
			{
				UnityEngine.Debug.Log("Quest " + id + " already exists in CompletedQuests");
			}
			if (!AllRegularQuestsUsed)
			{
				AllRegularQuestsUsed = CheckQuestsCompleted(QuestsSO.QuestType.Regular);
			}
			if (!AllFixedQuestsUsed)
			{
				AllFixedQuestsUsed = CheckQuestsCompleted(QuestsSO.QuestType.Fixed);
			}
		}
		else
		{
			UnityEngine.Debug.LogWarning("Quest " + id + " not exists in CurrentQuests list");
		}
	}
	/// <summary>
	/// Finds the pooled quest whose QuestId matches and replaces it. The loop stops right after
	/// that call, since the call changes RandomQuests.
	/// </summary>
	private void TryRemoveFromRandomQests(string id)
	{
		if (RandomQuests != null && RandomQuests.Count > 0)
		{
			foreach (KeyValuePair<int, QuestsSO.Quest> pair in RandomQuests)
			{
				if (pair.Value.QuestId == id)
				{
					RemoveRandomQuestFromList(pair.Value);
					break;
				}
			}
		}

	}

	/// <summary>
	/// Compares by quest Name, so random quests, which are stored by QuestId, never count here. An
	/// empty list of the type yields true.
	/// </summary>
	private bool CheckQuestsCompleted(QuestsSO.QuestType questType)
	{
		bool result = true;
		List<QuestsSO.Quest> quests = GameManager.Instance.GameData.QuestsData.GetQuestsByType(questType);
		for (int i = 0; i < quests.Count; i++)
		{
			if (!CompletedQuests.Contains(quests[i].Name))
			{
				return false;
			}
		}
		return result;
	}

	/// <summary>
	/// Removes each required item only when enough is held. A short item logs a warning and is
	/// skipped, while the other items are still removed.
	/// </summary>
	public void RemoveItemsForQuest(string id)
	{
		foreach (QuestsSO.QuestRequiredItem item in GameManager.Instance.GameData.QuestsData.GetGuest(id).RequiredItems)
		{
			QuestsSO.QuestRequiredItem requiredItem = item;
			if ((requiredItem.ItemType != GameData.ItemType.None ? GetItemsCount(requiredItem.ItemType) : GetItemsCount(requiredItem.ItemName)) >= requiredItem.Amount)
			{
				GameData.ItemType itemType = requiredItem.ItemType;
				string itemName = requiredItem.ItemName;
				if (itemType != GameData.ItemType.None)
				{
					RemoveItem(itemType, requiredItem.Amount);
					// Spending a resource fires the resource event with the new remaining count,
					// so displays update.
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
						eventData.Data["amount"] = GetItemsCount(itemType);
						GameManager.Instance.EventManager.CallOnResourceCollectedEvent(eventData);
					}
				}
				else
				{
					RemoveItemByGroup(itemName, requiredItem.Amount);
				}
			}
			else
			{
				UnityEngine.Debug.LogWarning("There is not enough resource " + requiredItem.ItemType + " (ItemGroup=" + requiredItem.ItemName + ")");
			}
		}
	}

	/// <summary>
	/// Subtracts each price entry from the resource with the same index, with no floor, and fires
	/// one resource event per entry.
	/// </summary>
	public void RemoveResourcesForUpgrade(UpgradeItem upgrade)
	{
		for (int i = 0; i < upgrade.Price.Length; i++)
		{
			Resources[(ResourceType)i] -= upgrade.Price[i];

			EventData eventData = new EventData("OnResourceCollectedEvent");
			eventData.Data["type"] = (ResourceType)i;
			eventData.Data["amount"] = (int)Resources[(ResourceType)i];
			GameManager.Instance.EventManager.CallOnResourceCollectedEvent(eventData);
		}
	}

	/// <summary>
	/// Applies one upgrade's bonus. Power-up bonuses only raise a negative state to 0, piece
	/// bonuses add one level to a fixed chip index, and the rest set a flag. Unknown values log a
	/// warning.
	/// </summary>
	public void ReceiveBonusForUpgrade(UpgradeItem upgrade)
	{
		switch (upgrade.BonusType)
		{
			case GameData.UpgradeBonus.BonusUpgradeBomb:
				if (PowerUpsState[GameData.PowerUpType.Bomb] < 0)
				{
					PowerUpsState[GameData.PowerUpType.Bomb] = 0;
				}
				break;
			case GameData.UpgradeBonus.BonusUpgradeWoodPiece2:
			case GameData.UpgradeBonus.BonusUpgradeWoodPiece3:
			case GameData.UpgradeBonus.BonusUpgradeWoodPiece4:
				ChipUpgrades[1] += 1;
				break;
			case GameData.UpgradeBonus.BonusUpgradeSpawner:
				Spawner = true;
				break;
			case GameData.UpgradeBonus.BonusUpgradeJump:
				if (PowerUpsState[GameData.PowerUpType.Boots] < 0)
				{
					PowerUpsState[GameData.PowerUpType.Boots] = 0;
				}
				break;
			case GameData.UpgradeBonus.BonusUpgradePowerUpPiece2:
			case GameData.UpgradeBonus.BonusUpgradePowerUpPiece3:
			case GameData.UpgradeBonus.BonusUpgradePowerUpPiece4:
				ChipUpgrades[3] += 1;
				break;
			case GameData.UpgradeBonus.BonusUpgradeLightning:
				if (PowerUpsState[GameData.PowerUpType.Lightning] < 0)
				{
					PowerUpsState[GameData.PowerUpType.Lightning] = 0;
				}
				break;
			case GameData.UpgradeBonus.BonusUpgradeExtractor:
				Extractor = true;
				break;
			case GameData.UpgradeBonus.BonusUpgradeJumpPiece2:
			case GameData.UpgradeBonus.BonusUpgradeJumpPiece3:
			case GameData.UpgradeBonus.BonusUpgradeJumpPiece4:
				ChipUpgrades[4] += 1;
				break;
			case GameData.UpgradeBonus.BonusUpgradeStonePiece2:
			case GameData.UpgradeBonus.BonusUpgradeStonePiece3:
			case GameData.UpgradeBonus.BonusUpgradeStonePiece4:
				ChipUpgrades[2] += 1;
				break;
			case GameData.UpgradeBonus.BonusUpgradeWind:
				if (PowerUpsState[GameData.PowerUpType.Wind] < 0)
				{
					PowerUpsState[GameData.PowerUpType.Wind] = 0;
				}
				break;
			case GameData.UpgradeBonus.BonusUpgradeTreasureChest:
				UpgradeTreasureChestShownOnMap = true;
				break;
			case GameData.UpgradeBonus.BonusUpgradeGoldPiece2:
			case GameData.UpgradeBonus.BonusUpgradeGoldPiece3:
			case GameData.UpgradeBonus.BonusUpgradeGoldPiece4:
				ChipUpgrades[0] += 1;
				break;
			case GameData.UpgradeBonus.BonusUpgradeZoom:
				if (PowerUpsState[GameData.PowerUpType.Zoom] < 0)
				{
					PowerUpsState[GameData.PowerUpType.Zoom] = 0;
				}
				break;
			case GameData.UpgradeBonus.BonusUpgradeMap:
				ItemMap = true;
				break;
			case GameData.UpgradeBonus.BonusUpgradeTornado:
				if (PowerUpsState[GameData.PowerUpType.Tornado] < 0)
				{
					PowerUpsState[GameData.PowerUpType.Tornado] = 0;
				}
				break;
			case GameData.UpgradeBonus.BonusUpgradeStackJumpBonus:
				JumpMeterx2 = true;
				break;
			case GameData.UpgradeBonus.BonusUpgradeMorningstar:
				if (PowerUpsState[GameData.PowerUpType.Morningstar] < 0)
				{
					PowerUpsState[GameData.PowerUpType.Morningstar] = 0;
				}
				break;
			case GameData.UpgradeBonus.BonusUpgradePowerSlot:
				PowerSlots = true;
				break;
			case GameData.UpgradeBonus.BonusUpgradeSequencer:
				Sequencer = true;
				break;
			case GameData.UpgradeBonus.BonusUpgradeCompass:
				UpgradeCompass = true;
				break;
			default:
				UnityEngine.Debug.LogWarning("Unknown bonus " + upgrade.BonusType);
				break;
		}
	}

	/// <summary>
	/// A count of 0 does nothing. Gold, wood and stone go through RemoveResource with the count
	/// negated, so AddItem(Wood, 5) adds 5 wood and reports 5 collected. Other types add to their
	/// inventory entry, starting from 0.
	/// </summary>
	public void AddItem(GameData.ItemType type, int count = 1)
	{
		if (count == 0)
		{
			return;
		}

		int curCount = 0;
		if (type == GameData.ItemType.Gold || type == GameData.ItemType.Wood || type == GameData.ItemType.Stone)
		{
			RemoveResource(type, -count);
		}
		else
		{
			if (InventoryItems.ContainsKey(type))
			{
				curCount = InventoryItems[type];
			}
		}

		InventoryItems[type] = curCount + count;
		GameManager.Instance.EventManager.CallOnRefreshInvenoryItemCounterEvent(null);
	}

	/// <summary>
	/// Adds the whole count to the first item type of the group. An empty or unknown group only
	/// logs.
	/// </summary>
	public void AddItemByGroup(string type, int count)
	{
		GameData.ItemGroup group = GameData.GetInventoryGroupFromString(type);
		if (group != GameData.ItemGroup.None)
		{
			List<GameData.ItemType> items = GameManager.Instance.GameData.GetItemsByGroup(group);
			if (items.Count > 0)
			{
				AddItem(items[0], count);
			}
			else
			{
				UnityEngine.Debug.Log("No intems in group " + type);
			}
		}
		else
		{
			UnityEngine.Debug.Log("Unknown group " + type);
		}
	}

	/// <summary>
	/// Removes count items from the group's types in order, taking as many from each as it holds.
	/// For rune groups, any remainder comes from the front of ChronicleRunes, but only if the list
	/// holds all of it. Example: count 5 with 2 and 1 held leaves 2 for the rune list.
	/// </summary>
	public void RemoveItemByGroup(string type, int count = 1)
	{
		GameData.ItemGroup group = GameData.GetInventoryGroupFromString(type);
		int curCount = count;
		int removedCount = 0;

		if (group != GameData.ItemGroup.None)
		{
			List<GameData.ItemType> items = GameManager.Instance.GameData.GetItemsByGroup(group);
			for (int i = 0; i < items.Count; i++)
			{
				removedCount = UnityEngine.Mathf.Min(curCount, GetItemsCount(items[i]));
				if (removedCount > 0)
				{
					RemoveItem(items[i], removedCount);
					curCount -= removedCount;
				}
			}
			if (group == GameData.ItemGroup.ChronicleRune)
			{
				if (curCount > 0)
				{
					if (ChronicleRunes.Count >= curCount)
					{
						ChronicleRunes.RemoveRange(0, curCount);
					}
					else
					{
						UnityEngine.Debug.Log("Not all chronicle runes removed");
					}
				}
			}
		}
		else
		{
			UnityEngine.Debug.Log("Unknown group " + type);
		}
	}

	/// <summary>
	/// Returns whether any of the type remains. Resources and None are clamped at zero through
	/// RemoveResource. An inventory entry is deleted once it reaches zero or less. Unlisted rune
	/// types draw from ChronicleRunes only when enough are present.
	/// </summary>
	public bool RemoveItem(GameData.ItemType type, int count = 1)
	{
		if (type == GameData.ItemType.Gold || type == GameData.ItemType.Wood || type == GameData.ItemType.Stone || type == GameData.ItemType.None)
		{
			RemoveResource(type, count);
			return GetItemsCount(type) > 0;
		}

		if (InventoryItems.ContainsKey(type))
		{
			int curCount = InventoryItems[type];
			curCount -= count;
			if (curCount <= 0)
			{
				InventoryItems.Remove(type);
				GameManager.Instance.EventManager.CallOnRefreshInvenoryItemCounterEvent(null);
				return false;
			}
			else
			{
				InventoryItems[type] = curCount;
				GameManager.Instance.EventManager.CallOnRefreshInvenoryItemCounterEvent(null);
				return true;
			}
		}
		else if (type.ToString().ToLower().Contains("croniclerune"))
		{
			if (ChronicleRunes.Count >= count)
			{
				ChronicleRunes.RemoveRange(0, count);
				GameManager.Instance.EventManager.CallOnRefreshInvenoryItemCounterEvent(null);
				return ChronicleRunes.Count > 0;
			}
			return false;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Truncates the current value, subtracts, and floors at zero. For example, gold 10.7 minus 15
	/// gives 0. A negative amount adds instead and is reported to daily quests. None maps to gold
	/// without a report.
	/// </summary>
	public void RemoveResource(GameData.ItemType type, int amount)
	{

		if (type == GameData.ItemType.None)
		{
			Resources[ResourceType.Gold] = Mathf.Max((int)Resources[ResourceType.Gold] - amount, 0);

		}
		else if (type == GameData.ItemType.Gold)
		{
			Resources[ResourceType.Gold] = Mathf.Max((int)Resources[ResourceType.Gold] - amount, 0);
			if (amount < 0)
			{
				DailyQuestManager.OnCollectResource(ResourceType.Gold, -amount);
			}

		}
		else if (type == GameData.ItemType.Wood)
		{
			Resources[ResourceType.Wood] = Mathf.Max((int)Resources[ResourceType.Wood] - amount, 0);
			if (amount < 0)
			{
				DailyQuestManager.OnCollectResource(ResourceType.Wood, -amount);
			}
		}
		else if (type == GameData.ItemType.Stone)
		{
			Resources[ResourceType.Stone] = Mathf.Max((int)Resources[ResourceType.Stone] - amount, 0);
			if (amount < 0)
			{
				DailyQuestManager.OnCollectResource(ResourceType.Stone, -amount);
			}
		}
	}

	/// <summary>
	/// The count is looked up by the enum name through GetItemsCount(string) on
	/// GameManager.Instance.Player.
	/// </summary>
	public void AddResourceEvent(ResourceType resourceType)
	{
		EventData eventData = new EventData("OnResourceCollectedEvent");
		eventData.Data["type"] = resourceType;
		eventData.Data["amount"] = GameManager.Instance.Player.GetItemsCount(resourceType.ToString());
		GameManager.Instance.EventManager.CallOnResourceCollectedEvent(eventData);
	}

	/// <summary>
	/// Resolves a name in this order: a group name sums the group, "BuyAllUpgrades" returns 1 or 0
	/// from the Settings check, and anything else is parsed as an item type.
	/// </summary>
	public int GetItemsCount(string itemName)
	{
		int count = 0;
		GameData.ItemGroup group = GameData.GetInventoryGroupFromString(itemName);
		if (group != GameData.ItemGroup.None)
		{
			count = GameManager.Instance.Player.GetItemsCount(GameData.ItemType.None, group);
		}
		else if (itemName == "BuyAllUpgrades")
		{
			count = GameManager.Instance.Settings.IsFullyUpgradeRivermoor() ? 1 : 0;
		}
		else
		{
			count = GameManager.Instance.Player.GetItemsCount(GameData.GetInventoryItemFromString(itemName));
		}
		return count;
	}

	/// <summary>
	/// None with no group returns gold. Resource types read Resources, truncated. A listed item
	/// reads its inventory entry. Otherwise a group sums its members, plus ChronicleRunes for the
	/// rune group. An unlisted type with no group gives 0.
	/// </summary>
	public int GetItemsCount(GameData.ItemType type, GameData.ItemGroup itemGroup = GameData.ItemGroup.None)
	{
		int count = 0;

		if (type == GameData.ItemType.None && itemGroup == GameData.ItemGroup.None)
		{
			count = (int)Resources[ResourceType.Gold];
		}
		else if (type == GameData.ItemType.Gold)
		{
			count = (int)Resources[ResourceType.Gold];
		}
		else if (type == GameData.ItemType.Wood)
		{
			count = (int)Resources[ResourceType.Wood];
		}
		else if (type == GameData.ItemType.Stone)
		{
			count = (int)Resources[ResourceType.Stone];
		}
		else if (InventoryItems.ContainsKey(type) && type != GameData.ItemType.None)
		{
			count = InventoryItems[type];
		}
		else if (itemGroup != GameData.ItemGroup.None)
		{
			List<GameData.ItemType> items;
			items = GameManager.Instance.GameData.GetItemsByGroup(itemGroup);
			for (int i = 0; i < items.Count; i++)
			{
				count += GetItemsCount(items[i]);
			}

			if (itemGroup == GameData.ItemGroup.ChronicleRune)
			{
				count += ChronicleRunes.Count;
			}
		}
		return count;
	}

	/// <summary>
	/// Returns the highest level key, never below 1. Every key must parse as an integer, or
	/// int.Parse throws.
	/// </summary>
	public int GetMaxLevel()
	{
		int result = 1;
		foreach(KeyValuePair<string, MapPointData> data in MapPointsData)
		{
			int currLevelId = int.Parse(data.Key);
			if (currLevelId > result) result = currLevelId;
		}
		return result;
	}

	/// <summary>
	/// Levels up to 42 use timerTime as it is. Above that, the time moves up or down by 25%, 18% or
	/// 10% for difficulty 1, 2 or 3. For example, 120 at difficulty 2 shifts by (int)21.6 = 21,
	/// giving 99 or 141.
	/// </summary>
	public void SetNewTimer(int timerTime, int difficulty)
	{
		int targetTime = timerTime;
		if (CurrentLevelNumber > 42)
		{
			int deltaTime = 0;
			// Range(0, 2) yields 0 or 1, so rand is -1 or +1.
			int rand = UnityEngine.Random.Range(0, 2) * 2 - 1;
			if (difficulty == 1)
			{
				deltaTime = (int)(targetTime * 0.25f) * rand;
				targetTime += deltaTime;
			}
			else if (difficulty == 2)
			{
				deltaTime = (int)(targetTime * 0.18f) * rand;
				targetTime += deltaTime;
			}
			else if (difficulty == 3)
			{
				deltaTime = (int)(targetTime * 0.1f) * rand;
				targetTime += deltaTime;
			}
			else
			{
				Debug.Log("no difficulty for this level");
			}

		}
		TimeForLevel = targetTime;
	}

	/// <summary>
	/// Drops the saved mid-level state and the per-level minigame progress, leaving an empty
	/// SavedLevelData in place.
	/// </summary>
	public void ClearSavedLevel()
	{
		EyeBallMapOpened = false;
		IsLevelSaved = false;
		IsLevelFinished = false;
		SavedLevel = -1;
		SavedActiveLevelData = null;
		SavedActiveLevelData = new SavedLevelData();
		InGameMinigamesProgress.Clear();
	}

	/// <summary>
	/// Requires map points "1" to "200" to exist and to carry a badge. The first missing or
	/// unbadged one returns false.
	/// </summary>
	public bool IsAllBadgesCollected()
	{
		for (int i = 1; i <= 200; i++)
		{
			MapPointData mapPointData = null;
			MapPointsData.TryGetValue(i.ToString(), out mapPointData);
			if (mapPointData == null || !mapPointData.Badge)
			{
				return false;
			}

		}
		return true;
	}

	/// <summary>
	/// Only level 200's map point is checked. It must exist with State 2 or higher.
	/// </summary>
	public bool IsAllLevelsCompleted()
	{
		MapPointData mapPointData = null;
		MapPointsData.TryGetValue((200).ToString(), out mapPointData);
		if (mapPointData == null || mapPointData.State < 2)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Copies items from the scene's InventoryBotController, one AddItem per listed GameObject.
	/// Keys starting with "OB_" or "gold_" and the two refill types are skipped. Nothing happens
	/// when no controller is found.
	/// </summary>
	public void CopyItemsToInventory()
	{
		InventoryBotController inventoryController = UnityEngine.Object.FindObjectOfType<InventoryBotController>();
		if (inventoryController != null)
		{
			foreach (KeyValuePair<string, List<GameObject>> it in inventoryController._InventoryItemsContainerList)
			{
				if (!it.Key.StartsWith("OB_") && !it.Key.StartsWith("gold_"))
				{
					foreach (GameObject obj in it.Value)
					{
						GameData.ItemType t = GameData.GetInventoryItemFromString(it.Key);
						if (t != GameData.ItemType.refill_powerup && t != GameData.ItemType.refill_timer)
						{
							AddItem(t, 1);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Creates the list if it is null, then reports each event name only the first time it is seen.
	/// </summary>
	public void AddAnalyticsEvent(string eventName)
	{
		if (AnalyticEvents == null)
			AnalyticEvents = new List<string>();

		if (!AnalyticEvents.Contains(eventName))
		{
			AnalyticEvents.Add(eventName);
			MelvedexAnalyticsWrapper.SimpleProgression(eventName);
		}
	}

	/// <summary>
	/// Creates the list if it is null, so SetTimedSaleShowed can add to it right after this check.
	/// </summary>
	public bool IsTimedSaleShown(string itemName)
	{
		if (TimedSalesShown == null)
			TimedSalesShown = new List<string>();

		return TimedSalesShown.Contains(itemName);
	}

	public void SetTimedSaleShowed(string itemName)
	{
		if (!IsTimedSaleShown(itemName))
			TimedSalesShown.Add(itemName);
	}
}
