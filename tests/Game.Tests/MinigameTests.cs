// The minigames: each is opened from the start as a player opens it, from the pop-up of
// a level's obstacle or puzzle chest (levels 8-10), played with typed clicks and drags, and won; then
// the window's skip, reset, instructions and close buttons, and the rules the games rest on.
using System.Globalization;
using System.Linq;
using Host;
using minigames;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Tests for the minigames. Each one is opened from a level's board, played with typed presses
    /// and drags chosen by reading the live board, and checked against the window, the obstacle's
    /// unlock state and the player's minigame progress.
    /// </summary>
    public class MinigameTests : EngineTest
    {
        // Level n from the start: the level list of the board's debug overlay, past the level's
        // opening offer, until the board takes clicks.
        void PlayLevel(int n)
        {
            // UnityEngine.Random is reseeded with the same seed for every test, so the random
            // draws after it repeat from test to test.
            Random.InitState(Random.DefaultSeed);
            Boot("GameBoardScene");
            // The level is chosen through the board scene's level list rather than the village.
            Run("wait 2", "click LevelsListButton", "wait 2", "click LevelBtn_" + n, "wait 6");
            if (Run("show NoThanks").Contains("[button]")) Run("click NoThanks");
            Run("wait 3");
        }

        // Opens the minigame of the obstacle or chest on that board cell through its pop-up's button,
        // and clicks the instructions away.
        void OpenFrom(string cell, string button)
        {
            // Presses the cell at its screen position to raise its pop-up, clicks the given
            // button, then taps at 100,100. That last tap comes after the wait so the instructions
            // shown on opening are there to be dismissed.
            Run("press " + At(cell), "release " + At(cell), "wait 1", "click " + button, "wait 1", "press 100 100", "release 100 100", "wait 1");
        }

        static string At(string name) => At(Commands.FindActive(name));

        /// <summary>
        /// Screen coordinates are truncated to integers and written with the invariant culture as
        /// "x y". For example, (859.7, 700.2) becomes "859 700", whatever the machine's locale.
        /// </summary>
        static string At(GameObject go)
        {
            var p = UIQuery.ScreenPosition(go);
            return ((int)p.x).ToString(CultureInfo.InvariantCulture) + " " + ((int)p.y).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Only spring images that carry a sprite are counted; a spring clone with no sprite is
        /// ignored.
        /// </summary>
        static int Springs() => All<Image>().Count(i => i.name == "Spring(Clone)" && i.sprite != null);

        static ObstacleUnlockingData Obstacle(int id) => Game.Player.MatchBoardData.ObstaclesData[id];

        /// <summary>
        /// Reads 0 when the player has no progress entry for that minigame yet.
        /// </summary>
        static int Progress(EMinigameType type) => Game.Player.InGameMinigamesProgress.TryGetValue(type, out var n) ? n : 0;

        static T[] All<T>() where T : Component => Object.FindObjectsOfType<T>();

        // After a win: the banner, then the window closes and the obstacle unlocks.
        void AssertWon(int obstacleId, EMinigameType type)
        {
            // The banner is read first; the wait that follows lets the window close before the
            // unlock and progress are checked.
            Assert.Contains("Completed!", Run("show Notification"));
            Run("wait 3");
            Assert.Contains("no active object", Run("show minigame"));
            Assert.True(Obstacle(obstacleId).Unlocked);
            Assert.Equal(1, Progress(type));
        }

        // ---- the jobs

        [Fact]
        public void LockpickingClearsRequestedPairsTripsTheSpringAndOpensThePuzzleChest()
        {
            PlayLevel(10);
            OpenFrom("Cell_4_9", "TCButtonOk");
            // A minigame opened from a chest shows no skip button.
            Assert.DoesNotContain("ButtonSkip", Run("show minigame/Buttons"));
            // A fresh lock-picking board has 35 field slots and one spring at default progress.
            Assert.Equal(35, All<LockpickingFieldSlot>().Length);
            Assert.Equal(1, Springs());

            // A matching pair disappears within 0.2 of a wait after its second click.
            var pair = LockMove();
            Run("click " + pair.Value.a, "click " + pair.Value.b, "wait 0.2");
            Assert.Null(Commands.FindActive(pair.Value.a));
            Assert.Null(Commands.FindActive(pair.Value.b));
            Run("wait 1");
            // The loop is capped at 60 moves. A null pair means no move is left, so the test waits
            // for the board to start again before looking once more.
            for (int move = 0; move < 60 && !MinigameBase._completed; move++)
            {
                pair = LockMove();
                if (pair == null) Run("wait 0.5"); // out of moves: the board starts again
                else Run("click " + pair.Value.a, "click " + pair.Value.b, "wait 1");
            }
            // Winning leaves no springs, opens the chest, and removes the chest from cell 4_9.
            Assert.Equal(0, Springs());
            Assert.Contains("Completed!", Run("show Notification"));
            Run("wait 3");
            Assert.True(Game.Player.MatchBoardData.TreasureChestsData[0].IsOpened);
            Assert.Equal(1, Progress(EMinigameType.LockPicking));
            Assert.DoesNotContain("TreasureChests", Run("show Cell_4_9"));
        }

        [Fact]
        public void LockpickingWithNoMoveLeftSaysSoAndStartsAgain()
        {
            PlayLevel(10);
            // This preset progress gives a board with seven springs, as the check after the
            // restart expects. With that many springs the board soon runs out of moves.
            Game.Player.MinigamesProgress[EMinigameType.LockPicking] = 8; // a spring on every row
            OpenFrom("Cell_4_9", "TCButtonOk");
            string banner = "";
            for (int move = 0; move < 100 && !banner.Contains("No moves left!"); move++)
            {
                var pair = LockMove();
                Run("click " + pair.Value.a, "click " + pair.Value.b, "wait 1");
                banner = Run("show Notification");
            }
            Assert.Contains("No moves left!", banner);
            // While the banner shows, the board is still in play, so either some slots or some
            // springs are gone. After the wait, the restart brings back the full 35 slots and 7
            // springs, and the game is not counted as won.
            Assert.True(All<LockpickingFieldSlot>().Length < 35 || Springs() < 7);
            Run("wait 1.5");
            Assert.Equal(35, All<LockpickingFieldSlot>().Length);
            Assert.Equal(7, Springs());
            Assert.False(MinigameBase._completed);
        }

        [Fact]
        public void PaintingFollowsTheDragAlongItsLineUpdatesTheCluesAndWinsOnThePicture()
        {
            PlayLevel(8);
            // The picture for this progress has 2, 1 and 2 cells in its rows. Checking the whole
            // top row puts 3 where 2 belong, so the clue turns red; unchecking (2,0) brings it
            // back to 2 and turns it green.
            Game.Player.MinigamesProgress[EMinigameType.Glyphs] = 2; // ##. / .#. / .##
            OpenFrom("Cell_4_5", "ButtonOk");
            // Cells are keyed by their X and Y so the local Cell function can turn grid
            // coordinates into screen coordinates.
            var cells = All<InvisiblePaintingFieldSlot>().ToDictionary(c => (c.X, c.Y));
            string Cell(int x, int y) => At(cells[(x, y)].gameObject);

            Run("drag " + Cell(0, 0) + " " + Cell(2, 0)); // the whole top row: one too many
            Assert.True(cells[(0, 0)].Checked && cells[(1, 0)].Checked && cells[(2, 0)].Checked);
            // The top row's clue is found as the leftmost enabled digit lying within 1 pixel of
            // cell (0,0)'s height.
            var rowClue = All<InvisiblePaintingDigitSlot>().Where(d => d.Digit.enabled).OrderBy(d => UIQuery.ScreenPosition(d.gameObject).x)
                .First(d => Mathf.Abs(UIQuery.ScreenPosition(d.gameObject).y - UIQuery.ScreenPosition(cells[(0, 0)].gameObject).y) < 1);
            Assert.Equal("digit_red_2", rowClue.Digit.sprite.name);
            Run("press " + Cell(2, 0), "release " + Cell(2, 0));
            Assert.False(cells[(2, 0)].Checked);
            Assert.Equal("digit_green_2", rowClue.Digit.sprite.name);

            // A diagonal drag from (1,1) checks only its start cell, because painting follows the
            // start's row or column.
            Run("press " + Cell(1, 1), "move " + Cell(2, 2), "release " + Cell(2, 2)); // a drag paints its start's row or column only
            Assert.True(cells[(1, 1)].Checked);
            Assert.False(cells[(2, 2)].Checked);
            Assert.False(MinigameBase._completed);
            // (0,0), (1,0), (1,1), (1,2) and (2,2) are now checked, which is exactly the picture,
            // so the game is won.
            Run("press " + Cell(1, 2), "release " + Cell(1, 2), "press " + Cell(2, 2), "release " + Cell(2, 2));
            AssertWon(2, EMinigameType.Glyphs);
        }

        [Fact]
        public void BridgeRectanglesWithMatchingCornersRebuildPlanksUntilTheBridgeIsWhole()
        {
            PlayLevel(10);
            OpenFrom("Cell_10_6", "ButtonOk");
            var slots = All<BridgeBuilderSlot>().ToDictionary(s => s.name);
            BridgeBuilderSlot S(int i, int j) => slots["slot_" + i + "_" + j];
            // The bridge opens with five missing planks, shown as slots whose board image is
            // disabled.
            Assert.Equal(5, slots.Values.Count(s => !s.boardImage.enabled));

            // Unmatched corners around the gap rebuild nothing.
            int row = Enumerable.Range(1, 4).First(r => S(0, 7).chiptype != S(r, 9).chiptype);
            // The row chosen is one whose column-9 chip differs from the chip at (0,7), so the
            // corners do not match and the count stays at 5.
            Run("drag " + At(S(0, 7).gameObject) + " " + At(S(row, 9).gameObject), "wait 1");
            Assert.Equal(5, slots.Values.Count(s => !s.boardImage.enabled));

            // When no matching rectangle is left, Reset rebuilds the board and the slot dictionary
            // is read again. The `s != null` check uses Unity's null for destroyed objects. S
            // reads the reassigned dictionary, because the local function captures the variable
            // itself.
            for (int round = 0; round < 30 && !MinigameBase._completed; round++)
            {
                var rect = BridgeMove(S);
                if (rect == null) { Run("click ButtonReset", "wait 0.5"); slots = All<BridgeBuilderSlot>().Where(s => s != null).ToDictionary(s => s.name); continue; }
                var (r1, c1, r2, c2) = rect.Value;
                int missing = slots.Values.Count(s => !s.boardImage.enabled);
                Run("drag " + At(S(r1, c1).gameObject) + " " + At(S(r2, c2).gameObject), "wait 1");
                // Every accepted rectangle must rebuild at least one plank.
                Assert.True(slots.Values.Count(s => !s.boardImage.enabled) < missing);
            }
            AssertWon(2, EMinigameType.BridgeBuilder);
        }

        [Fact]
        public void WireDraggedUntilTheAimLiesOnItWins()
        {
            PlayLevel(9);
            OpenFrom("Cell_4_5", "ButtonOk");
            var fixedPoint = At("point_0");
            // point_0 stays where it is when dragged; only point_1 moves the wire.
            Run("drag " + fixedPoint + " 860 700");
            Assert.Equal(fixedPoint, At("point_0"));
            Run("drag " + At("point_1") + " 1060 700");
            Assert.DoesNotContain("Highlight", Run("show aim_0"));
            // At 1060,700 the aim is not on the wire; moving the end to 1060,540 puts it there and
            // highlights the aim.
            Run("drag " + At("point_1") + " 1060 540");
            Assert.Contains("Highlight", Run("show aim_0"));
            AssertWon(2, EMinigameType.WirePuzzle);
        }

        [Fact]
        public void LightCaveBeamFollowsTheTurnedMirrorsAndALitCrystalWins()
        {
            PlayLevel(9);
            Game.Player.MinigamesProgress[EMinigameType.LightCave] = 2; // two mirrors to turn
            OpenFrom("Cell_11_5", "ButtonOk");
            // The beam's shown name changes with each turned mirror, so the Container text tells
            // which path it takes.
            Assert.Contains("beam_10_12_10_5", Run("show Container"));
            // Each mirror needs two clicks before the beam turns toward the next mirror and, after
            // the second mirror, onto the crystal.
            Run("click Mirror_10_5", "wait 0.3", "click Mirror_10_5", "wait 0.3");
            Assert.Contains("beam_10_5_15_5", Run("show Container"));
            Assert.DoesNotContain("Highlight", Run("show Crystal_15_1"));
            Assert.False(MinigameBase._completed);
            Run("click Mirror_15_5", "wait 0.3", "click Mirror_15_5", "wait 0.3");
            Assert.Contains("beam_15_5_15_1", Run("show Container"));
            Assert.Contains("Highlight", Run("show Crystal_15_1"));
            AssertWon(1, EMinigameType.LightCave);
        }

        [Fact]
        public void CastleSwapsItemsUntilEveryRuleHolds()
        {
            PlayLevel(10);
            // This progress sets up the two rules named in the note, and both must hold for a win.
            Game.Player.MinigamesProgress[EMinigameType.Castle] = 3; // 0 left of 2; 1 above 0
            OpenFrom("Cell_4_4", "ButtonOk");
            // A rule's text shows only while its icon is held, so the text is read between press
            // and release.
            Run("press " + At("Rule_CRSH_Horizontal_2(Clone)"));
            Assert.Contains("the crown is just left of the shield.", Run("show RuleText"));
            Run("release " + At("Rule_CRSH_Horizontal_2(Clone)"));
            // The click on the empty slot moves nothing and leaves Slot_0_0 selected, so the next
            // click on Slot_1_0 swaps the two items.
            Run("click Slot_0_0", "click Slot_2_4"); // an empty slot takes no item
            Assert.Contains("Item_1", Run("show Slot_0_0"));
            Run("click Slot_1_0");
            Assert.Contains("Item_0", Run("show Slot_0_0"));
            Assert.Empty(All<CastleRule>().Where(r => r.IsSolved));
            // A second swap, Slot_1_0 with Slot_0_1, satisfies both rules at once and wins.
            Run("click Slot_1_0", "click Slot_0_1");
            Assert.Equal(2, All<CastleRule>().Count(r => r.IsSolved));
            AssertWon(1, EMinigameType.Castle);
        }

        [Fact]
        public void MoveWaterSwapsDroppedHexesUntilTheWaterReachesTheMill()
        {
            PlayLevel(8);
            // hexes is indexed by place and each hex's name follows the piece, so a swap shows up
            // as a new name at that index.
            Game.Player.MinigamesProgress[EMinigameType.MoveWater] = 3; // hex 0 locked; 1<->4 and 3<->6 swapped
            OpenFrom("Cell_11_5", "ButtonOk");
            var water = All<MoveWaterController>()[0];
            // The positions are stored as text before any move, so they keep naming the places
            // even after the pieces swap.
            string slot1 = At(water.level.hexes[1].gameObject), slot4 = At(water.level.hexes[4].gameObject);
            Run("drag " + At("Hex_0") + " " + slot1, "wait 0.5"); // locked
            // Neither the locked Hex_0 nor a drop onto empty space changes any place.
            Run("drag " + slot4 + " 960 900", "wait 0.5"); // dropped on no hex
            Assert.Equal("Hex_4", water.level.hexes[1].name);
            Assert.Equal("Hex_0", water.level.hexes[0].name);
            Run("drag " + slot4 + " " + slot1, "wait 0.5");
            Assert.Equal("Hex_1", water.level.hexes[1].name);
            // With 1 and 4 back in place, the water reaches hex 5 but not yet hex 6. Swapping 6
            // and 3 lets it through to the mill.
            Assert.Contains("sprite=hex_water_5", Run("show Hex_5"));
            Assert.DoesNotContain("sprite=hex_water_6", Run("show Hex_6"));
            Run("drag " + At(water.level.hexes[6].gameObject) + " " + At(water.level.hexes[3].gameObject), "wait 0.5");
            AssertWon(1, EMinigameType.MoveWater);
        }

        // ---- the window's buttons

        [Fact]
        public void SkipCostsFiveGemsOrARewardedAdAndCountsAsAWin()
        {
            PlayLevel(8);
            OpenFrom("Cell_4_5", "ButtonOk");
            Run("click ButtonSkip", "wait 1", "click ButtonGemsSkip", "wait 3");
            // The gem skip leaves 5 gems, and the ad skip that follows leaves 5 as well. Each skip
            // unlocks its obstacle and records progress as a win would.
            Assert.Equal(5, Game.Settings.User.GetGemsCount());
            Assert.True(Obstacle(2).Unlocked);
            Assert.Equal(1, Progress(EMinigameType.Glyphs));

            OpenFrom("Cell_11_5", "ButtonOk");
            Run("click ButtonSkip", "wait 1", "click ButtonWatchAd", "wait 3");
            Assert.Equal(5, Game.Settings.User.GetGemsCount());
            Assert.True(Obstacle(1).Unlocked);
            Assert.Equal(1, Progress(EMinigameType.MoveWater));
        }

        [Fact]
        public void SkipWithTooFewGemsOpensTheShopAndUnlocksNothing()
        {
            PlayLevel(9);
            // Removing all but 4 gems leaves one short of the five a skip costs, so the shop opens
            // and nothing changes.
            Game.Settings.User.RemoveGems(Game.Settings.User.GetGemsCount() - 4);
            OpenFrom("Cell_4_5", "ButtonOk");
            Run("click ButtonSkip", "wait 1", "click ButtonGemsSkip", "wait 2");
            Assert.Contains("ShopFon", Run("show shop"));
            Assert.Equal(4, Game.Settings.User.GetGemsCount());
            Assert.False(Obstacle(2).Unlocked);
            Assert.Equal(0, Progress(EMinigameType.WirePuzzle));
        }

        [Fact]
        public void ResetRestartsTheBoardInstructionsShowAgainAndCloseGivesNothing()
        {
            PlayLevel(10);
            Game.Player.MinigamesProgress[EMinigameType.Castle] = 3;
            OpenFrom("Cell_4_4", "ButtonOk");
            // Reset undoes the swap, so Slot_0_0 shows Item_1 again.
            Run("click Slot_0_0", "click Slot_1_0", "click ButtonReset");
            Assert.Contains("Item_1", Run("show Slot_0_0"));
            Run("click ButtonInstructions", "wait 1");
            Assert.Contains("Put every item in its place", Run("show InstructionsWindow"));
            Run("press 100 100", "release 100 100", "wait 1");
            Assert.Contains("no active object", Run("show InstructionsWindow"));
            Run("click ButtonClose", "wait 2");
            Assert.Contains("no active object", Run("show minigame"));
            Assert.False(Obstacle(1).Unlocked);
            Assert.Equal(0, Progress(EMinigameType.Castle));
            // Closing without a win unlocks nothing, records no progress, and leaves the board's
            // time running.
            Assert.False(Game.Player.TimeStop);
        }

        // ---- the window is used again for the next minigame of the level

        [Fact]
        public void AMinigameAfterTheChestPuzzleHasItsSkipButtonBack()
        {
            PlayLevel(10);
            // Both games come from level 10. The second, opened after the chest's game closed,
            // must show a skip button between the other two.
            OpenFrom("Cell_4_9", "TCButtonOk");
            Run("click ButtonClose", "wait 2");
            OpenFrom("Cell_4_4", "ButtonOk");
            var buttons = Run("show minigame/Buttons");
            Assert.Contains("ButtonInstructions (510,140)", buttons);
            Assert.Contains("ButtonSkip (1110,140)", buttons);
            Assert.Contains("ButtonClose (1410,140)", buttons);
        }

        [Fact]
        public void AReopenedBridgeBoardHoldsOneBridge()
        {
            PlayLevel(10);
            OpenFrom("Cell_10_6", "ButtonOk");
            Run("click ButtonClose", "wait 2");
            OpenFrom("Cell_10_6", "ButtonOk");
            // The board has 5 rows by 17 columns, the same bounds BridgeMove searches, which gives
            // 85 slots. tiles_chips holding just 85 children shows the second opening built no
            // second copy.
            Assert.Equal(85, All<BridgeBuilderSlot>().Length);
            Assert.Equal(85, Find<Transform>("tiles_chips").childCount);
        }

        [Fact]
        public void AReopenedPaintingBoardShowsItsCellsAgainAfterAWin()
        {
            PlayLevel(8);
            OpenFrom("Cell_4_5", "ButtonOk");
            // A cell outside the picture, whose background is read after the win and again after
            // reopening.
            var blank = All<InvisiblePaintingFieldSlot>().First(c => !c.CorrectChecked);
            var picture = At(All<InvisiblePaintingFieldSlot>().First(c => c.CorrectChecked).gameObject);
            // One press on a picture cell wins this default board, and the win hides the blank
            // cell's background (alpha 0).
            Run("press " + picture, "release " + picture, "wait 3");
            Assert.Equal(0f, blank.Back.color.a);
            // The level's next gate of the same picture opens the same board.
            var e = new EventData("OnOpenFormNeededEvent");
            // The gate event is raised directly with obstacle 2's id. Reopening the board restores
            // the hidden background to alpha 1.
            e.Data["form"] = UIConsts.FORM_ID.MINIGAME;
            e.Data["type"] = "gate";
            e.Data["obstacleId"] = 2;
            Game.EventManager.CallOnOpenFormNeededEvent(e);
            Run("wait 1");
            Assert.Equal(1f, blank.Back.color.a);
        }

        // ---- helpers that read the boards to find a move

        // A pair of neighbouring pipes in the colours the panel asks for, the top rows first.
        static (string a, string b)? LockMove()
        {
            var panel = All<LockpickingQueuePanel>()[0];
            // Only slots holding a pipe enter the grid, keyed by position, so an empty neighbour
            // never counts as a match.
            var grid = All<LockpickingSlot>().Where(s => s.pipeInSlot != null).ToDictionary(s => (s.xPos, s.yPos));
            // Rows are scanned from the lowest yPos, each slot checked against its right and lower
            // neighbour. The two colours may appear in either order.
            foreach (var kv in grid.OrderBy(k => k.Key.yPos))
                foreach (var (dx, dy) in new[] { (1, 0), (0, 1) })
                    if (grid.TryGetValue((kv.Key.xPos + dx, kv.Key.yPos + dy), out var o))
                    {
                        int a = kv.Value.pipeInSlot.color, b = o.pipeInSlot.color;
                        // The returned names are slot/pipe paths, the form the click command is
                        // given.
                        if ((a == panel.colorA && b == panel.colorB) || (a == panel.colorB && b == panel.colorA))
                            return (kv.Value.name + "/" + kv.Value.pipeInSlot.name, o.name + "/" + o.pipeInSlot.name);
                    }
            // Null means no pair on the board matches the panel's colours.
            return null;
        }

        // Rows and columns of a rectangle whose four corner chips match and that covers a missing plank.
        static (int, int, int, int)? BridgeMove(System.Func<int, int, BridgeBuilderSlot> s)
        {
            // An exhaustive search over every pair of columns (up to 17) and rows (up to 5). The
            // first rectangle found, in order of its left column, is returned.
            for (int c1 = 0; c1 < 17; c1++)
                for (int c2 = c1 + 1; c2 < 17; c2++)
                    for (int r1 = 0; r1 < 5; r1++)
                        for (int r2 = r1 + 1; r2 < 5; r2++)
                        {
                            int k = s(r1, c1).chiptype;
                            // All four corners must share the chip type of the top-left one. For
                            // example, matching corners at (0,7), (0,9), (2,7) and (2,9) with a
                            // gap at (1,8) return (0,7,2,9).
                            if (s(r1, c2).chiptype != k || s(r2, c1).chiptype != k || s(r2, c2).chiptype != k) continue;
                            // A rectangle with matching corners is still skipped unless it covers
                            // at least one missing plank.
                            for (int i = r1; i <= r2; i++)
                                for (int j = c1; j <= c2; j++)
                                    if (!s(i, j).boardImage.enabled) return (r1, c1, r2, c2);
                        }
            // Null means no rectangle can rebuild a plank, and the caller resets the board.
            return null;
        }
    }
}
