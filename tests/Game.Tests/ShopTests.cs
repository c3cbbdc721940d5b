// The shop, the sales and the slot machine, driven from the village as a player does. The
// store stand-in answers unpaid unless a test sets Enhance.Purchases.TestPurchasesSucceed.
using System;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ShopTests : EngineTest
    {
        /// <summary>
        /// TestPurchasesSucceed is a static flag, so it is reset here before the base teardown;
        /// otherwise a test that made purchases succeed would pass that setting on to any test that
        /// runs after it.
        /// </summary>
        public override void Dispose()
        {
            Enhance.Purchases.TestPurchasesSucceed = false;
            base.Dispose();
        }

        /// <summary>A new player in the village (the start's new-user path).</summary>
        void ToVillage()
        {
            // Types a name into the input field, forces the new-user button and waits eight
            // seconds, then checks that the scene command reports VillageScene, so every shop test
            // starts from the same village state.
            Boot();
            Run("type InputField Anna", "click NewUserButtonOkForce", "wait 8");
            Assert.Contains("scene: VillageScene", Run("scene"));
        }

        /// <summary>
        /// Reads a pack's data from the XMLshopItemsData table by its type, so the assertions
        /// compare balances against the data's own amounts rather than fixed numbers.
        /// </summary>
        static ShopItemData Pack(GameData.ShopItemType type) => Game.GameData.XMLshopItemsData[type];

        [Fact]
        public void ShopHasASlotPerPackAndAnUnpaidPackGrantsNothingAndSaysSo()
        {
            ToVillage();
            // AddButton opens the shop; each pack's Id followed by " (" must appear in the dump,
            // which means every entry in XMLshopItemsData has a slot.
            string shop = Run("click AddButton", "wait 1", "show shop");
            foreach (var pack in Game.GameData.XMLshopItemsData.Values)
                Assert.Contains(pack.Id + " (", shop);
            Assert.Contains("text=\"$0.99\"", Run("show BagOfGems/ButtonBuy"));
            // The gem count is taken before the buy so the unpaid path can be shown to leave it
            // unchanged.
            int gems = Game.Player.Gem;

            Run("click BagOfGems/ButtonBuy");
            Assert.Contains("purchase_fader", Run("show purchase_fader"));
            Run("wait 1");
            Assert.Contains("[Enhance] purchase BagOfGems: not paid", Log.ToString());
            Assert.Contains("Nothing was charged", Run("show confirm_window"));
            // The unpaid answer closes the fader ("no active object"), and the player's gems and
            // player_bought_inapp stay as they were.
            Assert.Contains("no active object", Run("show purchase_fader"));
            Assert.Equal(gems, Game.Player.Gem);
            Assert.False(Game.Player.player_bought_inapp);
        }

        [Fact]
        public void PaidTreasurePackGrantsEverythingItHoldsAndRemovesAds()
        {
            ToVillage();
            Enhance.Purchases.TestPurchasesSucceed = true;
            var pack = Pack(GameData.ShopItemType.ApprenticeTreasurePack);
            int gems = Game.Player.Gem;
            float gold = Game.Player.Resources[ResourceType.Gold];
            Run("click AddButton", "wait 1", "click ApprenticeTreasurePack/ButtonBuy", "wait 1");
            Assert.Equal(gems + pack.Gem, Game.Player.Gem);
            Assert.Equal(gold + pack.Gold, Game.Player.Resources[ResourceType.Gold]);
            // Wood is compared straight against the pack's amount, with no starting value added,
            // unlike gems and gold.
            Assert.Equal(pack.Wood, (int)Game.Player.Resources[ResourceType.Wood]);
            Assert.Equal(pack.RefillPowerup, Game.Player.GetItemsCount(GameData.ItemType.refill_powerup));
            Assert.Equal(pack.RefillTimer, Game.Player.GetItemsCount(GameData.ItemType.refill_timer));
            Assert.False(Game.Player.ShowAds);
            Assert.True(Game.Player.player_bought_inapp);
            // A pack that removes ads stays owned in the store; a gem pack is consumed.
            Assert.True(Enhance.Purchases.IsItemOwned("ApprenticeTreasurePack"));
            // After a paid buy no confirm window remains, unlike the unpaid path, which leaves one
            // saying nothing was charged.
            Assert.Contains("no active object", Run("show confirm_window"));
        }

        [Fact]
        public void FlashSaleShowsInTheShopAndTheFreeTutorialPackIsGivenOnceWithoutTheStore()
        {
            ToVillage();
            // An end time one hour ahead in local ticks makes the flash sale active, so the
            // BoxOfGems slot shows the sale price and, in _oldPriceText, the old $4.99 price.
            Game.Player.FlashSaleEndTime = DateTime.Now.AddHours(1).Ticks;
            string box = Run("click AddButton", "wait 1", "show BoxOfGems");
            Assert.Contains("text=\"$0.99\"", box);
            Assert.Contains("_oldPriceText", box);
            Assert.Contains("text=\"$4.99\"", box);

            // The shop tutorial's bag of gems costs nothing: it is handed over at once, once.
            var slot = Find<ItemSlotUIController>("BagOfGems");
            // A price of 0 makes the slot's buy button read "Free".
            slot.SetRedusedPrice(0f, "store_tutorial_bag_of_gems_collected");
            Assert.Contains("text=\"Free\"", Run("show BagOfGems/ButtonBuy"));
            int gems = Game.Player.Gem;
            // The free claim adds the pack's gems without any "purchase BagOfGems" log line, so
            // the store is never asked.
            Run("click BagOfGems/ButtonBuy", "wait 1");
            Assert.Equal(gems + Pack(GameData.ShopItemType.BagOfGems).Gem, Game.Player.Gem);
            Assert.DoesNotContain("purchase BagOfGems", Log.ToString());
            // After one free claim the slot is back at $0.99. The second click goes to the store,
            // which answers unpaid, so gems stay at the value raised by the single free claim.
            Assert.Contains("text=\"$0.99\"", Run("show BagOfGems/ButtonBuy"));
            Run("click BagOfGems/ButtonBuy", "wait 1");
            Assert.Equal(gems + Pack(GameData.ShopItemType.BagOfGems).Gem, Game.Player.Gem);
            Assert.Contains("purchase BagOfGems: not paid", Log.ToString());
        }

        [Fact]
        public void FlashAndTimedSalesOpenFromTheGemsDockAndGoToTheStore()
        {
            ToVillage();
            // The shop's tutorial offers the flash sale this way: an end time, then OnShowFlashSale.
            Game.Player.FlashSaleEndTime = DateTime.Now.AddHours(1).Ticks;
            // The event is raised directly, and "frames 1" lets one frame pass before the dock's
            // FlashSaleButton is clicked.
            Game.EventManager.CallOnShowFlashSale(new EventData("OnShowFlashSale"));
            string sale = Run("frames 1", "click FlashSaleButton", "wait 1", "show flash_sale_window");
            Assert.Contains("text=\"$0.99\"", sale);
            // The window must show the FLASH_SALE_AMOUNT constant's value exactly as its text.
            Assert.Contains("text=\"" + Consts.FLASH_SALE_AMOUNT + "\"", sale);
            // One hour minus about a second of waiting reads as 0:59:5x; only that prefix is
            // matched, so the exact seconds do not matter.
            Assert.Contains("text=\"0:59:5", sale);
            int gems = Game.Player.Gem;
            Run("click flash_sale_window/ButtonBuy");
            Assert.Contains("purchase_fader", Run("show purchase_fader"));
            Run("wait 1");
            Assert.Contains("purchase FlashSale: not paid", Log.ToString());
            // An unpaid flash sale closes both its window and the fader, and the player's gems do
            // not change.
            Assert.Contains("no active object", Run("show flash_sale_window"));
            Assert.Contains("no active object", Run("show purchase_fader"));
            Assert.Equal(gems, Game.Player.Gem);
            // ButtonOk dismisses the dialog left open by the unpaid answer, before the timed sale
            // is tried.
            Run("click ButtonOk", "wait 1");

            // A timed sale (from the remote settings) takes the dock's place; paid, it grants its pack.
            Game.GameData.TimedSaleItems.Add(new GameData.TimedSaleItem
            {
                ShopItemType = GameData.ShopItemType.CrateOfGems, MarketItemName = "crate_sale", CostNew = 4.99f,
                StartTimestamp = DateTime.UtcNow.AddHours(-1).Ticks, EndTimestamp = DateTime.UtcNow.AddHours(2).Ticks,
            });
            // The timed sale's window started an hour ago and ends in two hours, in UTC ticks, so
            // it counts as running when the event is raised again.
            Game.EventManager.CallOnShowFlashSale(new EventData("OnShowFlashSale"));
            sale = Run("frames 1", "click FlashSaleButton", "wait 1", "show timed_sale_window");
            // The timed sale window shows both the $9.99 price and its CostNew of $4.99.
            Assert.Contains("text=\"$9.99\"", sale);
            Assert.Contains("text=\"$4.99\"", sale);
            // Paid purchases are switched on only now, so the flash sale above stayed unpaid.
            Enhance.Purchases.TestPurchasesSucceed = true;
            Run("click timed_sale_window/ButtonBuy", "wait 2");
            Assert.Equal(gems + Pack(GameData.ShopItemType.CrateOfGems).Gem, Game.Player.Gem);
            // Buying the timed sale also clears the flash sale's end time to 0.
            Assert.Equal(0, Game.Player.FlashSaleEndTime);
        }

        // ---- slot machine

        static SlotMachineController Machine => Find<SlotMachineController>("SlotMachine");

        /// <summary>The village with the slot machine unlocked: the gems dock shows its button.</summary>
        void ToSlotMachine()
        {
            ToVillage();
            // Marking the unlock tutorial as shown and reloading the village puts
            // SlotMachineButton on the gems dock; "wait 8" gives the scene time to load.
            Game.Player.SetTutorialShowed(TutorialConsts.TUTORIAL_SLOTMACHINE_UNLOCK);
            Game.GameFlow.TransitToScene(UIConsts.SCENE_ID.VILLAGE);
            Run("wait 8", "click SlotMachineButton", "wait 1");
            // KnobeUp appearing in the dump shows that the machine's window is open.
            Assert.Contains("KnobeUp", Run("show slot_machine"));
        }

        [Fact]
        public void FreeSpinSpinsTheReelsPaysWhatTheyShowAndRestartsTheTimer()
        {
            ToSlotMachine();
            int gems = Game.Player.Gem;
            // A new player holds no tokens, so the only spin on offer is the free one.
            Assert.Equal(0, Game.Player.SlotTokens);
            Assert.Contains("[button]", Run("show KnobeUp"));

            // The first spin ever is fixed: Gem, Resources, Gem, a pair of gems worth 5.
            Run("click KnobeUp", "wait 16");
            // The 16-second wait lets the reels stop and the reward panel appear; RewardName0
            // holds the first reward's label.
            Assert.Contains("text=\"5 gems\"", Run("show RewardName0"));
            Run("click ButtonClaim", "wait 2");
            Assert.Equal(gems + 5, Game.Player.Gem);
            // NextFreeSpinTimeTicks minus now must fall within one minute below
            // FreeSpinTimerLength. With a length of 3600, for example, the time left must lie
            // between 3540 and 3600 seconds, which allows for the seconds the waits take.
            var left = TimeSpan.FromTicks(Game.Player.NextFreeSpinTimeTicks - DateTime.Now.Ticks);
            Assert.InRange(left.TotalSeconds, Game.GameData.FreeSpinTimerLength - 60, Game.GameData.FreeSpinTimerLength);
            // The "would schedule" log line is expected once the free-spin timer restarts.
            Assert.Contains("would schedule", Log.ToString());

            // Neither a free spin nor a token: the knob is locked and nothing spins.
            Assert.Contains("[button disabled]", Run("show KnobeUp"));
            // SpinKnobDown is called directly, going past the disabled button, to show that the
            // controller itself refuses to spin.
            Machine.SpinKnobDown();
            Run("wait 3");
            Assert.False(Machine.IsPlay);
            // SpinCounter stays at 1, so the refused attempt was not counted.
            Assert.Equal(1, Game.Player.SpinCounter);
        }

        [Fact]
        public void TokenSpinUsesATokenAndLeavesTheFreeSpinTimerAlone()
        {
            ToSlotMachine();
            // A SpinCounter of 1 means the first spin is already used, so this spin is not the
            // fixed first one.
            Game.Player.SpinCounter = 1;
            Game.Player.SlotTokens = 2;
            long next = DateTime.Now.AddHours(3).Ticks;
            // The free spin is three hours away, so the knob can only run on a token.
            Game.Player.NextFreeSpinTimeTicks = next;
            // Closing and reopening the machine makes the window read the new token count.
            Run("click ButtonClose", "wait 1", "click SlotMachineButton", "wait 1");
            Assert.Contains("text=\"2\"", Run("show TokenCountText"));
            Run("click KnobeUp");
            // The token is taken as soon as the knob is clicked, while the reels are still
            // running.
            Assert.Equal(1, Game.Player.SlotTokens);
            Assert.True(Machine.IsPlay);
            Run("click ButtonClose", "wait 1");
            Assert.Contains("slot_machine", Run("show slot_machine")); // no closing while it plays
            Run("wait 16", "click ButtonClaim", "wait 2");
            Assert.False(Machine.IsPlay);
            // After the token spin is claimed, the free-spin time is still exactly the value set
            // above.
            Assert.Equal(next, Game.Player.NextFreeSpinTimeTicks);
        }

        /// <summary>Stops the reels on the given icons (Seven, Gem, PowerupRefill, TimeRefill, Resources, SlotToken) and claims.</summary>
        void SpinTo(params int[] icons)
        {
            // Writes the private winPositions field and calls the private GetRewards through
            // reflection, skipping the reel animation. The indices follow the order in the
            // summary, so 0 is Seven and 5 is SlotToken. If either member is renamed, GetField or
            // GetMethod returns null and the next call throws.
            var f = typeof(SlotMachineController).GetField("winPositions", BindingFlags.Instance | BindingFlags.NonPublic);
            f.SetValue(Machine, icons);
            typeof(SlotMachineController).GetMethod("GetRewards", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Machine, null);
            // After three seconds the claim button is pressed, then two more seconds pass so the
            // reward is granted before the caller asserts.
            Run("wait 3", "click ButtonClaim", "wait 2");
        }

        [Fact]
        public void ReelRewardsFollowTheTableForTriplesPairsAndNoMatch()
        {
            ToSlotMachine();
            var p = Game.Player;
            int gems = p.Gem;
            SpinTo(0, 0, 0); // three sevens: 20 gems and a refill of each kind
            Assert.Equal(gems + 20, p.Gem);
            Assert.Equal(1, p.GetItemsCount(GameData.ItemType.refill_powerup));
            Assert.Equal(1, p.GetItemsCount(GameData.ItemType.refill_timer));
            SpinTo(3, 1, 3); // a pair of time refills, wherever the odd one sits
            Assert.Equal(2, p.GetItemsCount(GameData.ItemType.refill_timer));
            SpinTo(5, 5, 5); // three tokens
            // SlotTokens rises from none to 5, so three token icons pay five tokens.
            Assert.Equal(5, p.SlotTokens);
            SpinTo(2, 2, 1); // a pair of power-up refills
            Assert.Equal(2, p.GetItemsCount(GameData.ItemType.refill_powerup));
            // The no-match reward goes to one of the three resources, so only their sum is
            // compared: it must rise by 25.
            float resources = p.Resources[ResourceType.Gold] + p.Resources[ResourceType.Wood] + p.Resources[ResourceType.Stone];
            SpinTo(0, 1, 2); // no match: 25 of a resource
            Assert.Equal(resources + 25, p.Resources[ResourceType.Gold] + p.Resources[ResourceType.Wood] + p.Resources[ResourceType.Stone]);
            // Gems are still only 20 above the start, so none of the spins after the sevens paid
            // gems.
            Assert.Equal(gems + 20, p.Gem);
        }
    }
}
