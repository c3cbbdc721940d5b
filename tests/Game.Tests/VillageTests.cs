// The village: its jobs run from the start (a player made in the new-user window), and the
// rules they rest on: prices, tribute and quest counts, the daily streak's dates, the walkers' routes.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Host;
using Xunit;

namespace Game.Tests
{
    public class VillageTests : EngineTest
    {
        // ---- helpers

        /// <summary>A player past the intro, the first story dialogue and the Stove lesson.</summary>
        static void Seasoned(UserData p)
        {
            // Marking these as already seen stops the intro and the first dialogue from opening
            // over the village.
            p.TutorialsShowed.AddRange(new[] { "Intro", TutorialConsts.TUTORIAL_8 });
            p.SetDialogShowed("IntroDialogue");
        }

        /// <summary>
        /// Returns a setup action that applies Seasoned, sets the level, and marks StoryDialogue-2
        /// up to the level as seen. AtLevel(3), for example, marks StoryDialogue-2 and
        /// StoryDialogue-3. The optional `more` runs last, so it can change anything set before it.
        /// </summary>
        static Action<UserData> AtLevel(int level, Action<UserData> more = null) => p =>
        {
            Seasoned(p);
            p.CurrentLevelNumber = level;
            for (int i = 2; i <= level; i++) p.SetDialogShowed("StoryDialogue-" + i);
            more?.Invoke(p);
        };

        /// <summary>Back to the main menu and into the village again, as a player does.</summary>
        void Revisit(float wait = 12)
        {
            Run("click ButtonMenu");
            // The menu's ButtonPlay must be showing before it is clicked; WaitFor polls for up to
            // 20 seconds.
            Assert.True(WaitFor(() => Shows("main_menu", "ButtonPlay")));
            Run("click ButtonPlay", "wait " + wait);
        }

        bool WaitFor(Func<bool> done, float seconds = 20)
        {
            // Polls `done` every 0.1 seconds of game time until it holds or `seconds` have passed,
            // then checks it once more so a condition that turns true on the last step still
            // counts. The 20-second default allows about 200 waits.
            for (float t = 0; t < seconds && !done(); t += 0.1f) Run("wait 0.1");
            return done();
        }

        /// <summary>
        /// A substring test on the "show" dump. An inactive object dumps as "no active object",
        /// which lacks the searched text, so Shows returns false for it.
        /// </summary>
        bool Shows(string name, string what) => Run("show " + name).Contains(what);

        /// <summary>
        /// FindObjectsOfType returns only active objects, and FirstOrDefault gives null when no
        /// panel item has the type; ClickUpgrade would then throw on `.gameObject`.
        /// </summary>
        static UpgradeItemUIController PanelItem(GameData.UpgradeName type) =>
            UnityEngine.Object.FindObjectsOfType<UpgradeItemUIController>().FirstOrDefault(i => i.Type == type);

        void ClickUpgrade(GameData.UpgradeName type)
        {
            // UIClick.Click must report that the click reached the item.
            Assert.True(UIClick.Click(PanelItem(type).gameObject));
            Run("wait 1");
        }

        static void OpenForm(UIConsts.FORM_ID form)
        {
            // Opens a window by raising the event with the form id under the "form" key, without
            // playing the board.
            var e = new EventData("OnOpenFormNeededEvent");
            e.Data["form"] = form;
            Game.EventManager.CallOnOpenFormNeededEvent(e);
        }

        static void AddRunes(UserData p, int count)
        {
            // Adds `count` runes, each as CronicleRune1.
            for (int i = 0; i < count; i++) p.ChronicleRunes.Add(GameData.ItemType.CronicleRune1);
        }

        /// <summary>The player holds what the tribute asks for.</summary>
        static void Hold(UserData p, TributeElement tribute)
        {
            // ChronicleRune is checked first and goes into the ChronicleRunes list. A name that
            // resolves to an item group is added through that group, and any other name is
            // resolved to a single item type.
            foreach (var item in tribute.RequiredItems)
                if (item.Name == "ChronicleRune") AddRunes(p, item.Amount);
                else if (GameData.GetInventoryGroupFromString(item.Name) != GameData.ItemGroup.None) p.AddItemByGroup(item.Name, item.Amount);
                else p.AddItem(GameData.GetInventoryItemFromString(item.Name), item.Amount);
        }

        /// <summary>
        /// Looks for "Exception" anywhere in the log, so errors that were logged but never thrown
        /// into the test still fail it.
        /// </summary>
        void NoErrors() => Assert.DoesNotContain("Exception", Log.ToString());

        // ---- the jobs

