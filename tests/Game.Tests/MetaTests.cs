// Treasure chests, inventory and bag, leaderboard, friends, lives and challenge mode, from
// the start where the game opens them; forms nothing in the game opens are asked for as the game
// would ask (OnOpenFormNeededEvent).
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Tests for the game's meta features. Each drives the running game through Run commands and
    /// events raised as the game raises them, then reads either the shown UI text or the player's
    /// data.
    /// </summary>
    public class MetaTests : EngineTest
    {
        /// <summary>
        /// Every PlayLevel begins here, so each level test starts from a fresh player in the
        /// village rather than from an earlier test's state.
        /// </summary>
        void NewPlayer() => NewPlayerInVillage(null, 8);

        /// <summary>
        /// Raises the same OnOpenFormNeededEvent the game raises for a form. The form id goes under
        /// "form" and each extra pair is copied in by indexer, so a repeated key keeps its last
        /// value. The wait afterwards lets the form open before the caller reads it.
        /// </summary>
        void Open(UIConsts.FORM_ID form, params (string key, object value)[] data)
        {
            var e = new EventData("OnOpenFormNeededEvent");
            e.Data["form"] = form;
            foreach (var (key, value) in data) e.Data[key] = value;
            Game.EventManager.CallOnOpenFormNeededEvent(e);
            Run("wait 1");
        }

        /// <summary>A level started from the village (as its play window does), past the start's refill offer.</summary>
        void PlayLevel(int level, UIConsts.SCENE_ID scene = UIConsts.SCENE_ID.MATCH3)
        {
            NewPlayer();
            Game.Player.CurrentLevelNumber = level;
            // The map point is created only when the player data lacks one for the level, keyed by
            // the level number as text. The leaderboard test writes MaxPoints into
            // MapPointsData["1"] and relies on this entry existing.
            if (!Game.Player.MapPointsData.ContainsKey(level.ToString()))
                Game.Player.MapPointsData[level.ToString()] = new MapPointData { Id = level.ToString() };
            Game.GameFlow.TransitToScene(scene);
            Run("wait 15");
            // The refill offer is dismissed only when its NoThanks button is shown, so the helper
            // also works when no offer appears.
            if (Run("show NoThanks").Contains("[button]")) Run("click NoThanks", "wait 3");
        }

        /// <summary>
        /// Looked up again on each access, so it always reads the board of the scene currently
        /// loaded, including after a transition.
        /// </summary>
        static MatchBoard Board => UnityEngine.Object.FindObjectOfType<MatchManager>().GetGameBoard();

        // ---- treasure chests (level 6 holds a gold key chest, level 10 a puzzle chest)

        string TapChest()
        {
            // Only the board's first chest is used. The tap lands on the middle entry of its cells
            // list (four cells give index 2). The result is the pop-up's shown text.
            var chest = Board.MatchBoardData.TreasureChestsData[0];
            Vector2 at = UnityEngine.EventSystems.UIQuery.ScreenPosition(chest.Cells[chest.Cells.Count / 2].gameObject);
            return Run($"press {at.x} {at.y}", $"release {at.x} {at.y}", "wait 1", "show treasure_chest_pop-up");
        }

        void GiveKey()
        {
            // Adding to ObstacleItems changes only the player data. Raising the collected event,
            // with the enum name as itemName and a zero position, mirrors the game's own pickup so
            // the bag can react to it.
            Game.Player.ObstacleItems.Add(GameData.ItemType.gold_treasure_chest_key);
            var e = new EventData("OnObstacleItemCollectedEvent");
            e.Data["itemName"] = "gold_treasure_chest_key";
            e.Data["x"] = 0f;
            e.Data["y"] = 0f;
            Game.EventManager.CallOnObstacleItemCollectedEvent(e);
            Run("wait 2");
        }

        [Fact]
        public void PuzzleChestOpensTheMinigameWindow()
        {
            PlayLevel(10);
            // Level 10's first chest is the puzzle kind, and the OK button of its pop-up leads
            // into the lock-picking minigame.
            Assert.Equal(TreasureChestType.TCT_PuzzleGame, Board.MatchBoardData.TreasureChestsData[0].Type);
            Assert.Contains("text=\"Open the chest\"", TapChest());
            Run("click TCButtonOk", "wait 2");
            Assert.Contains("LockPickingminigame", Run("show minigame"));
        }

        [Fact]
        public void KeyChestSpendsTheKeyFromTheBagAndPaysOrSendsToTheShopWithoutOne()
        {
            PlayLevel(6);
            var chest = Board.MatchBoardData.TreasureChestsData[0];
            Assert.Equal(TreasureChestType.TCT_ItemKey, chest.Type);

            // No key: the pop-up says so and its button leads to the shop.
            string popup = TapChest();
            // With no key in the bag, the count reads 0, OK leads to the shop, and closing the
            // shop leaves the chest shut.
            Assert.Contains("text=\"Gold keys: 0\"", popup);
            Run("click TCButtonOk", "wait 1");
            Assert.Contains("ShopTabsDescription", Run("show shop"));
            Run("click shop/ButtonClose", "wait 1");
            Assert.False(chest.IsOpened);

            GiveKey();
            Assert.Contains("sprite=gold_treasure_chest_key", Run("show Inventory"));
            // The gem count is taken before opening so the reward can be checked as a difference.
            // GemsInChest.x and .y are read as the inclusive lower and upper bounds.
            int gems = Game.Player.Gem;
            Assert.Contains("text=\"Gold keys: 1\"", TapChest());
            Run("click TCButtonOk", "wait 3");
            Assert.True(chest.IsOpened);
            Assert.DoesNotContain(GameData.ItemType.gold_treasure_chest_key, Game.Player.ObstacleItems);
            Assert.DoesNotContain("sprite=gold_treasure_chest_key", Run("show Inventory"));
            Assert.InRange(Game.Player.Gem - gems, (int)Game.GameData.GemsInChest.x, (int)Game.GameData.GemsInChest.y);
            // Exactly one obstacle item remains: the key was spent and the chest's own item was
            // added. The next line checks that item's sprite in the bag.
            Assert.Single(Game.Player.ObstacleItems); // the chest's item, now in the bag too
            Assert.Contains("sprite=" + Game.Player.ObstacleItems[0], Run("show Inventory"));
        }

        // ---- inventory

        [Fact]
        public void InventoryWindowPagesThroughTheUsersItems()
        {
            NewPlayer();
            // Thirty distinct item types are cast upward from 39, with counts cycling 1, 2, 3 (i=0
            // gives 1, i=4 gives 2). At 28 icons a page, the 30 items fill the first page and
            // leave 2 for the second.
            for (int i = 0; i < 30; i++) Game.Player.AddItem((GameData.ItemType)(39 + i), i % 3 + 1);
            Game.Player.AddItem(GameData.ItemType.refill_timer, 4);
            Game.Player.AddItem(GameData.ItemType.Gold, 50); // resources are not items of the window
            Run("click ButtonInventory", "wait 2");
            string page = Run("show SlotsContainer");
            // The refill timer is counted apart in its own SRefillTimer slot showing 4, and the
            // gold is not counted, so only the 30 items are paged.
            Assert.Equal(28, CountIcons(page));
            Assert.Contains("text=\"4\"", Run("show SRefillTimer"));
            // On the first page the left arrow is hidden; on the last page the right one is. The
            // test follows the arrows to both ends.
            Assert.Contains("no active object", Run("show InventoryButtonLeft"));
            Run("click InventoryButtonRight");
            page = Run("show SlotsContainer");
            Assert.Equal(2, CountIcons(page));
            Assert.Contains("no active object", Run("show InventoryButtonRight"));
            Run("click InventoryButtonLeft");
            Assert.Equal(28, CountIcons(Run("show SlotsContainer")));
            Run("click InventoryButtonClose", "wait 1");
            Assert.Contains("no active object", Run("show inventory"));
        }

        /// <summary>
        /// Counts lines of the shown text whose first non-blank characters are "Icon (", one per
        /// item slot drawn.
        /// </summary>
        static int CountIcons(string shown) => shown.Split('\n').Count(l => l.TrimStart().StartsWith("Icon ("));

        [Fact]
        public void BagBarHoldsTheRefillsAndTheItemsFoundInTheLevel()
        {
            PlayLevel(1);
            Game.Player.AddItem(GameData.ItemType.refill_powerup, 3);
            // Adding items does not redraw the bag, so the refresh event is raised by hand. The
            // next frame is let through before the bag is read.
            Game.EventManager.CallOnRefreshInvenoryItemCounterEvent(null);
            string bag = Run("frames 1", "show Inventory");
            Assert.Contains("sprite=refill_powerup", bag);
            Assert.Contains("text=\"3\"", bag);
            GiveKey();
            Assert.Contains("sprite=gold_treasure_chest_key", Run("show Inventory"));
        }

        // ---- leaderboard

        [Fact]
        public void AvatarDockOpensTheLeaderboardOfFakePlayersAndTheUserSortedByPointsAndAClickBesideItClosesIt()
        {
            PlayLevel(1);
            // The score is set before the leaderboard opens so the user's row can be checked for
            // 1500.
            Game.Player.MapPointsData["1"].MaxPoints = 1500;
            Run("click AvatarButton", "wait 2");
            // Six rows, Item_0 to Item_5, are read in their shown order.
            var rows = Enumerable.Range(0, 6).Select(i => Find<PlayListItem>("Item_" + i)).ToList();
            var points = rows.Select(r => int.Parse(r.PointsText.text)).ToList();
            // The order must already be descending: sorting the points must leave the list
            // unchanged.
            Assert.Equal(points.OrderByDescending(x => x), points);
            // Exactly one row carries the player's name. It is the only highlighted row and shows
            // the set score.
            var user = Assert.Single(rows, r => r.NameText.text == "Anna");
            Assert.True(user.Highlight.gameObject.activeSelf);
            Assert.Equal(1500, int.Parse(user.PointsText.text));
            Assert.All(rows.Where(r => r != user), r => Assert.False(r.Highlight.gameObject.activeSelf));
            // Places read 1 to 6 down the rows, matching the descending points.
            Assert.Equal(Enumerable.Range(1, 6).Select(i => i.ToString()), rows.Select(r => r.PlaceText.text));
            // A click on it keeps it; a click beside it closes it.
            Assert.Contains("LeaderBoardList", Run("press 960 540", "release 960 540", "wait 1", "show leaderboard"));
            // A press at 200,540 lands outside the list and closes it, where the press at 960,540
            // just above kept it open.
            Assert.Contains("no active object", Run("press 200 540", "release 200 540", "wait 1", "show leaderboard"));
        }

        // ---- friends

        [Fact]
        public void FacebookWindowCannotSignInAndSelectFriendsHasNoOneToSendTo()
        {
            Boot();
            Open(UIConsts.FORM_ID.CONNECTFACEBOOK_WINDOW);
            Run("click PlayFacebook", "wait 1");
            Assert.Contains("No connection", Run("show confirm_window"));
            Run("click ButtonOk", "wait 1");
            // The sign-in's answer, as the window raises it when it asks: not signed in.
            Game.EventManager.CallOnFacebookLoginClosed(new EventData("OnFacebookLoginClosed") { Data = { ["Result"] = "Fail" } });
            // The error text appears only after the failed sign-in result has been raised and a
            // frame has passed.
            Assert.Contains("ErrorText", Run("frames 1", "show connect_facebook_window"));
            Run("click PlayGuest", "wait 2");
            Assert.Contains("no active object", Run("show connect_facebook_window"));
            Assert.Contains("NewUserButtonOkForce", Run("show new_user_window")); // the guest goes on to a new profile

            // The select-friends form is opened in invite mode with a preselected name. The list
            // stays empty, and Send leaves the window open; only its close button shuts it.
            Open(UIConsts.FORM_ID.SELECTFRIENDS_WINDOW, ("WindowMode", SelectFriendsUIController.WindowMode.SendInvite), ("PreselectedUser", "Bob"));
            string window = Run("show select_friends_window");
            Assert.Contains("Invite friends", window);
            Assert.Empty(Find<RectTransform>("AllScrollView").GetComponent<UnityEngine.UI.ScrollRect>().content.Cast<Transform>());
            Run("click ButtonSend", "wait 1");
            Assert.Contains("select_friends_window", Run("show select_friends_window"));
            Run("click select_friends_window/SelectFriendsDialog/ButtonClose", "wait 1");
            Assert.Contains("no active object", Run("show select_friends_window"));
        }

        // ---- lives

        void LoseLivesTo(int lives)
        {
            // Resetting the counter start to now restarts the refill countdown from a full period.
            // The "-" sign marks the change as a loss. One frame lets the heart dock redraw.
            Game.Player.LivesStartCounterTime = DateTime.Now.Ticks;
            Game.Player.Lives = lives;
            Game.EventManager.CallOnLivesCountChangedEvent(new EventData("OnLivesCountChangedEvent") { Data = { ["sign"] = "-" } });
            Run("frames 1");
        }

        [Fact]
        public void FeatherRefillsLivesAndWithoutFeathersThePopupOpensTheShop()
        {
            PlayLevel(1);
            Assert.Contains("no active object", Run("show PlusButton"));
            // The plus button is hidden at full lives and appears only once lives drop.
            LoseLivesTo(0);
            string dock = Run("show HeartDock");
            Assert.Contains("CountText (460,1030) text=\"0\"", dock);
            // Only the prefix "29:5" is matched. A half-hour countdown started a few seconds
            // earlier reads 29:50 to 29:59, so the check tolerates up to ten seconds of delay.
            Assert.Contains("text=\"29:5", dock);
            Assert.Equal(1, Game.Player.Feathers);
            // The new player starts with one feather, and spending it fills lives to
            // MAX_LIVES_COUNT and leaves zero.
            Assert.Contains("FeatherButton", Run("click PlusButton", "wait 1", "show LivesFeatherPopup(Clone)"));
            Run("click FeatherButton", "wait 1");
            Assert.Equal(Consts.MAX_LIVES_COUNT, Game.Player.Lives);
            Assert.Equal(0, Game.Player.Feathers);
            Assert.Contains("PhoenixFeatherEffect", Run("show PhoenixFeatherEffect"));
            Assert.Contains("text=\"Full\"", Run("show HeartDock"));

            LoseLivesTo(2);
            // With no feathers left, the button shows a count of 0. Clicking it opens the shop
            // instead, and lives stay at 2.
            Assert.Contains("text=\"0\"", Run("click PlusButton", "wait 1", "show FeatherButton/CountText"));
            Run("click FeatherButton", "wait 1");
            Assert.Contains("ShopTabsDescription", Run("show shop"));
            Assert.Equal(2, Game.Player.Lives);
        }

        [Fact]
        public void HeartsRefillOneEveryHalfHourWhileTheLevelRunsAndForTheTimeAway()
        {
            PlayLevel(1);
            // Two waits just after the loss give no life, since the countdown has only just begun.
            LoseLivesTo(1);
            Run("wait 2");
            Assert.Equal(1, Game.Player.Lives);
            Game.Player.LivesStartCounterTime = DateTime.Now.AddMinutes(-30).AddSeconds(-1).Ticks; // the clock is the wall clock
            Run("wait 1");
            Assert.Equal(2, Game.Player.Lives);
            Assert.Contains("text=\"+1\"", Run("show HeartDockPlusPopup(Clone)"));

            // Away for 65 minutes: two lives when the dock starts again, the rest of the time kept.
            Game.Player.LivesStartCounterTime = DateTime.Now.AddMinutes(-65).Ticks;
            long before = Game.Player.LivesStartCounterTime;
            Game.GameFlow.TransitToScene(UIConsts.SCENE_ID.MATCH3);
            Run("wait 10");
            // 65 minutes away hold two full half-hours, so lives go from 2 to 4. The counter start
            // moves forward by exactly the 60 minutes used, leaving the remaining 5 minutes toward
            // the next life.
            Assert.Equal(4, Game.Player.Lives);
            Assert.Equal(before + 60 * TimeSpan.TicksPerMinute, Game.Player.LivesStartCounterTime);
        }

        // ---- challenge (level 12 is a challenge map)

        [Fact]
        public void ChallengeMenuAndPlayWindowGoToTheChallengeLevelAndASolvedChallengePaysAToken()
        {
            // Level 12 loads the challenge scene with a fewest-moves limit of 2, and its menu's
            // restart button logs RESTARTING.
            PlayLevel(12, UIConsts.SCENE_ID.MATCH3_CHALLANGE);
            Assert.Contains("scene: GameBoardChallengeScene", Run("scene"));
            Assert.Equal(LevelType.Challenge, Board.MatchBoardData.LevelType);
            Assert.Equal(2, Board.MatchBoardData.FewestMoves);
            Assert.Contains("RestartCLButton", Run("show challenge_main_menu"));
            Run("wait 2", "click RestartCLButton", "wait 3");
            Assert.Contains("RESTARTING", Log.ToString());

            // The challenge's play window (it has no form id: nothing in the game opens it).
            var play = GameObject.Find("UICanvas").GetComponentInChildren<ChallengePlayWindowController>(true);
            // The window is activated before OpenForm, which takes the level and the "challenge"
            // type and must return true; Show then displays it.
            var e = new EventData("OnOpenFormNeededEvent");
            e.Data["level"] = 12;
            e.Data["type"] = "challenge";
            play.gameObject.SetActive(true);
            Assert.True(play.OpenForm(e));
            play.Show();
            Assert.Contains("text=\"Level 12\"", Run("wait 1", "show ChallengePlayWindow"));
            Run("click PlayWindowPlayButton", "wait 15");
            Assert.Contains("scene: GameBoardChallengeScene", Run("scene"));
            Assert.Equal(12, Game.Player.CurrentLevelNumber);
            // The level number is logged zero-padded to three digits, so 12 appears as "Level
            // 012".
            Assert.Contains("level_start {level: Level 012}", Log.ToString());

            // All chips cleared within the fewest moves: the check, a slot token, saved.
            int tokens = Game.Player.SlotTokens;
            // The level has just started, so the moves used are within the limit. Clearing all
            // chips then earns the moves check, the token check and one slot token.
            Board.SetBoardValue(BoardValueType.BVT_AllChipsCleared);
            string window = Run("wait 5", "show ChallengeStatisticWindow");
            Assert.Contains("MovesCheck", window);
            Assert.Contains("TokenCheck", window);
            Assert.Equal(tokens + 1, Game.Player.SlotTokens);
            // After the reload, the saved data is read back the way it is stored: a
            // GZip-compressed JSON string in PlayerPrefs under APP_NAME. The player's token count
            // must already include the new token.
            PlayerPrefsReload();
            var saved = JsonUtility.FromJson<StandaloneSavedData>(GZipHelper.Decompress(PlayerPrefs.GetString(Consts.APP_NAME)));
            Assert.Equal(tokens + 1, saved.Users["Anna"].SlotTokens);
            Run("click ButtonYes", "wait 8");
            Assert.Contains("scene: VillageScene", Run("scene"));
        }

        [Fact]
        public void UnsolvedChallengePaysNoTokenAndOffersAReplay()
        {
            PlayLevel(12, UIConsts.SCENE_ID.MATCH3_CHALLANGE);
            int tokens = Game.Player.SlotTokens;
            // One move over the limit (2 + 1 = 3) gives the cross instead of the check, a restart
            // button, and no token.
            Board.MatchBoardData.MovesUsed = Board.MatchBoardData.FewestMoves + 1;
            Board.SetBoardValue(BoardValueType.BVT_AllChipsCleared);
            string window = Run("wait 5", "show ChallengeStatisticWindow");
            Assert.Contains("MovesCross", window);
            Assert.Contains("ChallengeStatisticRestartButton", window);
            Assert.Equal(tokens, Game.Player.SlotTokens);
        }
    }
}
