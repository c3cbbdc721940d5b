// The level's HUD, power-ups and windows, run from the start: the default player is set up
// as the village would leave it, then the level loads through the loader as the play window loads it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>
    /// Board and Player look up the live objects on every access, so after another TransitToScene
    /// they return the new level's board. Handlers added to EventManager stay attached until the
    /// base class clears its static delegates when the test is disposed.
    /// </summary>
    public class HudTests : EngineTest
    {
        static MatchBoard Board => Object.FindObjectOfType<MatchManager>().GetGameBoard();
        static UserData Player => Game.Player;

        /// <summary>Boots, lets setup change the player (power-ups bought in the village, ...), loads the level.</summary>
        void StartLevel(int level, Action<UserData> setup = null, bool tutorials = false)
        {
            // Setup runs after the boot but before the match scene is asked for, so its changes
            // are in place when the level loads. Tutorials default to off so their windows don't
            // cover the board, and twelve seconds cover the load.
            Boot();
            Player.CurrentLevelNumber = level;
            Player.Tutorials = tutorials;
            setup?.Invoke(Player);
            Game.GameFlow.TransitToScene(UIConsts.SCENE_ID.MATCH3);
            Run("wait 12");
        }

        /// <summary>Level 6 with every power-up bought (unlocked and charged at the start), the pre-level offer declined.</summary>
        void StartWithPowerUps()
        {
            // Every type other than None gets a PowerUpsState of 0, which is the bought state the
            // summary describes.
            StartLevel(6, p => { foreach (var t in PowerUpTypes) p.PowerUpsState[t] = 0; });
            // From level five on, a level opens with a refill offer, as the level-start test
            // shows, and NoThanks declines it.
            Run("click NoThanks", "wait 1");
        }

        static IEnumerable<GameData.PowerUpType> PowerUpTypes =>
            ((GameData.PowerUpType[])Enum.GetValues(typeof(GameData.PowerUpType))).Where(t => t != GameData.PowerUpType.None);

        static Vector3 ScreenOf(Cell cell) => Camera.main.WorldToScreenPoint(cell.transform.position);

        /// <summary>A chip near the board's middle whose neighbours are chips too, away from the HUD.</summary>
        static Cell MiddleChip()
        {
            // ActiveRect holds the playable area as low corner x, y and high corner z, w, both
            // inclusive, as the loops below use it. The search starts at the midpoint: x from 2 to
            // 13 gives (2 + 13) / 2 = 7 after the int cast.
            var r = Board.ActiveRect;
            int cx = (int)(r.x + r.z) / 2, cy = (int)(r.y + r.w) / 2;
            // Walks the middle row outward, left then right, up to five columns each way, with d =
            // 0 checking the centre twice. It keeps the first chip whose bomb area holds nine
            // chips, that is a full 3x3 of chips around it.
            for (int d = 0; d < 6; d++)
                foreach (var x in new[] { cx - d, cx + d })
                {
                    var c = Board.GetCell(x, cy);
                    if (c != null && c.IsChip() && Bomb.GetCells(GameData.PowerUpType.Bomb, Board, c.BoardPos).Count(n => n.IsChip()) == 9)
                        return c;
                }
            // With no such chip in reach the caller gets an exception rather than null.
            throw new Exception("no chip in the middle");
        }

        /// <summary>Drops the selected power-up on the cell as a player does: the icon floats a cell above the
        /// finger, the first tap places it and a second tap on the same place uses it.</summary>
        void DropOn(Cell cell)
        {
            // The press point is lowered by one CELL_SIZE.y from the cell's screen position so the
            // icon floating above the finger lands on the cell.
            var p = ScreenOf(cell) - new Vector3(0, MatchConsts.CELL_SIZE.y);
            // There are two press-release rounds at the same point, the first placing the icon and
            // the second using it; the short waits let each tap register.
            for (int i = 0; i < 2; i++)
                Run($"press {(int)p.x} {(int)p.y}", "wait 0.1", $"release {(int)p.x} {(int)p.y}", "wait 0.3");
        }

        /// <summary>Swaps two chips that make a match, by dragging one onto the other.</summary>
        void MakeMove()
        {
            var cells = new List<Cell>();
            // The list is read in pairs, entries i and i + 1 being the two cells a swap exchanges,
            // so the loop steps by two.
            Board.MatchCore.GetCanMatch(Board, cells, Board.ActiveRect, false);
            for (int i = 0; i + 1 < cells.Count; i += 2)
            {
                Vector3 a = ScreenOf(cells[i]), b = ScreenOf(cells[i + 1]);
                // A pair is dragged only when both screen points lie inside 450..1450 by 150..950,
                // which keeps the drag off the docks around the board. The two seconds let matches
                // and falls settle.
                if (new[] { a, b }.All(s => s.x > 450 && s.x < 1450 && s.y > 150 && s.y < 950))
                {
                    Run($"drag {(int)a.x} {(int)a.y} {(int)b.x} {(int)b.y}", "wait 2");
                    return;
                }
            }
            throw new Exception("no move in the middle of the board");
        }

        /// <summary>
        /// Every board value here is sent at BoardPos.Zero, with id and value 0 unless given.
        /// </summary>
        static void SetBoardValue(BoardValueType type, int id = 0, float value = 0) => Board.SetBoardValue(type, id, value, BoardPos.Zero);

        // ---------------------------------------------------------------- jobs

        [Fact]
        public void BombClearsThreeByThreeLightningEveryChipOfTheColourTornadoItsRingAndTheButtonsEmpty()
        {
            StartWithPowerUps();
            var target = MiddleChip();
            // The chip objects are captured before the drop. A destroyed Unity object compares
            // equal to null, so chip == null afterwards means the power-up removed it.
            var hit = Bomb.GetCells(GameData.PowerUpType.Bomb, Board, target.BoardPos).Select(c => c.ChipGameObject).ToList();
            Run("click PowerUpBomb", "wait 0.5");
            DropOn(target);
            Run("wait 2");
            Assert.All(hit, chip => Assert.True(chip == null));
            // One use spends the single charge, so the counter goes to 0 and the dock shows the
            // Buy button in its place.
            Assert.Equal(0, Player.PowerUpCounter[GameData.PowerUpType.Bomb]);
            Assert.Contains("PowerUpBombBuy", Run("show PowerUpsDock"));

            // A new middle chip is looked for each time, since the board has refilled after the
            // previous power-up.
            target = MiddleChip();
            hit = Lightning.GetCells(GameData.PowerUpType.Lightning, Board, target.BoardPos).Select(c => c.ChipGameObject).ToList();
            Assert.True(hit.Count > 3);
            Run("click PowerUpLightning", "wait 0.5");
            DropOn(target);
            Run("wait 3");
            Assert.All(hit, chip => Assert.True(chip == null));
            Assert.Equal(0, Player.PowerUpCounter[GameData.PowerUpType.Lightning]);

            target = MiddleChip();
            var ring = Tornado.GetCells(GameData.PowerUpType.Tornado, Board, target.BoardPos);
            hit = ring.Select(c => c.ChipGameObject).ToList();
            Run("click PowerUpTornado", "wait 0.5");
            DropOn(target);
            Assert.Equal(0, Player.PowerUpCounter[GameData.PowerUpType.Tornado]);
            Assert.Contains("PowerUpTornadoBuy", Run("show PowerUpsDock"));
            Run("wait 2"); // the ring is held and swirled for 4 s, then matched
            // Halfway through the hold every ring cell is locked and at least one chip has been
            // swirled off its cell's centre. Three seconds later all are matched and no lock
            // remains.
            Assert.All(ring, c => Assert.True(c.Locked));
            Assert.Contains(hit, chip => chip != null && chip.transform.localPosition != Vector3.zero);
            Run("wait 3");
            Assert.All(hit, chip => Assert.True(chip == null));
            Assert.DoesNotContain(ring, c => c.Locked);
        }

        [Fact]
        public void WindZoomAndMorningstarRunAtOnceWithATimerChipForFifteenSeconds()
        {
            StartWithPowerUps();
            float size = Camera.main.orthographicSize;
            // The three timed power-ups start a second apart and then run side by side.
            Run("click PowerUpWind", "wait 1", "click PowerUpZoom", "wait 1", "click PowerUpMorningstar", "wait 1");
            // Wind sets the board's additional move speed to 1.4, and zoom widens the camera's
            // orthographic size.
            Assert.Equal(1.4f, Player.MatchBoardData.BoardMoveAdditionalSpeed, 3);
            Assert.True(Camera.main.orthographicSize > size);
            var timers = Run("show PowerUpTimer");
            // Splitting on the clone's name gives one piece more than it occurs, so four pieces
            // mean three timers. With 15 s timers started three, two and one seconds ago, about
            // 12, 13 and 14 s remain, which match 00:1.
            Assert.Equal(3, timers.Split("PowerUpTimerPrefab(Clone)").Length - 1);
            Assert.Contains("text=\"00:1", timers);

            var target = MiddleChip();
            var chip = target.ChipGameObject;
            DropOn(target); // the morning star smashes single cells while it lasts
            Assert.True(chip == null);

            // After 15 s all three have run out: speed is back to 1, the camera size is restored
            // to two decimals, the timers are gone and each counter is 0.
            Run("wait 15");
            Assert.Equal(1f, Player.MatchBoardData.BoardMoveAdditionalSpeed);
            Assert.Equal(size, Camera.main.orthographicSize, 2);
            Assert.Contains("no active object", Run("show PowerUpTimerPrefab(Clone)"));
            foreach (var t in new[] { GameData.PowerUpType.Wind, GameData.PowerUpType.Zoom, GameData.PowerUpType.Morningstar })
                Assert.Equal(0, Player.PowerUpCounter[t]);
        }

        [Fact]
        public void BootsRunsItsShortTurnReportsItsUseAndEmptiesItsButton()
        {
            // This is the same set-up as StartWithPowerUps, plus JumpMeterx2, which makes the dock
            // show the doubled jump meter.
            StartLevel(6, p => { foreach (var t in PowerUpTypes) p.PowerUpsState[t] = 0; p.JumpMeterx2 = true; });
            Run("click NoThanks", "wait 1");
            int used = 0;
            // The handler counts only the Boots events among the power-up-used ones.
            EventManager.OnPowerUpUsedEvent += e => used += (int)e.Data["type"] == (int)GameData.PowerUpType.Boots ? 1 : 0;
            Run("click PowerUpJump", "wait 1.5");
            Assert.Equal(1, used);
            Assert.Contains("JumpMeterFill2XComplete", Run("show JumpMeter")); // a press fills the doubled jump meter
            // The use is recorded in the board's history, and after 1.5 s no Boots action is still
            // active in the power-up worker, so its short turn is over.
            Assert.Contains(GameData.PowerUpType.Boots, Board.MatchBoardData.UsedPowerupsHistory);
            Assert.DoesNotContain(Board.PowerUpWorker.GetAAction(), p => p.GetPowerUpType() == GameData.PowerUpType.Boots);
            Assert.Equal(0, Player.PowerUpCounter[GameData.PowerUpType.Boots]);
            Assert.Contains("PowerUpJumpBuy", Run("show PowerUpsDock"));
        }

        [Fact]
        public void BuyButtonOpensTheBuyWindowGemsOrARefillChargeThePowerUpAndTooFewGemsOpenTheShop()
        {
            StartWithPowerUps();
            Run("click PowerUpBomb", "wait 0.5");
            DropOn(MiddleChip());
            Run("wait 2");
            // Ten gems against the shown cost of 8 leave 2 after buying, and the bought charge
            // brings the counter to 1. "PowerUpBomb (" is the charged button's line, its name
            // followed by its position.
            Player.Gem = 10;
            var window = Run("click PowerUpBombBuy", "wait 1", "show powerup_buy");
            Assert.Contains("CostText (990,360) text=\"8\"", window);
            Run("click PowerupBuyButton", "wait 1");
            Assert.Equal(2, Player.Gem);
            Assert.Equal(1, Player.PowerUpCounter[GameData.PowerUpType.Bomb]);
            Assert.Contains("PowerUpBomb (", Run("show PowerUpsDock"));

            Run("click PowerUpBomb", "wait 0.5");
            DropOn(Board.GetCell(11, 6)); // away from the dirt, whose hidden insta-charge would charge it again
            // With 2 gems left the second buy can't be paid, so the shop opens and the gems stay
            // at 2.
            Run("wait 2", "click PowerUpBombBuy", "wait 1", "click PowerupBuyButton", "wait 1");
            Assert.Equal(2, Player.Gem);
            Assert.True(Game.GameFlow.IsWindowOpened(UIConsts.FORM_ID.SHOP));
            // A refill item is given while the shop is open. Closing the shop returns to the
            // power-up's window, which now counts one refill.
            Player.AddItem(GameData.ItemType.refill_powerup);
            Run("click /UICanvas/shop/ButtonClose", "wait 1"); // back to the power-up's window
            Assert.Contains("text=\"1\"", Run("show PowerUpRefillCounter"));
            // The refill charges the bomb in place of gems: counter 1, refill items 0, gems still
            // 2.
            Run("click UseRefillButton", "wait 1");
            Assert.Equal(1, Player.PowerUpCounter[GameData.PowerUpType.Bomb]);
            Assert.Equal(0, Player.GetItemsCount(GameData.ItemType.refill_powerup));
            Assert.Equal(2, Player.Gem);
        }

        [Fact]
        public void PotionsFillEveryUnlockedMeterAndAFullMeterChargesItsPowerUp()
        {
            StartWithPowerUps();
            Run("click PowerUpBomb", "wait 0.5");
            DropOn(MiddleChip());
            Run("wait 2");
            Assert.Equal(0, Player.PowerUpCounter[GameData.PowerUpType.Bomb]);
            int capacity = Game.GameData.XMLPowerUpData[GameData.PowerUpType.Bomb].Capacity;
            Player.PowerUpMeter[GameData.PowerUpType.Bomb] = 0f;
            // The meter is left one potion short. With a capacity of 4, for example, three potions
            // read 0.75 and add no charge, and the one potion sent next fills it to 1 and charges
            // the bomb.
            SetBoardValue(BoardValueType.BVT_ReceiveResource, (int)ResourceType.Powerup, capacity - 1); // potion chips matched
            Run("wait 1");
            Assert.Equal((capacity - 1f) / capacity, Player.PowerUpMeter[GameData.PowerUpType.Bomb], 3);
            Assert.Equal(0, Player.PowerUpCounter[GameData.PowerUpType.Bomb]);
            SetBoardValue(BoardValueType.BVT_ReceiveResource, (int)ResourceType.Powerup, 1);
            Run("wait 1");
            Assert.Equal(1f, Player.PowerUpMeter[GameData.PowerUpType.Bomb]);
            Assert.Equal(1, Player.PowerUpCounter[GameData.PowerUpType.Bomb]);
            Assert.Contains("PowerUpBomb (", Run("show PowerUpsDock"));
        }

        [Fact]
        public void BlueBottleKeepsItsPotionsFromLevelToLevelAndWhenFullItsButtonChargesAnEmptyPowerUp()
        {
            StartWithPowerUps();
            // 300 potions go into the blue bottle before the next level is loaded, and its fill
            // must outlast the scene change.
            Game.EventManager.CallOnResourceCollectedEvent(PotionsCollected(300));
            Run("wait 2");
            Player.CurrentLevelNumber = 7;
            Game.GameFlow.TransitToScene(UIConsts.SCENE_ID.MATCH3);
            Run("wait 12", "click NoThanks", "wait 1");
            float grey = Object.FindObjectOfType<PowerupMetter>().GreyHeight; // the mask hides the bottle's empty part
            // The mask height is the grey height times the empty share, compared to one decimal.
            // With a MAX_FILLER_VALUE of 1000, for example, 300 potions leave 0.7 of GreyHeight
            // masked.
            Assert.Equal(grey * (1 - 300f / PowerupMetter.MAX_FILLER_VALUE), Find<RectTransform>("PowerupMetter/Meter/Mask").rect.height, 1);
            Run("click PowerUpBomb", "wait 0.5");
            DropOn(MiddleChip());
            Run("wait 2");
            Player.PowerUpMeter[GameData.PowerUpType.Bomb] = 0.5f; // not full, so the potions alone don't charge it
            Assert.Contains("no active object", Run("show FreePowerUpButton"));
            // Topping up by MAX_FILLER_VALUE - 300 fills the bottle exactly, which shows
            // FreePowerUpButton. Its click charges the emptied bomb, and the button hides again.
            Game.EventManager.CallOnResourceCollectedEvent(PotionsCollected(PowerupMetter.MAX_FILLER_VALUE - 300));
            Run("wait 2", "click FreePowerUpButton", "wait 1");
            Assert.Equal(1, Player.PowerUpCounter[GameData.PowerUpType.Bomb]);
            Assert.Contains("no active object", Run("wait 1", "show FreePowerUpButton"));
        }

        static EventData PotionsCollected(int amount)
        {
            // Builds an OnResourceCollectedEvent for potions, with amount and count both set to
            // the number collected.
            var e = new EventData("OnResourceCollectedEvent");
            e.Data["type"] = (int)ResourceType.Powerup;
            e.Data["amount"] = amount;
            e.Data["count"] = amount;
            return e;
        }

        [Fact]
        public void LevelStartAsksTheModeShowsTheBannerAndFromLevelFiveOffersARefill()
        {
            Boot();
            Run("type InputField Anna", "click NewUserButtonOkForce", "wait 6");
            Restart();
            // Clearing the mode selector check box turns AlwaysMode off, so the level start asks
            // for timed or moves mode.
            Run("click ButtonOptions", "wait 1", "click CheckBox_ModeSelector", "click ButtonClose", "wait 1");
            Assert.False(Player.AlwaysMode);
            Player.CurrentLevelNumber = 3;
            Player.Tutorials = false;
            Game.GameFlow.TransitToScene(UIConsts.SCENE_ID.MATCH3);
            Run("wait 8");
            Assert.Contains("TimedButton", Run("show mode_window"));
            Run("click TimedButton", "wait 1");
            Assert.True(Player.TimedMode);
            // The banner shows the localized word for level with its number, and timed mode adds
            // the clock. The banner is gone within five seconds, and the clock is left running.
            Assert.Contains($"text=\"{Localer.GetText("level")} 3\"", Run("show StartLevelAnim(Clone)"));
            Assert.Contains("Clockhand", Run("show Timer(Clone)"));
            Run("wait 5");
            Assert.Contains("no active object", Run("show StartLevelAnim(Clone)"));
            Assert.False(Player.TimeStop);

            // Level 5 in moves mode opens the refill offer, which stops the clock while shown.
            // SpendGems takes 10 - 6 = 4 gems, closes it and marks the double-resource window as
            // shown.
            Player.Gem = 10;
            Player.CurrentLevelNumber = 5;
            Game.GameFlow.TransitToScene(UIConsts.SCENE_ID.MATCH3);
            Run("wait 8", "click MovesButton", "wait 6");
            Assert.False(Player.TimedMode);
            Assert.Contains("SpendGems", Run("show power_up_refill_window"));
            Assert.True(Player.TimeStop);
            Run("click SpendGems", "wait 1");
            Assert.Equal(6, Player.Gem);
            Assert.Contains("no active object", Run("show power_up_refill_window"));
            Assert.True(Player.MatchBoardData.doubleResouceTimerData.WindowShowed);
        }

        [Fact]
        public void FinishButtonAppearsWhenTheGoalIsMetAndTheWindowCountsSavesAndGoesToTheVillage()
        {
            StartLevel(3);
            // One move is made first, so the wood collected on this level is a known figure for
            // the finish window's counter.
            MakeMove();
            var collected = Player.SavedActiveLevelData.BoardData.CollectedResources[ResourceType.Wood];
            Assert.Contains("no active object", Run("show FinishButton"));
            SetBoardValue(BoardValueType.BVT_AllLevelTilesCleared); // the last level tile is cleared
            Run("wait 5");
            Run("click FinishButton", "wait 3");
            // The finish window's wood counter shows the collected amount cut to an int.
            Assert.Contains($"WoodCounter (1060,800) text=\"{(int)collected}\"", Run("show finishlevel_window"));
            int completed = Player.LevelsCompleted;
            // Two clicks on FinishLevel and eight seconds bring the village. The completed count
            // rises by one, the win is flagged and a reloaded save still holds the game's key.
            Run("click FinishLevel", "wait 1", "click FinishLevel", "wait 8");
            Assert.Contains("scene: VillageScene", Run("scene"));
            Assert.Equal(completed + 1, Player.LevelsCompleted);
            Assert.True(Player.WinLevel);
            PlayerPrefsReload();
            Assert.True(PlayerPrefs.HasKey(Consts.APP_NAME));
        }

        [Fact]
        public void AMetBonusGoalPaysOnceWhenTheFinishWindowIsClickedWhileItShowsOrCounts()
        {
            foreach (bool atTheBonus in new[] { false, true })
            {
                StartWithPowerUps();
                // The bonus goal is marked as met before the level is cleared, so the finish
                // window has a bonus to pay.
                Player.MatchBoardData.BadgeStatistic.BonusGoal = true;
                SetBoardValue(BoardValueType.BVT_AllLevelTilesCleared);
                Run("wait 5", "click FinishButton");
                // The pop-ups are kept in a set, so one seen on many frames counts once.
                var popUps = new HashSet<GameObject>(); // the +count pop-up of each payment
                // Steps one frame at a time for up to frames frames, or until until returns true.
                // On each frame it gathers the object of every active ResourceVeinPopup canvas
                // group.
                void Watch(int frames, Func<bool> until = null)
                {
                    for (int i = 0; i < frames && until?.Invoke() != true; i++)
                    {
                        Run("frames 1");
                        popUps.UnionWith(Object.FindObjectsOfType<CanvasGroup>().Where(g => g.name.StartsWith("ResourceVeinPopup")).Select(g => g.gameObject));
                    }
                }
                Run("wait 0.2");
                // In the second pass the click waits up to 300 frames for the first pop-up, just
                // after the bonus is paid. In the first pass it comes 0.2 s after the window was
                // asked for.
                if (atTheBonus) Watch(300, () => popUps.Count > 0);
                Run("click FinishLevel"); // while the window slides in, or just after the bonus is paid
                Watch(200);
                // A single pop-up over the whole watch means the bonus was paid once, whichever
                // moment the click came.
                Assert.Single(popUps);
            }
        }

        [Fact]
        public void OutOfMovesOffersMovesForGemsAndTheGameGoesOnWithTheSameBoard()
        {
            StartLevel(3, p => p.Gem = 100);
            // With one move left, the match below uses it and the board fails.
            Board.MatchBoardData.MoveCount = 1;
            MakeMove();
            Run("wait 2");
            Assert.Contains("ButtonRessurect", Run("show out_of_time_window"));
            Assert.Equal(GameBoardState.GBS_Failed, Board.BoardState);
            // The board is kept to show that resurrecting continues on the same object rather than
            // loading the level again.
            var board = Board;
            Run("click ButtonRessurect", "wait 1");
            // ResurrectCost.z is the gem price and .y the moves given, so a z of 10 would turn 100
            // gems into 90. The next move then takes one from the new count.
            Assert.Equal(100 - (int)Game.GameData.ResurrectCost.z, Player.Gem);
            Assert.Equal((int)Game.GameData.ResurrectCost.y, Board.MatchBoardData.MoveCount);
            Assert.Equal(GameBoardState.GBS_Normal, Board.BoardState);
            Assert.Same(board, Board);
            MakeMove();
            Assert.Equal((int)Game.GameData.ResurrectCost.y - 1, Board.MatchBoardData.MoveCount);

            // won after it: the win reports the level as its start did, with the resurrection
            SetBoardValue(BoardValueType.BVT_AllLevelTilesCleared);
            Run("wait 5", "click FinishButton", "wait 3", "click FinishLevel", "wait 1", "click FinishLevel", "wait 8");
            // Log gathers every Debug message. The LogEvent lines must name the level as its start
            // reported it and count one resurrection.
            Assert.Contains("LogEvent level_start {level: Level 003}", Log.ToString());
            Assert.Contains("LogEvent level_end {level: Level 003, success: True}", Log.ToString());
            Assert.Contains("LogEvent level_resurrected {Level_003: 1}", Log.ToString());
        }

        [Fact]
        public void NoMovesShowsTheReshuffleTextAndReshufflesTheBoard()
        {
            StartLevel(3);
            // Takes a snapshot of chip types over the active rect, to compare once the reshuffle
            // is done.
            var before = ChipTypes();
            SetBoardValue(BoardValueType.BVT_NoMoreMove); // the match strategy found no move
            Run("wait 0.5");
            Assert.Contains("ReshuffleText", Run("show reshuffle_text_animation"));
            // Input is paused while the reshuffle text shows, and resumes after it goes.
            Assert.Equal(BoardPauseType.BPT_Input, Board.PauseType);
            Run("wait 3");
            Assert.NotEqual(before, ChipTypes());
            Assert.Contains("no active object", Run("show reshuffle_text_animation"));
            Assert.Equal(BoardPauseType.BPT_None, Board.PauseType);
        }

        static string ChipTypes()
        {
            var r = Board.ActiveRect;
            var s = new System.Text.StringBuilder();
            // Reads row by row over the inclusive active rect, writing -1 where a position has no
            // cell.
            for (int y = (int)r.y; y <= r.w; y++)
                for (int x = (int)r.x; x <= r.z; x++)
                    s.Append(Board.GetCell(x, y)?.ChipType ?? -1);
            return s.ToString();
        }

        [Fact]
        public void DocksShowScoreResourcesGemsAndLivesFromPlayAndTheAvatarOpensTheLeaderboard()
        {
            StartLevel(3, p => p.Gem = 10);
            var docks = Run("show match_3_main_menu");
            // Before any move the points read 0, and the gems match the 10 given in setup.
            Assert.Contains("PointsText (180,530) text=\"0\"", docks);
            Assert.Contains("CountText (1460,1030) text=\"10\"", docks);
            Assert.Contains("CountText (460,1030) text=\"5\"", docks);
            Assert.NotEqual("", Find<UnityEngine.UI.Text>("NameText").text); // the rival just ahead
            for (int i = 0; i < 3; i++) MakeMove();
            var data = Player.SavedActiveLevelData.BoardData.CollectedResources;
            docks = Run("show match_3_main_menu");
            Assert.Contains($"PointsText (180,530) text=\"{Player.MatchBoardData.Scores.StarPoints}\"", docks);
            Assert.True(Player.MatchBoardData.Scores.StarPoints > 0);
            // After three moves each resource dock shows the level's collected amount plus the
            // player's stock, cut to an int.
            Assert.Contains($"WoodCount (1000,1030) text=\"{(int)(data[ResourceType.Wood] + Player.Resources[ResourceType.Wood])}\"", docks);
            Assert.Contains($"StoneCount (1160,1030) text=\"{(int)(data[ResourceType.Stone] + Player.Resources[ResourceType.Stone])}\"", docks);
            Player.AddGems(5);
            // A gem change during play reaches the dock within two seconds: 10 + 5 = 15.
            Assert.Contains("text=\"15\"", Run("wait 2", "show /UICanvas/match_3_main_menu/GemsPanel/CountText"));
            Run("click AvatarButton", "wait 1");
            Assert.True(Game.GameFlow.IsWindowOpened(UIConsts.FORM_ID.LEADERBOARD));
        }

        [Fact]
        public void ObstaclePopUpShowsWhatTheGateNeedsAndOkUsesTheItem()
        {
            StartLevel(3);
            var gate = Board.MatchBoardData.ObstaclesData.Values.First(o => o.Type == "gate");
            Cell cell = null;
            var r = Board.ActiveRect;
            // Scans the active rect row by row for a cell of the gate below screen y 700 whose
            // whole 3x3 neighbourhood is obstacle; the first found ends both loops.
            for (int y = (int)r.y; y <= r.w && cell == null; y++)
                for (int x = (int)r.x; x <= r.z && cell == null; x++)
                {
                    var c = Board.GetCell(x, y);
                    if (c != null && c.Obstacleid == gate.Id && ScreenOf(c).y < 700 && Enumerable.Range(-1, 3).All(dx => Enumerable.Range(-1, 3).All(dy =>
                            Board.GetCell(x + dx, y + dy)?.CellType == CellType.CT_Obstacle))) cell = c; // inside it, not on its edge
                }
            var p = ScreenOf(cell);
            Run($"press {(int)p.x} {(int)p.y}", "wait 0.1", $"release {(int)p.x} {(int)p.y}", "wait 1.5");
            var popUp = Run("show obstacle_pop-up");
            // Without the item the pop-up names what the gate needs and keeps its OK button
            // disabled.
            Assert.Contains("text=\"" + Localer.GetText(gate.Item) + "\"", popUp);
            Assert.Contains("ButtonOk", popUp);
            Assert.Contains("[button disabled]", popUp);

            var chip = ScreenOf(Board.GetCell((int)r.x + 5, (int)(r.y + r.w) / 2)); // a press on the board away from it closes it
            Run($"press {(int)chip.x} {(int)chip.y}", "wait 0.1", $"release {(int)chip.x} {(int)chip.y}", "wait 1");
            Assert.Contains("no active object", Run("show obstacle_pop-up"));
            // Once the player holds the item, the same tap opens the pop-up with OK enabled. OK
            // reports the gate's id through OnObstacleItemUsedEvent and closes the pop-up.
            Player.ObstacleItems.Add(GameData.GetInventoryItemFromString(gate.Item));
            int used = -1;
            EventManager.OnObstacleItemUsedEvent += e => used = (int)e.Data["obstacleId"];
            Run($"press {(int)p.x} {(int)p.y}", "wait 0.1", $"release {(int)p.x} {(int)p.y}", "wait 1.5");
            Assert.DoesNotContain("[button disabled]", Run("show ButtonOk"));
            Run("click ButtonOk", "wait 1");
            Assert.Equal(gate.Id, used);
            Assert.Contains("no active object", Run("show obstacle_pop-up"));
        }

        [Fact]
        public void CautionPopUpAndObstacleMoveButtonShowWhereAskedAndTheButtonSendsItsObstacle()
        {
            StartLevel(3);
            var e = new EventData("OnShowCautionPopupEvent");
            e.Data["x"] = 2f;
            e.Data["y"] = 1f;
            Game.EventManager.CallOnShowCautionPopupEvent(e);
            Run("wait 1");
            var popUp = GameObject.Find("caution_pop-up");
            // Shown for (2, 1), the pop-up sits at (2, 1.45), 0.45 higher, and its background
            // fades to alpha 1. The hide event fades it to 0.
            Assert.True(Vector3.Distance(new Vector3(2f, 1.45f, 0f), popUp.GetComponent<RectTransform>().anchoredPosition3D) < 0.001f);
            Assert.Equal(1f, popUp.transform.Find("CautionPopUpFon").GetComponent<CanvasGroup>().alpha);
            Game.EventManager.CallOnHideCautionPopupEvent(new EventData("OnHideCautionPopupEvent"));
            Run("wait 1");
            Assert.Equal(0f, popUp.transform.Find("CautionPopUpFon").GetComponent<CanvasGroup>().alpha);

            e = new EventData("OnShowObstacleMoveButtonEvent"); // over an unlocked obstacle
            // An x of 2000 lies off the screen, so the button is placed at (1670, 540).
            e.Data["x"] = 2000f;
            e.Data["y"] = 0f;
            int gate = Board.MatchBoardData.ObstaclesData.Values.First(o => o.Type == "gate").Id;
            e.Data["obstacleId"] = gate;
            Game.EventManager.CallOnShowObstacleMoveButtonEvent(e);
            Run("wait 1");
            Assert.Contains("ObstacleMoveButton (1670,540) [button]", Run("show ObstacleMoveButton")); // kept on screen
            int clicked = -1;
            // Clicking the button sends the id of the obstacle it was shown for.
            EventManager.OnObstacleMoveButtonClickedEvent += c => clicked = (int)c.Data["obstacleId"];
            Run("click ObstacleMoveButton");
            Assert.Equal(gate, clicked);
        }

        [Fact]
        public void BombTutorialOnLevelFiveLeadsTheBombToTheRuneRewardsItAndHandsOver()
        {
            // With the bomb unlocked, 10 gems and tutorials on, level 5 runs the bomb tutorial
            // once the refill offer is declined.
            StartLevel(5, p => { p.PowerUpsState[GameData.PowerUpType.Bomb] = 0; p.Gem = 10; }, tutorials: true);
            Run("click NoThanks", "wait 8");
            Assert.Contains("Text_1", Run("show BombUsageTutorialWindow(Clone)"));
            Run("click PowerUpBomb", "wait 1");
            Assert.Contains("FreePowerupArrowNew(Clone)", Run("show match_3_main_menu")); // now at the rune
            DropOn(Board.itemsInRock[0]);
            Run("wait 2");
            Assert.Contains("CaptionText", Run("show confirm_window_big"));
            // Closing the reward window pays 8 gems, 10 + 8 = 18, and the tutorial moves to its
            // second dialog. After the buy window closes it moves on to hint 10.
            Run("click RaycastBlocker", "wait 2");
            Assert.Equal(18, Player.Gem);
            Assert.Contains("Text_2", Run("show match_3_main_menu")); // the second dialog
            Run("click PowerUpBombBuy", "wait 1", "click /UICanvas/powerup_buy/PowerupBuyFon/ButtonClose", "wait 2");
            Assert.Contains("TutorHint_Tutorial_10", Run("show tutor"));
        }

        [Fact]
        public void LevelOneArrowsLeadToTheFirstRuneAndItsRock()
        {
            StartLevel(1, tutorials: true);
            Assert.NotNull(Object.FindObjectOfType<ScrollingBoardTutorial>());
            Assert.NotNull(Object.FindObjectOfType<ItemRockArrowTutorial>());
            Assert.Contains("TutorHint_Tutorial_5", Run("show tutor"));
        }

        // ---------------------------------------------------------------- rules

        [Fact]
        public void PowerUpAreasBombThreeByThreeInTheActiveRectTornadoARingLightningAndFireOneColour()
        {
            StartLevel(6);
            var r = Board.ActiveRect;
            // At the rect's low corner the bomb area keeps only cells inside the rect.
            var corner = new BoardPos((int)r.x, (int)r.y);
            Assert.All(Bomb.GetCells(GameData.PowerUpType.Bomb, Board, corner), c => Assert.True(MatchHelperTools.IsPointInRect(c.BoardPos, r)));
            var middle = MiddleChip();
            Assert.Equal(9, Bomb.GetCells(GameData.PowerUpType.Bomb, Board, middle.BoardPos).Count);

            var tornado = Tornado.GetCells(GameData.PowerUpType.Tornado, Board, middle.BoardPos);
            Assert.Contains(middle, tornado);
            // Every tornado cell lies within two cells of the centre on each axis, and none sits
            // on a corner where both offsets are 2.
            Assert.All(tornado, c => Assert.True(Math.Abs(c.BoardPos.x - middle.BoardPos.x) <= 2 && Math.Abs(c.BoardPos.y - middle.BoardPos.y) <= 2));
            Assert.DoesNotContain(tornado, c => Math.Abs(c.BoardPos.x - middle.BoardPos.x) == 2 && Math.Abs(c.BoardPos.y - middle.BoardPos.y) == 2);

            var lightning = Lightning.GetCells(GameData.PowerUpType.Lightning, Board, middle.BoardPos);
            // Lightning cells all share the centre's colour, and their number equals the chips of
            // that colour that CountChips finds with the same CanGetCell filter.
            Assert.All(lightning, c => Assert.Equal(middle.ChipType, c.ChipType));
            Assert.Equal(CountChips(middle.ChipType), lightning.Count);

            // Fire, asked with PowerUpType.None, includes the centre, and each of its cells is the
            // centre's colour, a crate or ice.
            var fire = Fire.GetCells(GameData.PowerUpType.None, Board, middle.BoardPos);
            Assert.Contains(middle, fire);
            Assert.All(fire, c => Assert.True(c.ChipType == middle.ChipType || c.TileType == TileType.TT_Crate || c.IsIce()));
        }

        static int CountChips(int type)
        {
            var r = Board.ActiveRect;
            int n = 0;
            // Counts the cells of the active rect that Lightning accepts and whose chip is of the
            // given type.
            for (int y = (int)r.y; y <= r.w; y++)
                for (int x = (int)r.x; x <= r.z; x++)
                    if (Lightning.CanGetCell(Board, Board.GetCell(x, y)) && Board.GetCell(x, y).ChipType == type) n++;
            return n;
        }

        [Fact]
        public void RefillOfferCostsFourGemsTooFewOpenTheShopAndTheAdGivesItFree()
        {
            // Three gems are one short of the refill's four, so SpendGems opens the shop and the
            // gems stay at 3. Closing the shop brings the offer back, and the ad closes it with no
            // gems spent.
            StartLevel(5, p => p.Gem = 3);
            Run("click SpendGems", "wait 1");
            Assert.Equal(3, Player.Gem);
            Assert.True(Game.GameFlow.IsWindowOpened(UIConsts.FORM_ID.SHOP));
            Run("click /UICanvas/shop/ButtonClose", "wait 1");
            Assert.Contains("SpendGems", Run("show power_up_refill_window"));
            Run("click ButtonWatchAd", "wait 3");
            Assert.Equal(3, Player.Gem);
            Assert.Contains("no active object", Run("show power_up_refill_window"));
        }

        [Fact]
        public void OutOfMovesWithTooFewGemsOpensTheShopAndClosingItBringsTheOfferBackAndQuitGoesToTheVillage()
        {
            StartLevel(3, p => p.Gem = 1);
            Board.MatchBoardData.MoveCount = 1;
            MakeMove();
            // One gem is too few to resurrect, so the shop opens. Closing it brings the offer
            // back, and ButtonQuit leaves for the village with one attempt counted.
            Run("wait 2", "click ButtonRessurect", "wait 1");
            Assert.Equal(1, Player.Gem);
            Assert.True(Game.GameFlow.IsWindowOpened(UIConsts.FORM_ID.SHOP));
            Run("click /UICanvas/shop/ButtonClose", "wait 1");
            Assert.Contains("ButtonRessurect", Run("show out_of_time_window"));
            Run("click ButtonQuit", "wait 8");
            Assert.Contains("scene: VillageScene", Run("scene"));
            Assert.Equal(1, Player.Attempts);
        }

        [Fact]
        public void StarsComeAtTheirThresholdsOneByOne()
        {
            StartLevel(3);
            // StarPointsNeeded holds the thresholds in order. With 100, 200 and 300, for example,
            // a score of 99 gives no star, 100 gives one and 300 gives three, each star lighting
            // its Glow.
            int[] needed = Player.MatchBoardData.Scores.StarPointsNeeded;
            AddPoints(needed[0] - 1);
            Assert.Equal(0, Player.MatchBoardData.Scores.Stars);
            Assert.Contains("no active object", Run("show Glow_0"));
            AddPoints(1);
            Assert.Equal(1, Player.MatchBoardData.Scores.Stars);
            Assert.Contains("Glow_0", Run("show Glow_0"));
            Assert.Contains("no active object", Run("show Glow_1"));
            AddPoints(needed[2] - needed[0]);
            Assert.Equal(3, Player.MatchBoardData.Scores.Stars);
            Assert.Contains("Glow_2", Run("show Glow_2"));
        }

        void AddPoints(int points)
        {
            // Sends the points through OnAddScorePoints at position (0, 0), then waits two seconds
            // for the score and stars to update.
            var e = new EventData("OnAddScorePoints");
            e.Data["points"] = points;
            e.Data["x"] = 0;
            e.Data["y"] = 0;
            Game.EventManager.CallOnAddScorePoints(e);
            Run("wait 2");
        }
    }
}