        [Fact]
        public void VillageLoadsForTheNewUserAndAfterALevelWithWalkersAndAStoryDialogueThatAdvancesAndSkips()
        {
            // With AutoDialogs false the story dialogue stays on its first line until NextButton
            // is clicked, as the check after three seconds shows.
            NewPlayerInVillage(p => p.AutoDialogs = false, 1);
            Assert.True(WaitFor(() => Run("scene").Contains("scene: VillageScene")));
            Assert.True(WaitFor(() => Shows("MessageText", "Welcome to Rivermoor")));
            // The walker is found by its scene path; its position must change while the dialogue
            // is open, so villagers keep moving under it.
            var walker = GameObject.Find("Village/Villagers/pers_d").transform;
            var from = walker.position;
            Run("wait 3");
            Assert.True(Shows("MessageText", "Welcome to Rivermoor"));
            Assert.NotEqual(from, walker.position);
            Run("click NextButton");
            Assert.True(WaitFor(() => Shows("MessageText", "The valley still holds"), 3));
            // SkipButton closes the dialogue viewer and sets IntroSkipped.
            Run("wait 1", "click SkipButton", "wait 2");
            Assert.False(Find<DialogsViewer>("DialogsViewer").IsShowing());
            Assert.True(Game.Player.IntroSkipped);

            // The button's path repeats its name because it sits under an object with the same
            // name.
            Run("click ButtonClose", "wait 1", "click ButtonPlayNextLevel/ButtonPlayNextLevel", "wait 1", "click PlayWindowPlayButton", "wait 8");
            Assert.Contains("scene: GameBoardScene", Run("scene"));
            OpenForm(UIConsts.FORM_ID.FINISHLEVEL_WINDOW); // the board's win
            // FinishLevel is clicked twice, then eight seconds pass for the village to load.
            Run("wait 3", "click FinishLevel", "wait 1", "click FinishLevel", "wait 8");
            Assert.Contains("scene: VillageScene", Run("scene"));
            NoErrors();
        }

        [Fact]
        public void UnlockedUpgradesShowAndBuyingTakesThePriceBuildsGrantsTheBonusAndConfirmsWhileTooFewIsRefused()
        {
            // After the Stove takes 10 of each resource, stone is 0; the ChoppingBlock popup then
            // shows 35 and no ButtonBuy.
            NewPlayerInVillage(p => { Seasoned(p); p.CurrentLevelNumber = 2; p.Resources[ResourceType.Gold] = 100; p.Resources[ResourceType.Wood] = 100; p.Resources[ResourceType.Stone] = 10; }, 1);
            var p2 = Game.Player;
            // The seven-day rewards window appears only after the story and the new-upgrade steps,
            // so this waits for up to 30 seconds.
            Assert.True(WaitFor(() => Shows("DailyRewards7Window(Clone)", "Slot_0"), 30)); // after the story and the new upgrades
            // The key order is asserted, so UpgradesProgress must hold these four in this exact
            // order.
            Assert.Equal(new[] { "Stove", "ChoppingBlock", "Easel", "Pond" }, p2.UpgradesProgress.Keys.ToArray());
            Assert.All(p2.UpgradesProgress.Values, v => Assert.Equal(0, v));
            Assert.Equal(4, UnityEngine.Object.FindObjectsOfType<UpgradeItemUIController>().Length);
            Run("click ButtonClose", "wait 1");

            ClickUpgrade(GameData.UpgradeName.Stove);
            Assert.True(Shows("UpgradePopUp(Clone)", "text=\"10\""));
            Run("click ButtonBuy", "wait 3");
            // Ten of each resource is taken: gold and wood go from 100 to 90, and stone from 10 to
            // 0.
            Assert.Equal(new[] { 90f, 90f, 0f }, new[] { p2.Resources[ResourceType.Gold], p2.Resources[ResourceType.Wood], p2.Resources[ResourceType.Stone] });
            // A progress of 99 is the built value; other tests set 99 directly to stand for a
            // built upgrade.
            Assert.Equal(99, Game.Settings.GetUpgradeProgress("Stove"));
            Assert.Equal(0, p2.PowerUpsState[GameData.PowerUpType.Bomb]);
            Assert.True(Shows("NewUpgradeConfirm(Clone)", "Unlocks the bomb power-up"));
            Assert.True(Shows("Village/Upgrades/Stove", "Upgraded"));
            // A press and release on the screen dismisses the confirmation.
            Run("press 960 540", "release 960 540", "wait 1");
            Assert.False(Shows("NewUpgradeConfirm(Clone)", "Bomb"));

            ClickUpgrade(GameData.UpgradeName.ChoppingBlock);
            Assert.True(Shows("UpgradePopUp(Clone)", "text=\"35\""));
            // With too little to pay, ButtonBuy is hidden and the progress stays at 0.
            Assert.Contains("no active object", Run("show ButtonBuy"));
            Assert.Equal(0, Game.Settings.GetUpgradeProgress("ChoppingBlock"));
            NoErrors();
        }

