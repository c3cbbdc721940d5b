// The match-3 board: a level played from GameBoardScene with typed commands. Boards are
// laid on a no-move pattern (chip (x + y) % 5 + 1), so only the chips a test lays make lines.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class BoardTests : EngineTest
    {
        /// <summary>
        /// Looked up again on each use, so after a scene change or a restart it returns the board
        /// now loaded.
        /// </summary>
        protected static MatchBoard Board => Object.FindObjectOfType<MatchManager>().GetGameBoard();
        protected static MatchBoardData Data => Game.Player.MatchBoardData;
        /// <summary>
        /// Forms that the game asks to open, recorded by Play through OnOpenFormNeededEvent.
        /// </summary>
        protected readonly List<UIConsts.FORM_ID> Forms = new List<UIConsts.FORM_ID>();
        /// <summary>
        /// Events that individual tests subscribe to; Raised and the assertions search it by its
        /// "EventId" entry.
        /// </summary>
        protected readonly List<EventData> Events = new List<EventData>();
        /// <summary>
        /// Added to the board only at the end of Play, so it records what the test's own moves
        /// cause, not the level's loading.
        /// </summary>
        protected readonly Recorder Watch = new Recorder();

        public override void Dispose()
        {
            // The cheat flag is static and some tests turn it on, so it is reset here; otherwise
            // it would carry into the next test.
            MatchCheats.IsCheatEnabled = false;
            base.Dispose();
        }

        /// <summary>Watches the board as its strategies do: every value set and every match.</summary>
        protected class Recorder : IBoardStrategy
        {
            public readonly List<(BoardValueType type, int id, BoardPos pos)> Values = new List<(BoardValueType, int, BoardPos)>();
            /// <summary>
            /// Each entry is a new list copied from the one passed in, so later changes to the
            /// passed list leave the record as it was at the match.
            /// </summary>
            public readonly List<List<Cell>> Matches = new List<List<Cell>>();
            public void OnInit(MatchBoard board) { }
            public void OnUnInit() { }
            public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> cells) => Matches.Add(new List<Cell>(cells));
            public void Update(MatchBoard board, float dt) { }
            public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos pos) => Values.Add((type, id, pos));
            public void OnLevelComplete(MatchBoard board) { }
            /// <summary>
            /// The set of (x, y) places where a BVT_ChipGet value was set, which the blast tests
            /// read as the cells a special chip took. Duplicate places collapse into one.
            /// </summary>
            public HashSet<(int, int)> Taken() => new HashSet<(int, int)>(Values.Where(v => v.type == BoardValueType.BVT_ChipGet).Select(v => (v.pos.x, v.pos.y)));
        }

        // Starts a level as the map's play window does (the player's level number, then the level's
        // scene) with the player's hints off (and level 7's sparkles hint, which covers the board until
        // tapped, seen); closes the pre-level offer of level 5 on.
        protected void Play(int level, UIConsts.SCENE_ID scene = UIConsts.SCENE_ID.MATCH3, float settle = 5, bool fromStart = false)
        {
            // With fromStart the engine boots with null instead of "GameBoardScene", so the game's
            // own start runs first.
            Boot(fromStart ? null : "GameBoardScene");
            Game.Player.Tutorials = false;
            Game.Player.SetTutorialShowed("Tutorial_sparkles");
            EventManager.OnOpenFormNeededEvent += e => Forms.Add((UIConsts.FORM_ID)e.Data["form"]);
            Run("wait 1");
            // The level number is set and the scene entered only if the request differs from level
            // 1 in MATCH3 or the boot began elsewhere; in every other case the booted scene is
            // used as it loaded.
            if (level != 1 || scene != UIConsts.SCENE_ID.MATCH3 || fromStart)
            {
                Game.Player.CurrentLevelNumber = level;
                Game.GameFlow.TransitToScene(scene);
            }
            // Formatted with the invariant culture so that a settle of 2.5 reaches the command as
            // "2.5" and not "2,5".
            Run("wait " + settle.ToString(System.Globalization.CultureInfo.InvariantCulture));
            // The test reads "show" output that starts with the object's name as meaning the
            // object is present; only then is the offer closed.
            if (Run("show NoThanks").StartsWith("NoThanks")) Run("click NoThanks", "wait 1");
            Board.AddBoardStrategy(Watch);
        }

        protected static Cell At(int x, int y) => Board.GetCell(x, y);
        /// <summary>
        /// The no-move pattern: (3, 4) gives (7 % 5) + 1 = 3, and (4, 4) gives 4. Neighbours along
        /// a row or column always differ by one, modulo 5.
        /// </summary>
        protected static int P(int x, int y) => (x + y) % 5 + 1;
        /// <summary>
        /// Screen position of the cell's centre under the main camera, which the drag and press
        /// commands take as input.
        /// </summary>
        static Vector2 Screen(int x, int y) => Camera.main.WorldToScreenPoint(At(x, y).transform.position);

        /// <summary>Drags a chip onto its neighbour and lets the board settle.</summary>
        protected string Swap(int x1, int y1, int x2, int y2)
        {
            Vector2 a = Screen(x1, y1), b = Screen(x2, y2);
            // Coordinates are rounded to whole pixels; "wait 2.5" gives the match, fall and refill
            // time to finish before the caller asserts.
            return Run($"drag {a.x:0} {a.y:0} {b.x:0} {b.y:0}", "wait 2.5");
        }

        protected string Tap(int x, int y)
        {
            Vector2 a = Screen(x, y);
            return Run($"press {a.x:0} {a.y:0}", $"release {a.x:0} {a.y:0}", "wait 1");
        }

        /// <summary>Every plain chip of the board takes the no-move pattern.</summary>
        protected static void Background()
        {
            for (int y = 0; y < Board.BoardSize.y; y++)
                for (int x = 0; x < Board.BoardSize.x; x++)
                    if (At(x, y).IsChip() && !At(x, y).IsGem()) Lay(x, y, P(x, y).ToString());
        }

        /// <summary>Lays chips rightwards from (x, y), a digit a chip.</summary>
        protected static void Lay(int x, int y, string chips)
        {
            for (int i = 0; i < chips.Length; i++)
            {
                // A digit character becomes its chip type: '4' - '0' = 4. Each cell's shown object
                // is then rebuilt to match.
                At(x + i, y).ChipType = chips[i] - '0';
                At(x + i, y).UpdateChipObject();
            }
        }

        /// <summary>
        /// The row under screen point (960, 540), which these tests take as the middle of the view.
        /// </summary>
        protected static int CenterRow() => Board.ScreenPosToBoardPos(new Vector2(960, 540)).y;

        /// <summary>
        /// True if any recorded event has the given "EventId".
        /// </summary>
        protected bool Raised(string id) => Events.Any(e => (string)e.Data["EventId"] == id);

        // ---------------------------------------------------------------- play a level

        [Fact]
        public void LevelOneLoadsItsCellsAndChipsFromTheTmxWithItsMovesTimerAndStartingPoint()
        {
            Play(1);
            Assert.Contains("Chip_1_1(Clone)", Run("show Cell_5_5")); // Game Pieces gid 14: chip_type 1
            Assert.Contains("Chip_4_1(Clone)", Run("show Cell_1_1")); // gid 17: chip_type 4
            Assert.DoesNotContain("BaseTile", Run("show Cell_0_0"));  // no Main tile: no place
            Assert.Equal(TileType.TT_LevelTile, At(5, 10).TileType);
            Assert.Equal(GameBoardState.GBS_Normal, Board.BoardState);
            Assert.Equal(30, Data.MoveCount);
            Assert.Equal(300, Board.Timer);
            Assert.Equal(new BoardPos(8, 6), Board.ScreenPosToBoardPos(new Vector2(960, 540)));
        }

        [Fact]
        public void SwapMakingALineTakesItDropsTheChipsAboveRefillsScoresAndUsesAMoveOtherwiseSwapsBack()
        {
            Play(1);
            var points = new List<int>();
            EventManager.OnAddScorePoints += e => points.Add((int)e.Data["points"]);
            Background();
            // Lays (5,6)=4, (6,6)=4, (7,6)=2, (8,6)=4; the swap puts 4 at (7,6), making a line of
            // three at x 5–7.
            Lay(5, 6, "4424");
            Swap(7, 6, 8, 6);
            Assert.Equal(29, Data.MoveCount);
            Assert.Equal(15, points.First());
            // The three taken places each receive the chip that was one row above, P(x, 5). (8, 6)
            // keeps the 2 it was swapped to.
            Assert.Equal(new[] { P(5, 5), P(6, 5), P(7, 5), 2 }, Enumerable.Range(5, 4).Select(x => At(x, 6).ChipType));
            // Row 1 at x 5–7 is empty after the fall, so it must have been refilled with a plain
            // chip type.
            Assert.All(Enumerable.Range(5, 3), x => Assert.InRange(At(x, 1).ChipType, 1, 5));

            // P(10, 4) = 5 and P(11, 4) = 1. The swap makes no line, so the chips return and no
            // move is used.
            Swap(10, 4, 11, 4);
            Assert.Equal(29, Data.MoveCount);
            Assert.Equal(new[] { P(10, 4), P(11, 4) }, new[] { At(10, 4).ChipType, At(11, 4).ChipType });
        }

        [Fact]
        public void LineOfFourMakesChip6WhichBlowsItsRowAndColumn()
        {
            Play(1);
            Background();
            // Row 6 at x 4–7 becomes 4,4,2,4. The swap brings the 4 from (6, 7) into (6, 6),
            // completing four in a row.
            Lay(4, 6, "4424");
            Lay(6, 7, "4");
            Swap(6, 6, 6, 7);
            // The chip 6 appears at (6, 6), the place the swapped chip moved into.
            Assert.Equal(6, At(6, 6).ChipType);
            Assert.Equal(1, Data.Match4);

            Watch.Values.Clear();
            // Moving chip 6 to (7, 6) clears all of row 6 and all of column 7. Rows 5 and 7 at x =
            // 1 show that the blast is one row wide.
            Swap(6, 6, 7, 6);
            var taken = Watch.Taken();
            Assert.All(Enumerable.Range(1, 14), x => Assert.Contains((x, 6), taken));
            Assert.All(Enumerable.Range(1, 10), y => Assert.Contains((7, y), taken));
            Assert.DoesNotContain((1, 5), taken);
            Assert.DoesNotContain((1, 7), taken);
        }

        [Fact]
        public void MatchRulesLineOfFiveAndAnLMakeChip7WhichBlowsThreeRowsAndThreeColumns()
        {
            Play(1);
            Background();
            // Row 3 at x 3–7 becomes 4,4,2,4,4. The 4 from (5, 4) fills the gap, making five in a
            // row.
            Lay(3, 3, "44244");
            Lay(5, 4, "4");
            Swap(5, 3, 5, 4);
            Assert.Equal(7, At(5, 3).ChipType);
            Assert.Equal(1, Data.Match5);

            Background();
            Lay(5, 6, "3323"); // with (7, 4) and (7, 5): an L of five around (7, 6) once 2 and 3 swap
            Lay(7, 4, "3");
            Lay(7, 5, "3");
            Swap(7, 6, 8, 6);
            Assert.Equal(7, At(7, 6).ChipType);

            Watch.Values.Clear();
            // Chip 7 moves to (7, 7), so the three rows and three columns checked below, 6–8, are
            // centred on it.
            Swap(7, 6, 7, 7);
            var taken = Watch.Taken();
            Assert.All(Enumerable.Range(1, 14), x => Assert.True(taken.Contains((x, 6)) && taken.Contains((x, 7)) && taken.Contains((x, 8))));
            Assert.All(Enumerable.Range(1, 10), y => Assert.True(taken.Contains((6, y)) && taken.Contains((7, y)) && taken.Contains((8, y))));
        }

        [Fact]
        public void ChipsFallPastTheEmptiedPlacesAndNewOnesFillFromTheTop()
        {
            Play(1);
            Background();
            Lay(8, 4, "4");
            Lay(8, 5, "4");
            // Column 8 at y 4–5 holds 4,4, and (8,6)=3 with (9,6)=4 beside it. The swap completes
            // a vertical line at y 4–6.
            Lay(8, 6, "34");
            Swap(8, 6, 9, 6);
            // The chips from y 1–3 each fall three places, so y 4–6 hold P(8,1), P(8,2) and
            // P(8,3).
            Assert.Equal(new[] { P(8, 1), P(8, 2), P(8, 3) }, new[] { At(8, 4).ChipType, At(8, 5).ChipType, At(8, 6).ChipType });
            Assert.All(Enumerable.Range(1, 3), y => Assert.InRange(At(8, y).ChipType, 1, 5));
        }

        [Fact]
        public void ACascadeIsMatchedUntilTheBoardIsStill()
        {
            Play(1);
            Background();
            Lay(8, 3, "3");
            Lay(8, 4, "4");
            Lay(8, 5, "4");
            // The first match clears column 8 at y 4–6. The 3 from (8, 3) then drops to (8, 6) and
            // completes the row; that second line is Matches[1].
            Lay(6, 6, "3324"); // the 3 that falls from (8, 3) to (8, 6) lines up with (6, 6) and (7, 6)
            Swap(8, 6, 9, 6);
            Assert.True(Watch.Matches.Count >= 2);
            Assert.Equal(new[] { (6, 6), (7, 6), (8, 6) }, Watch.Matches[1].Select(c => (c.BoardPos.x, c.BoardPos.y)).OrderBy(p => p));
            // No fall is left running and the board is back to normal, so matching continued until
            // nothing moved.
            Assert.Equal(0, FallCellAction.FallCount);
            Assert.Equal(GameBoardState.GBS_Normal, Board.BoardState);
        }

        [Fact]
        public void ABoardWithoutAMoveReshuffles()
        {
            Play(14); // laid out without a move
            Run("wait 3");
            Assert.Contains(UIConsts.FORM_ID.RESHUFFLE_ANIMATION, Forms);
            var moves = new List<Cell>();
            Board.MatchCore.GetCanMatch(Board, moves, Board.ActiveRect);
            Assert.NotEmpty(moves);
        }

        [Fact]
        public void OutOfMovesStopsTheBoardAndAsksForTheOutOfTimeWindow()
        {
            Play(1);
            Background();
            Lay(5, 6, "4424");
            // A single move remains, so this swap uses the last one.
            Data.MoveCount = 1;
            Swap(7, 6, 8, 6);
            Run("wait 1");
            Assert.Equal(0, Data.MoveCount);
            // Assert.Single requires the out-of-time window to be asked for exactly once.
            Assert.Single(Forms, f => f == UIConsts.FORM_ID.OUT_OF_TIME_WINDOW); // once, though the board settles more than once
            Assert.Equal(GameBoardState.GBS_Failed, Board.BoardState);
        }

        [Fact]
        public void ClearingTheLastLevelTileRaisesTheGoalAchievedEvent()
        {
            Play(1);
            EventManager.OnShowGoalAchievedPopup += Events.Add;
            Background();
            // Row 10 at x 5–10 becomes 1,1,1,2,1,1. The 1 swapped down from (8, 9) turns it into
            // six 1s over the level tiles, giving the count of 6 below.
            Lay(5, 10, "111211");
            Lay(8, 9, "1");
            Swap(8, 9, 8, 10);
            Assert.Equal(6, Data.BadgeStatistic.ClearedLevelTiles);
            Assert.True(Raised("OnShowGoalAchievedPopup"));
        }

        // ---------------------------------------------------------------- board features

        [Fact]
        public void ObstacleItemFoundBesideItShowsInItsPopupAndUnlockingOpensTheAreaBehind()
        {
            Play(3);
            EventManager.OnShowObstaclePopupEvent += Events.Add;
            Assert.True(At(13, 5).Locked);
            Background();
            Lay(4, 6, "4424"); // over the dirt, which hides the gate's amulet
            Swap(6, 6, 7, 6);
            Assert.Contains(GameData.ItemType.OB_gate_amulet, Game.Player.ObstacleItems);
            Tap(10, 5);
            // Single also checks that tapping the gate raised only one obstacle popup.
            var popup = Events.Single();
            Assert.Equal("item", popup.Data["required"]);
            Assert.Equal(1, popup.Data["obstacleId"]);

            Run("click ButtonOk", "wait 4"); // the bag bar flies the amulet to the gate
            Assert.True(Data.ObstaclesData[1].Unlocked);
            // Every row of column 13, the area behind the gate, must be unlocked, visible and hold
            // a chip.
            Assert.All(Enumerable.Range(1, 10), y => Assert.True(!At(13, y).Locked && At(13, y).Visible && At(13, y).IsChip()));
        }

        [Fact]
        public void CratesBesideAMatchBreakIntoCellsThatTakeChips()
        {
            Play(2);
            Background();
            Lay(1, 1, "4424"); // above the crates at (2, 2) and (3, 2)
            // Swapping (3,1) with (4,1) gives 4s at x 1–3 of row 1, directly above both crates.
            // The crate at (12, 3) is not next to the match.
            Swap(3, 1, 4, 1);
            Assert.Equal(2, Data.BadgeStatistic.ClearedCrates);
            Assert.All(new[] { 2, 3 }, x => Assert.True(At(x, 2).CellType == CellType.CT_Normal && At(x, 2).IsChip()));
            Assert.Equal(CellType.CT_Crate, At(12, 3).CellType); // the ground blocker is not beside it
        }

        [Fact]
        public void TreasureChestOpensWithTheKeyFoundOnTheBoardAndPays()
        {
            // fromStart boots through the game's own start, and settle 8 allows that longer load
            // to finish.
            Play(6, settle: 8, fromStart: true); // the start sets the gems a chest holds (remote tuning)
            int gems = Game.Player.Gem;
            Background();
            Lay(4, 6, "4424"); // over the dirt, which hides the chest's gold key
            Swap(6, 6, 7, 6);
            Assert.Contains(GameData.ItemType.gold_treasure_chest_key, Game.Player.ObstacleItems);
            Tap(11, 3);
            // The log is checked because an exception raised while the key flies would otherwise
            // go unnoticed.
            Run("click TCButtonOk", "wait 3"); // the key flies from the bag bar to the chest
            Assert.DoesNotContain("Exception", Log.ToString());
            Assert.True(Data.TreasureChestsData[0].IsOpened);
            Assert.Equal(1, Data.BadgeStatistic.TrasureChestsOpened);
            Assert.True(Game.Player.Gem > gems);
            Assert.DoesNotContain(GameData.ItemType.gold_treasure_chest_key, Game.Player.ObstacleItems);
        }

        [Fact]
        public void ResourceVeinPaysThreeAMatchedCellBesideItUntilItIsDepleted()
        {
            Play(4);
            var gold = Game.Player.SavedActiveLevelData.BoardData.CollectedResources;
            var vein = Data.ResourceVeinsData[0];
            Background();
            Lay(5, 3, "4424"); // three chips above the vein
            // Takes the chips at x 5–7 of row 3. Gold of 9 for three cells is three per cell.
            Swap(7, 3, 8, 3);
            Assert.Equal(41, vein.Capacity);
            Assert.Equal(9f, gold[ResourceType.Gold]);

            // A capacity of 5 is less than the 9 a three-cell match would pay, so the gold rises
            // only by 5, to 14, and the vein counts as depleted.
            vein.Capacity = 5;
            Background();
            Lay(5, 3, "4424");
            Swap(7, 3, 8, 3);
            Assert.Equal(14f, gold[ResourceType.Gold]);
            Assert.Equal(1, Data.BadgeStatistic.ResourceVeinsTotal);
            Assert.Equal(1, Data.BadgeStatistic.ResourceVeinsDepleted);

            Background();
            Lay(5, 3, "4424");
            // A depleted vein pays nothing more; the gold stays at 14.
            Swap(7, 3, 8, 3);
            Assert.Equal(14f, gold[ResourceType.Gold]);
        }

        [Fact]
        public void GemFallingOntoThePortalOpensItAndItsLinkedAreaAndATapFliesThere()
        {
            Play(7);
            Background();
            // Single asserts that exactly one gem lies in x 1–12, y 4–7. It is replaced by the
            // plain pattern chip, so the chip 8 laid next is the only one.
            Cell gem = Enumerable.Range(1, 12).SelectMany(x => Enumerable.Range(4, 4).Select(y => At(x, y))).Single(c => c.IsGem());
            Lay(gem.BoardPos.x, gem.BoardPos.y, P(gem.BoardPos.x, gem.BoardPos.y).ToString());
            Lay(6, 6, "8");
            Assert.True(At(20, 5).Locked);
            Lay(5, 7, "4424"); // takes the chip between the gem and the portal below
            // Clearing x 5–7 of row 7 removes the chip under (6, 6), so the chip 8 falls into the
            // portal.
            Swap(7, 7, 8, 7);
            Assert.Contains("Chip_8(Clone)", Run("show PortalSlots(Clone)"));
            Assert.True(Data.ObstaclesData[1000].Unlocked);
            Assert.False(At(20, 5).Locked);

            // The tap at (6, 9) on the opened portal moves play to area 1; the view's centre
            // column must then lie in x 17–28.
            Tap(6, 9);
            Run("wait 3");
            Assert.Equal(1, Data.ActiveArea);
            Assert.InRange(Board.ScreenPosToBoardPos(new Vector2(960, 540)).x, 17, 28);
        }

        [Fact]
        public void RuneInARockIsFreedByAMatchBesideItAndCounted()
        {
            Play(6);
            // Total is read before any move, so it is counted when the level loads.
            Assert.Equal(2, Data.BadgeStatistic.ItemsInStonesTotal);
            Background();
            // Swapping (4,7) with (5,7) gives 1s at x 2–4. The rock at (3, 8) below is freed; the
            // one at (12, 8) is not next to the match.
            Lay(2, 7, "1121"); // above the rock at (3, 8)
            Swap(4, 7, 5, 7);
            Assert.Equal(1, Data.BadgeStatistic.ItemsInStonesCollected);
            Assert.Single(Game.Player.ChronicleRunesOnlvl);
            Assert.Equal(CellType.CT_Normal, At(3, 8).CellType);
            Assert.Equal(CellType.CT_Rune, At(12, 8).CellType);
        }

        [Fact]
        public void BonusGoalTextShowsAtTheStartAndClearingTheSandAchievesIt()
        {
            // A short settle, so the goal text is read while it is still on screen; "wait 3" then
            // lets it go before moving.
            Play(4, settle: 2.5f);
            Assert.Contains("text=\"Bonus goal: Clear all the sand\"", Run("show LevelGoal"));
            Run("wait 3");
            EventManager.OnBonusGoalAchieved += Events.Add;
            EventManager.OnBonusGoalShowAnim += Events.Add;
            Background();
            Lay(4, 9, "4424"); // over the sand
            Swap(6, 9, 7, 9);
            Assert.Equal("sandCleared", Events.First(e => (string)e.Data["EventId"] == "OnBonusGoalAchieved").Data["type"]);
            Assert.True(Data.BadgeStatistic.BonusGoal);
            Assert.True(Raised("OnBonusGoalShowAnim"));
        }

        [Fact]
        public void CameraStartsAtTheStartingPointFollowsAMatchDownAndCheatArrowsMoveIt()
        {
            // Set before Play so the cheat arrow keys work once the level has loaded.
            MatchCheats.IsCheatEnabled = true;
            Play(11); // a cave, 30 rows deep
            Assert.Equal(new BoardPos(8, 6), Board.ScreenPosToBoardPos(new Vector2(960, 540)));
            Tap(8, 6);
            // One press of the down arrow moves the view's centre row from 6 to 9.
            Run("key DownArrow", "wait 1.5");
            Assert.Equal(9, CenterRow());

            Background();
            Lay(7, 13, "4424"); // four rows below the middle of the view
            Swap(9, 13, 10, 13);
            // The match at row 13, four rows below centre row 9, must move the view down.
            Assert.True(CenterRow() > 9, "centre row " + CenterRow());
        }

        [Fact]
        public void LeavingThroughTheExitWindowSavesTheLevelAndStartingAgainRestoresIt()
        {
            Play(1);
            Background();
            Lay(5, 6, "4424");
            Swap(7, 6, 8, 6);
            // All 14 × 10 chip types, column by column, to compare with the level as it is
            // restored.
            var chips = Enumerable.Range(1, 14).SelectMany(x => Enumerable.Range(1, 10).Select(y => At(x, y).ChipType)).ToList();
            int score = Data.Scores.StarPoints;
            // Escape opens the exit window; ButtonYes confirms it and asks the engine to quit.
            Run("key Escape", "wait 1", "click ButtonYes", "wait 1");
            Assert.True(EngineLoop.QuitRequested);

            // The restart loads the saved game, and the scene is entered as the village's play
            // button does.
            Restart();
            Game.GameFlow.TransitToScene(UIConsts.SCENE_ID.MATCH3); // the village's play button
            Run("wait 5");
            Assert.Equal(chips, Enumerable.Range(1, 14).SelectMany(x => Enumerable.Range(1, 10).Select(y => At(x, y).ChipType)));
            Assert.Equal(29, Data.MoveCount);
            Assert.Equal(score, Data.Scores.StarPoints);
        }

        [Fact]
        public void QuickRestartStartsTheLevelAfresh()
        {
            Play(1);
            Background();
            Lay(5, 6, "4424");
            Swap(7, 6, 8, 6);
            Run("click ButtonMenu", "wait 1", "click ButtonRestart", "wait 1", "click ButtonYes", "wait 4");
            Assert.Contains("Chip_1_1(Clone)", Run("show Cell_5_5")); // the TMX's chips are back
            // Row 2 at x 1–5 as the TMX lays it, distinguishing a fresh level from the shuffled
            // board left by the swap.
            Assert.Equal(new[] { 1, 1, 4, 4, 5 }, Enumerable.Range(1, 5).Select(x => At(x, 2).ChipType));
            Assert.Equal(30, Data.MoveCount);
            Assert.Equal(GameBoardState.GBS_Normal, Board.BoardState);
        }

        [Fact]
        public void CheatKeysAndPanelDoNothingWhileCheatsAreOff()
        {
            Play(1);
            Tap(8, 6);
            int chip = At(8, 6).ChipType;
            // Alpha6 and M are sent to the chip selected by the tap; the cheat panel must be
            // inactive.
            Run("key Alpha6", "key M", "wait 1");
            Assert.Equal(chip, At(8, 6).ChipType);
            Assert.Equal(30, Data.MoveCount);
            Assert.Contains("no active object", Run("show CheatPanel"));
        }

        [Fact]
        public void CheatKeysAndPanelActWhileCheatsAreOn()
        {
            MatchCheats.IsCheatEnabled = true;
            Play(1);
            int gems = Game.Player.Gem;
            Tap(8, 6);
            Run("key Alpha6", "key M", "wait 1");
            // With cheats on, the same keys change the tapped chip to type 7 and set the moves to
            // 16.
            Assert.Equal(7, At(8, 6).ChipType);
            Assert.Equal(16, Data.MoveCount);
            Run("click AddGems", "wait 1");
            Assert.Equal(gems + 10, Game.Player.Gem);
            Run("click Selectlevel", "wait 3");
            Assert.Contains("scene: LevelsListScene", Run("scene"));
        }

        [Fact]
        public void LevelListPicksLevelFive()
        {
            Play(1);
            Run("click LevelsListButton", "wait 3");
            Assert.Contains("scene: LevelsListScene", Run("scene"));
            Run("click LevelBtn_5", "wait 5");
            Assert.Contains("scene: GameBoardScene", Run("scene"));
            Assert.Contains("text=\"level_5\"", Run("show LevelNameText"));
            Assert.Equal(5, Game.Player.CurrentLevelNumber);
        }

        [Fact]
        public void ChallengeIsWonByClearingEveryChipAndShowsItsStatistic()
        {
            Play(12, UIConsts.SCENE_ID.MATCH3_CHALLANGE);
            Swap(7, 6, 8, 6);
            // Row 6 at x 5–10 holds chips and row 5 above it holds none, so nothing refilled the
            // taken places.
            Assert.All(Enumerable.Range(5, 6), x => Assert.True(At(x, 6).IsChip() && !At(x, 5).IsChip())); // no new chips
            Swap(7, 6, 8, 6);
            Run("wait 2");
            Assert.Equal(GameBoardState.GBS_Win, Board.BoardState);
            var window = Run("show ChallengeStatisticWindow");
            Assert.Contains("MovesUsedCounterText", window);
            Assert.Contains("text=\"2\"", window);
        }

        [Fact]
        public void ChallengeWithoutAMoveOpensTheNoMoveWindow()
        {
            Play(12, UIConsts.SCENE_ID.MATCH3_CHALLANGE);
            // The rows alternate 1,2 and 3,4, so no swap between or within them can line up three.
            Lay(5, 5, "121212");
            Lay(5, 6, "343434");
            Swap(5, 6, 6, 6); // makes no line: the chips swap back, and nothing is left to do
            Run("wait 2");
            Assert.Contains(UIConsts.FORM_ID.NOMOVE_WINDOW, Forms);
            Assert.Equal(GameBoardState.GBS_Failed, Board.BoardState);
        }

        [Fact]
        public void CaveMarkerFollowsTheDescentAndTheEndOpensTheCaveWindowWhichPays()
        {
            Play(11);
            var marker = new List<float>();
            // An event carrying MoveToBotoom is recorded as 2 and any other as its "Position", so
            // the ordering check below also covers the bottom event.
            EventManager.OnCaveMarkerPositionChangedEvent += e => marker.Add(e.Data.ContainsKey("MoveToBotoom") ? 2f : (float)e.Data["Position"]);
            Game.Settings.User.Badges = 5; // enough for the first badge stage
            int gems = Game.Player.Gem;
            // Plays up to ten moves, stopping once the cave statistics window is shown.
            for (int i = 0; i < 10 && !Run("show CaveStatisticWindow").StartsWith("CaveStatisticWindow"); i++)
            {
                var moves = new List<Cell>();
                Board.MatchCore.GetCanMatch(Board, moves, Board.ActiveRect);
                // Possible moves come in pairs, cell 2k with cell 2k+1. This picks the pair whose
                // first cell lies lowest, e.g. first-cell rows 4, 9, 7 give k = 1 and low = 2.
                int low = Enumerable.Range(0, moves.Count / 2).OrderByDescending(k => moves[2 * k].BoardPos.y).First() * 2;
                Swap(moves[low].BoardPos.x, moves[low].BoardPos.y, moves[low + 1].BoardPos.x, moves[low + 1].BoardPos.y);
            }
            Assert.Contains(" 11\"", Run("show CaveStatisticWindow")); // the level's number
            // The marker must never move back up; its last two entries are position 1 and then the
            // bottom event.
            Assert.Equal(marker.OrderBy(m => m), marker);
            Assert.Equal(new[] { 1f, 2f }, marker.Skip(marker.Count - 2));
            Run("wait 3");
            // Five gems and badge stage 1 are paid after the window, given the 5 badges set above.
            Assert.Equal(gems + 5, Game.Player.Gem);
            Assert.Equal(1, Game.Settings.User.BadgesStage);
        }

        // ---------------------------------------------------------------- a won level leads on

        /// <summary>The village's play button, then the play window's, past the video and remove-ads offers.</summary>
        string PlayNextLevel()
        {
            // Returns the level text shown before entering, so the caller can check which level
            // was offered.
            var offered = Run("click ButtonPlayNextLevel/ButtonPlayNextLevel", "wait 1", "show LevelText");
            Run("click PlayWindowPlayButton", "wait 1");
            // Each offer is closed only if its "show" output starts with its name.
            if (Run("show ButtonNo").StartsWith("ButtonNo")) Run("click ButtonNo");
            if (Run("wait 1", "show remove_ads_window").StartsWith("remove_ads_window")) Run("click remove_ads_window/RemoveAdsFon/ButtonClose");
            Run("wait 10");
            if (Run("show NoThanks").StartsWith("NoThanks")) Run("click NoThanks", "wait 1");
            return offered;
        }

        [Fact]
        public void ALevelWonThroughTheFinishWindowOffersTheNextLevelAndTheSaveCountsIt()
        {
            // The tutorials are off and TUTORIAL_8 is marked seen, so no lesson covers the board
            // during level 2.
            NewPlayerInVillage(p => { p.Tutorials = false; p.TutorialsShowed.Add(TutorialConsts.TUTORIAL_8); }); // past the Stove lesson of level 2
            Run("click SkipButton", "wait 2"); // past the first dialogue
            Assert.Contains("text=\"Level 1\"", PlayNextLevel());
            Background();
            Lay(5, 10, "111211");
            Lay(8, 9, "1");
            Swap(8, 9, 8, 10); // clears the level tiles
            // The finish button, then two presses of FinishLevel and a long wait, lead from the
            // won level back to the village.
            Run("wait 3", "click FinishButton", "wait 3", "click FinishLevel", "wait 1", "click FinishLevel", "wait 12");
            Assert.Contains("scene: VillageScene", Run("scene"));
            Assert.Contains("text=\"Level 2\"", Run("click ButtonPlayNextLevel/ButtonPlayNextLevel", "wait 1", "show LevelText"));

            Restart();
            // After the restart the saved game must hold level 2 as current and one level
            // completed.
            Assert.Equal(2, Game.Player.CurrentLevelNumber);
            Assert.Equal(1, Game.Player.LevelsCompleted);
        }

        [Fact]
        public void AChallengeLevelFromTheVillageReplaysItselfFromItsEndWindowAndLeadsOnWithOneTokenWhenLeft()
        {
            NewPlayerInVillage(p => p.CurrentLevelNumber = 12);
            Run("click SkipButton", "wait 2"); // past the first dialogue
            PlayNextLevel();
            Assert.Contains("scene: GameBoardChallengeScene", Run("scene"));
            // Traced: the first swap clears 4s at x 8–10 of row 5, the second clears 2s at x 5–7
            // of row 6, and the fallen chips leave row 6 as 3,3,5,3,5,5 for the third swap to
            // clear. That is three moves where two suffice.
            Lay(5, 5, "324544");
            Lay(5, 6, "232355");
            Swap(7, 5, 8, 5);
            Swap(6, 5, 6, 6);
            Swap(7, 6, 8, 6); // every chip cleared, in more than the fewest moves: no token, a restart
            Run("wait 4", "click ChallengeStatisticRestartButton", "wait 4");
            Swap(7, 6, 8, 6);
            // Two swaps, the fewest, as in the challenge test above; this is what earns the token.
            Swap(7, 6, 8, 6); // the same level again, in the fewest moves
            Run("wait 4", "click ChallengeStatisticWindow/ButtonYes", "wait 12");
            Assert.Equal(1, Game.Player.SlotTokens);
            Assert.Equal(1, Game.Player.Badges);
            Assert.Contains("text=\"Level 13\"", Run("click ButtonPlayNextLevel/ButtonPlayNextLevel", "wait 1", "show LevelText"));
        }

        [Fact]
        public void LeavingWithAFoundItemAndContinuingRestoresItInTheBagForTheGate()
        {
            NewPlayerInVillage(p => { p.CurrentLevelNumber = 3; p.Tutorials = false; });
            Run("click SkipButton", "wait 2"); // past the first dialogue
            PlayNextLevel();
            Background();
            Lay(4, 6, "4424"); // over the dirt, which hides the gate's amulet
            Swap(6, 6, 7, 6);
            Run("key Escape", "wait 1", "click ButtonYes", "wait 1");

            Restart();
            // The restarted game opens past its start screen with ButtonPlay before the level is
            // entered again.
            Run("click ButtonPlay", "wait 12");
            PlayNextLevel();
            Assert.Contains("sprite=OB_gate_amulet", Run("show Inventory"));
            // No exception may be raised while the saved bag and level are restored.
            Assert.Empty(EngineLoop.Exceptions);
            Tap(10, 5);
            Run("click ButtonOk", "wait 4"); // the bag bar flies the amulet to the gate
            Assert.True(Data.ObstaclesData[1].Unlocked);
        }
    }
}