        [Fact]
        public void ClosingTheTributeTutorialFromLevelThreeIntroducesTheSlotMachineWhoseButtonThenStays()
        {
            // Level 3 with two runes and two bread holds what the first tribute asks for.
            NewPlayerInVillage(AtLevel(3, p => { AddRunes(p, 2); p.AddItem(GameData.ItemType.bread, 2); }));
            Run("click ButtonClose", "wait 1");
            // After the rewards window closes, the tribute hint shows and the slot machine button
            // does not yet exist.
            Assert.True(Shows("tutor", "TutorHint_Tutorial_14"));
            Assert.Contains("no active object", Run("show SlotMachineButton"));
            Run("click TributeButton", "wait 3");
            Assert.True(Shows("SlotMachineIntroduceWindow(Clone)", "Bubble"));
            // Tapping the intro's RaycastBlocker closes it and marks the unlock tutorial as shown;
            // the dock then offers a free spin.
            Run("click SlotMachineIntroduceWindow(Clone)/RaycastBlocker", "wait 2");
            Assert.Contains("no active object", Run("show SlotMachineIntroduceWindow(Clone)"));
            Assert.True(Game.Player.IsTutorialShowed(TutorialConsts.TUTORIAL_SLOTMACHINE_UNLOCK));
            Assert.True(Shows("SlotMachineText", "Free spin!"));

            // After a return through the menu, the button stays in GemsPanel and the intro does
            // not open again.
            Revisit();
            Assert.True(Shows("GemsPanel", "SlotMachineButton"));
            Assert.Contains("no active object", Run("show SlotMachineIntroduceWindow(Clone)"));
            NoErrors();
        }

        [Fact]
        public void SendingTheTributeTakesItsItemsCountsItAndBringsTheNextOne()
        {
            NewPlayerInVillage(AtLevel(3, p => { AddRunes(p, 2); p.AddItem(GameData.ItemType.bread, 2); }));
            Run("click ButtonClose", "wait 1", "click TributeButton", "wait 1");
            Assert.True(Shows("TributePopUp", "chronicle rune (2/2)"));
            Run("click SendButton", "wait 1");
            var p = Game.Player;
            // The count is 1 and TributeAchivedlevel records level 3. All runes are gone and bread
            // drops from 2 to 1.
            Assert.Equal(1, p.TributesCount);
            Assert.Equal(3, p.TributeAchivedlevel);
            Assert.Equal(0, p.GetItemsCount("ChronicleRune"));
            Assert.Equal(1, p.GetItemsCount("bread"));
            Assert.True(Shows("TributeWagon", "Cargo"));
            // Four seconds later both the wagon's cargo and TributeButton are gone.
            Assert.Contains("no active object", Run("wait 4", "show TributeButton"));
            Assert.False(Shows("TributeWagon", "Cargo"));

            // At level 4 a revisit brings the next tribute, which asks for fish; the player holds
            // none, so SendButton is hidden.
            p.CurrentLevelNumber = 4;
            Revisit();
            Run("click TributeButton", "wait 1");
            Assert.True(Shows("TributePopUp", "text=\"fish\""));
            Assert.Contains("no active object", Run("show SendButton"));
            NoErrors();
        }

        [Fact]
        public void AQuestCountsWhatPlayBringsAndWhenCompletePaysItsRewardPlaysItsDialogueAndTheNextOneComes()
        {
            NewPlayerInVillage(AtLevel(6, p => p.TributeAchivedlevel = 6), 20);
            var p = Game.Player;
            // The first quest becomes current on arrival, and its dialogue is marked as shown.
            Assert.Equal(new[] { "QUESTS.TitleText_1" }, p.CurrentQuests);
            Assert.True(p.IsDialogShowed("quest_1"));
            Assert.True(Shows("QuestsPanel", "Bread for Alonso"));
            Assert.False(Shows("QuestsPanel", "sprite=checkmark"));

            // The bread stands for a level's haul; raising the level to 7 and revisiting with a
            // one-second wait lets WaitFor follow the completion.
            p.AddItem(GameData.ItemType.bread, 1); // brought from a level
            p.CurrentLevelNumber = 7;
            Run("click ButtonClose", "wait 1");
            Revisit(1);
            Assert.True(WaitFor(() => Shows("QuestsPanel", "sprite=checkmark")));
            Assert.True(WaitFor(() => Shows("MessageText", "Alonso thanks you for the bread")));
            Assert.True(WaitFor(() => p.CompletedQuests.Contains("QUESTS.TitleText_1")));
            // The reward leaves gold at 200, uses up the bread and empties CurrentQuests.
            Assert.Equal(200, p.Resources[ResourceType.Gold]);
            Assert.Equal(0, p.GetItemsCount("bread"));
            Assert.Empty(p.CurrentQuests);

            // At level 10 the next visit brings quest 2 as the only current quest.
            p.CurrentLevelNumber = 10;
            Revisit(20);
            Assert.Equal(new[] { "QUESTS.TitleText_2" }, p.CurrentQuests);
            NoErrors();
        }

        [Fact]
        public void TheSevenDayRewardsOpenOnANewDayAndASlotPaysThatDaysReward()
        {
            NewPlayerInVillage(Seasoned);
            var p = Game.Player;
            // Day one's entry is read before the click so its gem amounts can be summed
            // afterwards.
            var day1 = p.DailyRewardsTable[0];
            int gems = p.Gem;
            Run("click Slot_0/ButtonSlot", "wait 2");
            Assert.Equal(1, p.DailyRewardsTable[0].Collected);
            // Adds up each of the three reward slots whose type is DRT_Gem. For example, a 5-gem
            // first slot and a gold second slot give a paid value of 5.
            int paid = (day1.RewardType1 == GameData.DailyRewardType.DRT_Gem ? day1.Amount1 : 0) + (day1.RewardType2 == GameData.DailyRewardType.DRT_Gem ? day1.Amount2 : 0)
                + (day1.RewardType3 == GameData.DailyRewardType.DRT_Gem ? day1.Amount3 : 0);
            Assert.Equal(gems + paid, p.Gem);
            Run("click ButtonClose", "wait 1");

            Revisit();
            // A second visit on the same day shows no slot.
            Assert.Contains("no active object", Run("show Slot_0"));

            // Moving the last login back 25 hours makes the next visit a new day: slot 1 is open
            // and slot 0 is no longer clickable.
            p.lastLoginDateTicks -= TimeSpan.FromHours(25).Ticks;
            Revisit();
            Assert.Equal(0, p.DailyRewardsTable[1].Collected);
            Assert.True(Shows("Slot_1", "ButtonSlot"));
            Assert.False(Shows("Slot_0", "ButtonSlot"));
            NoErrors();
        }

        [Fact]
        public void ADailyQuestCountsItsEventsAndPaysWhenTheRewardsWindowOpens()
        {
            NewPlayerInVillage(AtLevel(7, p =>
            {
                p.CurrentQuests.Add("QUESTS.TitleText_1");
                p.SetDialogShowed("quest_1");
                p.AddItem(GameData.ItemType.bread, 1);
                // With quest 1 current and its bread held, the village completes quest 1 on
                // arrival, which counts toward this daily quest needing one completed quest.
                p.CurrentDailyQuest = new DailyQuest { QuestType = DailyQuestType.Complete_X_Quests, RequiredAmount = 1, ValidToTicks = DateTime.Now.AddHours(24).Ticks,
                                                       Reward = new DailyReward { RewardType1 = GameData.DailyRewardType.DRT_Gem, Amount1 = 7 } };
            }), 25);
            var quest = Game.Player.CurrentDailyQuest;
            Assert.Equal(1, quest.CurrentAmount);
            Assert.True(quest.IsCompleted);
            // The gem total of 17 includes the daily quest's 7-gem reward, paid when the rewards
            // window opened.
            Assert.Equal(17, Game.Player.Gem);
            Assert.True(Shows("Task", "1/1"));
            NoErrors();
        }

        [Fact]
        public void TheSuperMapJumpsTheCameraAndTheEyeballMapRevealsFreeFirstThenForGems()
        {
            NewPlayerInVillage(Seasoned);
            Run("click ButtonClose", "wait 1", "click ButtonPlayNextLevel/ButtonPlayNextLevel", "wait 1", "click PlayWindowPlayButton", "wait 8");
            // The NoThanks offer may or may not appear, so it is closed only when it is showing.
            if (Shows("NoThanks", "NoThanks")) Run("click NoThanks", "wait 1");
            var p = Game.Player;
            p.Sunburst = true; // a full jump meter
            var camera = Camera.main.transform.position;
            Run("click SuperMap", "wait 1");
            Assert.True(Shows("super_map_window", "Level 1"));
            // Pressing a point on the map and confirming records one jump and moves the camera.
            Run("press 700 500", "release 700 500", "wait 1", "click ButtonYes", "wait 2");
            Assert.Equal(1, p.MatchBoardData.JumpUsed);
            Assert.NotEqual(camera, Camera.main.transform.position);

            Run("click EyeBall", "wait 1");
            // The first reveal is free: ButtonBuyMap is hidden, and ButtonFree sets both flags.
            Assert.Contains("no active object", Run("show ButtonBuyMap"));
            Run("click ButtonFree", "wait 1");
            Assert.True(p.EyeBallMapOpened && p.UnlockMapFreeButton);
            Run("click EyeBallMap/ButtonClose", "wait 1");
            OpenForm(UIConsts.FORM_ID.FINISHLEVEL_WINDOW); // the board's win, then the next level
            Run("wait 3", "click FinishLevel", "wait 1", "click FinishLevel", "wait 12");
            p.CurrentLevelNumber = 4; // a level without an ad before it
            Run("click ButtonPlayNextLevel/ButtonPlayNextLevel", "wait 1", "click PlayWindowPlayButton", "wait 8");
            if (Shows("NoThanks", "NoThanks")) Run("click NoThanks", "wait 1");
            p.Gem = 0; // too few gems: the shop, then back to the map; the shop from the gems dock leads back nowhere
            Run("click EyeBall", "wait 1", "click ButtonBuyMap", "wait 1", "click shop/ButtonClose", "wait 1");
            // Closing a shop reached from the map returns to the map's BuyGroup; closing a shop
            // opened from AddButton leaves no BuyGroup.
            Assert.True(Shows("BuyGroup", "ButtonBuyMap"));
            Run("click EyeBallMap/ButtonClose", "wait 1", "click AddButton", "wait 1", "click shop/ButtonClose", "wait 1");
            Assert.Contains("no active object", Run("show BuyGroup"));
            // With 25 gems the map offers WatchAdd as well, and buying takes MAP_REVEAL_PRICE.
            int gems = p.Gem = 25;
            Run("click EyeBall", "wait 1");
            Assert.True(Shows("BuyGroup", "WatchAdd"));
            Run("click ButtonBuyMap", "wait 1");
            Assert.Equal(gems - Consts.MAP_REVEAL_PRICE, p.Gem);
            Assert.True(p.EyeBallMapOpened);
            // The map is reopened and then closed after three frames, while it is still fading in.
            Run("click EyeBallMap/ButtonClose", "wait 1", "click EyeBall", "frames 3", "click EyeBallMap/ButtonClose", "wait 2");
            Assert.Equal(1f, Time.timeScale); // closed within its fade-in, the map leaves the game running
            NoErrors();
        }

        [Fact]
        public void ThePlayWindowShowsTheNextLevelSaysWhenNoLivesAreLeftAndCostsALifeToPlay()
        {
            // No lives, with the refill counter starting now, so no life has come back yet.
            NewPlayerInVillage(AtLevel(2, p => { p.Lives = 0; p.LivesStartCounterTime = DateTime.Now.Ticks; }), 20);
            Run("click ButtonClose", "wait 1", "click ButtonPlayNextLevel/ButtonPlayNextLevel", "wait 1");
            Assert.True(Shows("LevelText", "Level 2"));
            Assert.True(Shows("PlayWindowPlayButton", "[button disabled]"));
            // The pointer is moved over the disabled button to bring up the no-lives text;
            // FormattableString.Invariant keeps a dot as the decimal separator whatever the
            // culture.
            var button = Commands.FindActive("PlayWindowPlayButton");
            var at = UIQuery.ScreenPosition(button);
            Run(FormattableString.Invariant($"move {at.x} {at.y}"), "wait 1");
            Assert.True(Shows("play_window", "You have no lives left"));
            Run("click StatisticWindowCloseButton", "wait 1");

            Game.Player.Lives = 5;
            Run("click ButtonPlayNextLevel/ButtonPlayNextLevel", "wait 1", "click PlayWindowPlayButton", "wait 1");
            Run("click ButtonNo", "wait 8"); // no power-up for a video
            Assert.Contains("scene: GameBoardScene", Run("scene"));
            // Playing costs one of the five lives, and the level stays at 2.
            Assert.Equal(4, Game.Player.Lives);
            Assert.Equal(2, Game.Player.CurrentLevelNumber);

            // Every third level starts after an interstitial and the offer to remove ads; going on plays it.
            Game.Player.CurrentLevelNumber = 3;
            // Marking StoryDialogue-3 as seen stops it from blocking, and TransitToScene reloads
            // the village.
            Game.Player.SetDialogShowed("StoryDialogue-3");
            Game.GameFlow.TransitToScene(UIConsts.SCENE_ID.VILLAGE);
            Run("wait 12", "click ButtonPlayNextLevel/ButtonPlayNextLevel", "wait 1", "click PlayWindowPlayButton", "wait 1");
            // The log must record the interstitial, and the remove-ads offer must show before play
            // goes on.
            Assert.Contains("interstitial ad shown", Log.ToString());
            Assert.True(Shows("remove_ads_window", "ButtonRemoveAds"));
            Run("click remove_ads_window/RemoveAdsFon/ButtonClose", "wait 8");
            Assert.Contains("scene: GameBoardScene", Run("scene"));
            Assert.Equal(3, Game.Player.CurrentLevelNumber);
            NoErrors();
        }

        [Fact]
        public void TheIntrosFirstSubtitleShowsItsTextNotItsKey()
        {
            // A null setup leaves the intro to play from its start.
            NewPlayerInVillage(null, 1);
            Assert.True(WaitFor(() => Shows("IntroCanvas", "Rivermoor was a happy village")));
        }

        [Fact]
        public void TheIntroPlaysOnceAndSkipsAndTheOutroPlaysWhenEveryUpgradeIsBuilt()
        {
            NewPlayerInVillage(null, 1);
            Assert.True(WaitFor(() => Shows("IntroCanvas", "Slide_0")));
            // Skip marks the Intro tutorial as shown, sets IntroSkipped and closes the intro.
            Run("click Skip", "wait 2");
            Assert.True(Game.Player.IsTutorialShowed("Intro"));
            Assert.True(Game.Player.IntroSkipped);
            Assert.Contains("no active object", Run("show IntroCanvas"));

            // Every upgrade except None is marked built with 99, and only IronFence is left at 0.
            foreach (GameData.UpgradeName u in Enum.GetValues(typeof(GameData.UpgradeName)))
                if (u != GameData.UpgradeName.None) Game.Settings.SetUpgradeProgress(u.ToString(), u == GameData.UpgradeName.IronFence ? 0 : 99);
            // 9000 of each resource makes sure IronFence is affordable.
            foreach (ResourceType r in new[] { ResourceType.Gold, ResourceType.Wood, ResourceType.Stone }) Game.Player.Resources[r] = 9000;
            Run("wait 20", "click ButtonClose");
            Revisit();
            Assert.Contains("no active object", Run("show IntroCanvas"));
            // Building the last unbuilt upgrade starts the outro.
            ClickUpgrade(GameData.UpgradeName.IronFence);
            Run("click ButtonBuy", "wait 6");
            Assert.True(Shows("OutroCanvas", "Outro"));
            Run("wait 3", "click ButtonSkip");
            Assert.True(WaitFor(() => Game.Player.IsTutorialShowed("Outro")));
            Run("wait 1");
            Assert.Contains("no active object", Run("show OutroCanvas"));
            // After the outro is skipped and marked as shown, the LastQuest window closes the
            // story.
            Assert.True(Shows("LastQuest(Clone)", "The story is told"));
            NoErrors();
        }
    
        // ---- the rules the jobs rest on

        [Fact]
        public void WalkersNeverGoBackToThePointTheyLeftNorToAPointWhoseUpgradeIsUnbuilt()
        {
            NewPlayerInVillage(Seasoned);
            var nav = UnityEngine.Object.FindObjectOfType<VillageNavigation>();
            var points = nav.GetComponentsInChildren<NavigationCheckPoint>();
            // Thirty picks are made from each checkpoint. None may return to the checkpoint it
            // started from, and none may need an upgrade while nothing is built.
            var picked = points.SelectMany(from => Enumerable.Range(0, 30).Select(_ => (from, to: nav.GetRandomCheckPoint(from)))).ToList();
            Assert.All(picked, m => Assert.NotEqual(m.from, m.to));
            Assert.DoesNotContain(picked, m => m.to.RequiredUpgrade != GameData.UpgradeName.None);
            // Once the Stove is built, 60 picks with a null start must include a Stove point, so a
            // null start is accepted.
            Game.Settings.SetUpgradeProgress("Stove", 99);
            Assert.Contains(Enumerable.Range(0, 60).Select(_ => nav.GetRandomCheckPoint(null)), pt => pt.RequiredUpgrade == GameData.UpgradeName.Stove);
        }

        [Fact]
        public void AfterTheLastUpgradesTributeTheTributesAreRandomWithDistinctItemsAndPayGemsOnTheNextVisit()
        {
            NewPlayerInVillage(AtLevel(5, p =>
            {
                p.TributesCount = Consts.MAX_UPGRADES - 1; // the last upgrade's tribute is due
                // Gives the player what the tribute at index MAX_UPGRADES - 1 asks for, so it can
                // be sent.
                Hold(p, Game.GameData.TributesData.TributeItems[Consts.MAX_UPGRADES - 1]);
            }));
            var player = Game.Player;
            Run("click ButtonClose", "wait 1", "click TributeButton", "wait 1");
            UnityEngine.Random.InitState(5); // a draw in which the first random tribute could name an item twice
            Run("click SendButton", "wait 1");
            var first = player.currentTribute.RequiredItems;
            // Sending it brings the count to MAX_UPGRADES; the new tribute is random, and its gem
            // reward is stored in RandomTributeGemsReward.
            Assert.Equal(Consts.MAX_UPGRADES, player.TributesCount);
            Assert.Equal(player.currentTribute.Reward, player.RandomTributeGemsReward); // kept for when it is sent
            Assert.Equal(first.Count, first.Select(i => i.Name).Distinct().Count());
            Hold(player, player.currentTribute);
            // A higher level and a revisit make the stored tribute ready to send.
            player.CurrentLevelNumber++;
            Revisit();
            for (int sending = 1; sending <= 2; sending++)
            {
                var sent = player.currentTribute;
                Run("click TributeButton", "wait 1", "click SendButton", "wait 1");
                Assert.Equal(Consts.MAX_UPGRADES + 1, player.TributesCount); // the count stops; the sendings go on
                // TributesSending counts each random sending: the send above made 1, so this
                // loop's sends make 2 and then 3.
                Assert.Equal(sending + 1, player.TributesSending);
                Assert.Equal(sent.Reward, player.RandomTributeGemsReward);
                var next = player.currentTribute.RequiredItems;
                Assert.NotSame(sent, player.currentTribute);
                // A random tribute always starts with 6 to 12 runes, has 4 to 6 distinct items,
                // and pays 1 to 18 gems.
                Assert.Equal("ChronicleRune", next[0].Name);
                Assert.InRange(next[0].Amount, 6, 12);
                Assert.InRange(next.Count, 4, 6);
                Assert.Equal(next.Count, next.Select(i => i.Name).Distinct().Count());
                Assert.InRange(player.currentTribute.Reward, 1, 18);

                int gems = player.Gem;
                player.CurrentLevelNumber++;
                Revisit();
                // The gems for a sent tribute arrive on the next visit, after which the stored
                // reward resets to 0.
                Assert.Equal(gems + sent.Reward, player.Gem);
                Assert.Equal(0, player.RandomTributeGemsReward);
                Hold(player, player.currentTribute);
            }
            NoErrors();
        }

        [Fact]
        public void NewQuestsComeRegularFirstThenFixedAndRandomInTurnAndNeverMoreThanThree()
        {
            // Boot alone is enough, since only the quest logic is exercised.
            Boot();
            var p = Game.Player;
            Assert.True(p.SetActiveNextQuest());
            Assert.Equal("QUESTS.TitleText_1", p.CurrentQuests.Last());
            p.CurrentQuests.Clear();
            // With quests 1 to 10 done and every regular quest used, new quests alternate between
            // fixed (11, 12) and random (not a "QUESTS." key). The fourth call returns false, so
            // at most three are current.
            p.CompletedQuests.AddRange(Enumerable.Range(1, 10).Select(i => "QUESTS.TitleText_" + i));
            p.AllRegularQuestsUsed = true;
            Assert.True(p.SetActiveNextQuest());
            Assert.True(p.SetActiveNextQuest());
            Assert.True(p.SetActiveNextQuest());
            Assert.False(p.SetActiveNextQuest());
            Assert.Equal("QUESTS.TitleText_11", p.CurrentQuests[0]);
            Assert.DoesNotContain("QUESTS.", p.CurrentQuests[1]);
            Assert.Equal("QUESTS.TitleText_12", p.CurrentQuests[2]);
        }

        [Fact]
        public void TheStreakKeepsWithAVideoAfterTwoToThreeDaysAndStartsAgainAfterLongerOrAfterTheSeventhDay()
        {
            NewPlayerInVillage(Seasoned);
            var p = Game.Player;
            // Day one is claimed first so there is a streak to keep.
            Run("click Slot_0/ButtonSlot", "wait 1", "click ButtonClose", "wait 1");

            // 60 hours away brings the missed-day prompt; ButtonYes keeps the streak, leaving the
            // first two days collected and the third still -1.
            p.lastLoginDateTicks -= TimeSpan.FromHours(60).Ticks;
            Revisit();
            Assert.True(Shows("confirm_window", "You missed a day"));
            Run("click ButtonYes", "wait 2");
            Assert.Equal(new[] { 1, 1, -1 }, p.DailyRewardsTable.Take(3).Select(r => r.Collected));
            Run("click ButtonClose", "wait 1");

            // 80 more hours restarts the streak: the first day is 0 and all the others are -1.
            p.lastLoginDateTicks -= TimeSpan.FromHours(80).Ticks;
            Revisit();
            Assert.Equal(0, p.DailyRewardsTable[0].Collected);
            Assert.All(p.DailyRewardsTable.Skip(1), r => Assert.Equal(-1, r.Collected));
            Run("click ButtonClose", "wait 1");

            // With all seven days collected, one day later a new table object replaces the old one
            // and its first day is open.
            foreach (var r in p.DailyRewardsTable) r.Collected = 1;
            var old = p.DailyRewardsTable;
            p.lastLoginDateTicks -= TimeSpan.FromHours(25).Ticks;
            Revisit();
            Assert.NotSame(old, p.DailyRewardsTable);
            Assert.Equal(0, p.DailyRewardsTable[0].Collected);
            NoErrors();
        }

        [Fact]
        public void TheRewardsWindowLeftOpenOnQuittingOpensAgainOnALaterDayAndAfterSeventyTwoHoursStartsANewStreak()
        {
            NewPlayerInVillage(Seasoned);
            // Day one is claimed, and 25 hours later slot 1 opens.
            Run("click Slot_0/ButtonSlot", "wait 1", "click ButtonClose", "wait 1");
            Game.Player.lastLoginDateTicks -= TimeSpan.FromHours(25).Ticks;
            Revisit();
            Assert.True(Shows("Slot_1", "ButtonSlot"));
            Run("key Escape", "wait 1", "click ButtonYes", "wait 1"); // quits with the window open
            // The quit request is recorded while the rewards window is still open.
            Assert.True(EngineLoop.QuitRequested);

            // Restart brings back the saved player, and the earlier 25 hours plus 60 more start a
            // fresh streak.
            Restart();
            var p = Game.Player;
            p.lastLoginDateTicks -= TimeSpan.FromHours(60).Ticks; // 85 hours since the last reward
            Run("click ButtonPlay", "wait 12");
            Assert.True(Shows("Slot_0", "ButtonSlot"));
            Assert.Equal(0, p.DailyRewardsTable[0].Collected);
            Assert.All(p.DailyRewardsTable.Skip(1), r => Assert.Equal(-1, r.Collected));
            NoErrors();
        }

        [Fact]
        public void TheFirstDailyQuestIsThreeWinsOnlyItsOwnEventsCountUpToTheGoalAndAnExpiredOneGivesWayToAnother()
        {
            Boot();
            var p = Game.Player;
            // With no daily quest, reading IsDailyQuestReadyToComplete creates the first one:
            // three level wins.
            p.CurrentDailyQuest = null;
            Assert.False(DailyQuestManager.IsDailyQuestReadyToComplete);
            Assert.Equal(DailyQuestType.Win_X_levels, p.CurrentDailyQuest.QuestType);
            Assert.Equal(3, p.CurrentDailyQuest.RequiredAmount);
            // Jump events do not count toward it, and five wins are capped at the required 3.
            DailyQuestManager.OnDailyQuestEvent(DailyQuestType.Jump_X_Times, 2);
            Assert.Equal(0, p.CurrentDailyQuest.CurrentAmount);
            DailyQuestManager.OnDailyQuestEvent(DailyQuestType.Win_X_levels, 5);
            Assert.Equal(3, p.CurrentDailyQuest.CurrentAmount);
            Assert.True(DailyQuestManager.IsDailyQuestReadyToComplete);

            // Expired a minute ago, the quest is not complete and gives way to one of another type
            // with no progress.
            p.CurrentDailyQuest.ValidToTicks = DateTime.Now.AddMinutes(-1).Ticks;
            Assert.False(DailyQuestManager.IsDailyQuestComplete);
            Assert.NotEqual(DailyQuestType.Win_X_levels, p.CurrentDailyQuest.QuestType);
            Assert.Equal(0, p.CurrentDailyQuest.CurrentAmount);
            Assert.True(p.CurrentDailyQuest.RequiredAmount > 0);
            // The queue holds the enum's count minus two.
            Assert.Equal(Enum.GetValues(typeof(DailyQuestType)).Length - 2, p.DailyQuestsQueue.Count); // the other kinds, shuffled
        }
}
}
