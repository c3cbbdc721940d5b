/*
 * Holds the game's fixed configuration: enums that name items, shop items, village upgrades, item
 * groups, bonuses, power-ups and daily rewards, plus lookup tables parsed from XML text assets
 * loaded by Resources.Load from paths under Data/. Load runs independent loaders, each building a
 * fresh collection into its own field, so calling it again replaces rather than merges; until it
 * runs, most of those fields are null. Parsing is strict: a missing asset, an absent required
 * attribute or an unmatched enum name throws and leaves the later loaders unrun. Static helpers
 * map strings to enum values, sort items into groups and test types, and GetActiveTimedSales
 * filters the sale list by the current time.
 */
using System.Collections.Generic;
using System.Globalization;
using System;
using UnityEngine;
using System.Xml;
using System.Linq;
using System.Security.Cryptography;
using System.IO;
using System.Xml.Serialization;
using Facebook.Unity;
using UnityEngine.UI;
using Ralrono;

public class GameData {
    /// <summary>
    /// Values count up from Gem = 0 in declaration order and are parsed by exact, case-sensitive
    /// name from ItemsData's type attribute. IsItemInstaCharger tests a numeric range, so inserting
    /// a member between Insta_bomb and Insta_morningstar changes which types count as insta
    /// chargers; Insta_universal, declared near the end, falls outside that range.
    /// </summary>
    public enum ItemType {
        None = -1,
        Gem,
        Gold,
        Wood,
        Stone,
        Insta_bomb,
        Insta_jump,
        Insta_lightning,
        Insta_wind,
        Insta_zoom,
        Insta_tornado,
        Insta_morningstar,
        OB_crank_wheel,
        OB_gate_amulet,
        OB_grappling_hook,
        OB_hatchet,
        OB_knife,
        OB_machete,
        OB_pickaxe,
        OB_raft,
        OB_rope,
        OB_rope_bridge,
        OB_torch,
        OB_torch_wo_fire,
        OB_wood,
        RP_gold,
        RP_stone,
        RP_wood,
        gold_treasure_chest_key,
        deprecated_silver_treasure_chest_key,
        CronicleRune1,
        CronicleRune2,
        CronicleRune3,
        CronicleRune4,
        CronicleRune5,
        CronicleRune6,
        CronicleRune7,
        CronicleRune8,
        CronicleRune9,
        CronicleRune10,
        anvil,
        arrows,
        ball_of_yarn,
        bandage,
        blackgum_sap,
        book,
        boots,
        bow,
        bread,
        breastplate,
        bundle_of_sticks,
        cake,
        compass,
        crest,
        dagger,
        dynamite,
        empty_bottle,
        fiddle,
        fish,
        flint,
        gatekeeper_lineage,
        greaves,
        halberd,
        hammer,
        helmet,
        hemlock_dew,
        horseshoe,
        house_medallion_1,
        house_medallion_2,
        house_medallion_3,
        house_medallion_4,
        journal,
        lantern,
        lute,
        lyre,
        magnifying_glass,
        matches,
        meat,
        metal_ore,
        muffin,
        nails,
        necklace,
        oil_can,
        pan_flute,
        quiver,
        scroll,
        sextant,
        shield,
        spear,
        staff,
        straw_bunch,
        item_string,
        sword,
        telescope,
        trillium_root,
        vase,
        map,
        OB_stone,
        Insta_universal,
        refill_powerup,
        refill_timer
    }

    /// <summary>
    /// Names must match the id attribute of each item in shopitemsdata exactly, as Enum.Parse there
    /// is case-sensitive; FlashSale is also built in code into FlashSaleData.
    /// </summary>
    public enum ShopItemType {
        None = -1,
        BagOfGems,
        SatchelOfGems,
        BoxOfGems,
        CrateOfGems,
        ChestOfGems,
        StorehouseOfGems,
        PhoenixFeather,
        PhoenixFeathers3,
        PhoenixFeathers5,
        PhoenixFeathers9,
        GoldChestKey,
        SlotToken,
        SlotTokens3,
        SlotTokens10,
        TradeTicket,
        TradeTickets3,
        TradeTickets10,
        FlashSale,
        TrunkOfGems,
        VaultOfGems,
        ApprenticeTreasurePack,
        JourneymanTreasurePack,
        AdventurerTreasurePack,
        ChampionTreasurePack
    }

    /// <summary>
    /// GetUpgradeFromString matches these names ignoring case and returns None when nothing
    /// matches.
    /// </summary>
    public enum UpgradeName {
        None = -1,
        Amphitheatre,
        ArchedEntrance,
        Benches,
        BulletinBoard,
        Bushes,
        ChoppingBlock,
        Courtyard,
        Dock,
        Easel,
        Flowerpots,
        Fountain,
        Garden,
        House1,
        House2,
        IronFence,
        Lampposts,
        MapBoard,
        Pond,
        RockWall,
        Shop,
        Stairs,
        Statue,
        Stove,
        Treehouse,
        Trees,
        Walkway1,
        Walkway2,
        Well,
        Workbench,
        Trees2
    }

    /// <summary>
    /// GetItemsByGroup lists the members of each group, and GetInventoryGroupFromString matches
    /// these names ignoring case.
    /// </summary>
    public enum ItemGroup {
        None = -1,
        armor,
        food,
        weapons,
        instrument,
        ChronicleRune
    }

    public enum UpgradeBonus {
        None = -1,
        BonusUpgradeSevenPowerUps,
        BonusUpgradeNineHigherLvlMach3Pieces,
        BonusUpgradeThreeHigherLvlJumpMeterPieces,
        BonusUpgradeThreeHigherLvlPowerUpPieces,
        BonusUpgradeStackJumpBonus,
        BonusUpgradeSequencer,
        BonusUpgradeExtractor,
        BonusUpgradeMap,
        BonusUpgradeSpawner,
        BonusUpgradeTreasureChest,
        BonusUpgradePowerSlot,
        BonusUpgradeCompass,
        BonusUpgradeBomb,
        BonusUpgradeJump,
        BonusUpgradeLightning,
        BonusUpgradeWind,
        BonusUpgradeZoom,
        BonusUpgradeTornado,
        BonusUpgradeMorningstar,
        BonusUpgradeGoldPiece2,
        BonusUpgradeJumpPiece2,
        BonusUpgradePowerUpPiece2,
        BonusUpgradeStonePiece2,
        BonusUpgradeWoodPiece2,
        BonusUpgradeWoodPiece3,
        BonusUpgradeWoodPiece4,
        BonusUpgradePowerUpPiece3,
        BonusUpgradePowerUpPiece4,
        BonusUpgradeJumpPiece3,
        BonusUpgradeJumpPiece4,
        BonusUpgradeStonePiece3,
        BonusUpgradeStonePiece4,
        BonusUpgradeGoldPiece3,
        BonusUpgradeGoldPiece4
    };

    /// <summary>
    /// Unlike the other enums, None here is 0, so default(PowerUpType) and an unset PowerUpType
    /// field read as None.
    /// </summary>
    public enum PowerUpType {
        None = 0,
        Bomb,
        Boots,
        Lightning,
        Wind,
        Zoom,
        Tornado,
        Morningstar
    };

    public enum DailyRewardType {
        None = -1,
        DRT_Gem,
        DRT_Gold,
        DRT_Wood,
        DRT_Stone,
        DRT_Refill_PowerUp,
        DRT_Refill_Timer
    };

    /// <summary>
    /// Filled by LoadMapData; the other table fields are filled by the loader of matching name,
    /// while GemsInChest, ResurrectCost, SkipMiniGamePrice, FreeSpinTimerLength,
    /// XMLupgradeItemsData, XMLboatsData, QuestsData, UpgradesData, BonusesData and TributesData
    /// are not set anywhere in this class.
    /// </summary>
    public MapData XMLmapData;
    public CollectibleItemsData XMLItemsData;

    public Vector2 GemsInChest;
    public Vector3 ResurrectCost;
    public int SkipMiniGamePrice;
    /// <summary>
    /// Spline name to its points, each with z = 0; a later spline with the same name replaces an
    /// earlier one.
    /// </summary>
    public Dictionary<string, List<Vector3>> XMLSplineData;
    /// <summary>
    /// One entry per power-up type; a type repeated in the file keeps only its last row.
    /// </summary>
    public Dictionary<PowerUpType, PowerUpData> XMLPowerUpData;
    public Dictionary<ShopItemType, ShopItemData> XMLshopItemsData;
    public Dictionary<ShopItemType, ShopItemData> FlashSaleData;
    public Dictionary<string, UpgradeItemData> XMLupgradeItemsData;
    public Dictionary<string, DialogsData> XMLdialogsData;
    /// <summary>
    /// One entry per badge stage in file order: x is the needed count and y the reward, both parsed
    /// as ints.
    /// </summary>
    public List<Vector2> XMLbadgesData;
    public List<string> CharactersNames = new List<string>();
    /// <summary>
    /// One entry per level element, in file order.
    /// </summary>
    public List<FakePointsData> XMLfakePointsData;
    public int FreeSpinTimerLength;
    public Dictionary<int, MapBoatData> XMLboatsData;
    public List<string> XMLhelpPagesData;
    public QuestsSO QuestsData;
    public VillageUpgradesSO UpgradesData;
    public BonusesSO BonusesData;
    public TributeSO TributesData;

    //REDEEM CODES
    public List<RedeemItem> RedeemData = new List<RedeemItem>();
    public class RedeemItem {
        public string Code;
        public int Amount;
        public int Ads;
    }

    //TIMED SALE ITEMS

    public List<TimedSaleItem> TimedSaleItems = new List<TimedSaleItem>();
    /// <summary>
    /// StartTimestamp and EndTimestamp are compared with DateTime.Ticks of a UTC instant in
    /// GetActiveTimedSales, so they hold tick counts in 100-nanosecond units, not Unix seconds.
    /// </summary>
    public class TimedSaleItem {
        public ShopItemType ShopItemType;
        public string MarketItemName;
        public float CostNew;
        public long StartTimestamp;
        public long EndTimestamp;
    }

    //groups of items, like all food items etc
    public List<ItemType> GetItemsByGroup(ItemGroup itemGroup){
        // Builds a new list on every call, in the fixed order below, so callers may change it
        // without affecting later calls; None gives an empty list.
        List<ItemType> items = new List<ItemType>();

        switch (itemGroup){
            case ItemGroup.armor:
                items.Add(ItemType.breastplate);
                items.Add(ItemType.helmet);
                items.Add(ItemType.boots);
                items.Add(ItemType.shield);
                items.Add(ItemType.greaves);
                break;
            case ItemGroup.food:
                items.Add(ItemType.muffin);
                items.Add(ItemType.cake);
                items.Add(ItemType.meat);
                items.Add(ItemType.bread);
                items.Add(ItemType.fish);
                break;
            case ItemGroup.weapons:
                items.Add(ItemType.spear);
                items.Add(ItemType.sword);
                items.Add(ItemType.halberd);
                items.Add(ItemType.hammer);
                items.Add(ItemType.dagger);
                items.Add(ItemType.staff);
                items.Add(ItemType.quiver);
                items.Add(ItemType.arrows);
                items.Add(ItemType.bow);
                break;
            case ItemGroup.instrument:
                items.Add(ItemType.lute);
                items.Add(ItemType.lyre);
                items.Add(ItemType.pan_flute);
                items.Add(ItemType.fiddle);
                break;
            case ItemGroup.ChronicleRune:
                items.Add(ItemType.CronicleRune1);
                items.Add(ItemType.CronicleRune2);
                items.Add(ItemType.CronicleRune3);
                items.Add(ItemType.CronicleRune4);
                items.Add(ItemType.CronicleRune5);
                items.Add(ItemType.CronicleRune6);
                items.Add(ItemType.CronicleRune7);
                items.Add(ItemType.CronicleRune8);
                items.Add(ItemType.CronicleRune9);
                items.Add(ItemType.CronicleRune10);
                break;
        }

        return items;
    }

    //check for treasure packs
    public static bool IsTreasurePack(ShopItemType shopItemType) {
        // Only the four treasure-pack types return true; None, gem bundles and every other shop
        // item fall through to false.
        switch (shopItemType) {
            case ShopItemType.ApprenticeTreasurePack:
            case ShopItemType.JourneymanTreasurePack:
            case ShopItemType.AdventurerTreasurePack:
            case ShopItemType.ChampionTreasurePack:
            return true;
        }

        return false;
    }

    /// <summary>
    /// Leaves the tables null except the lists initialised at their declaration; Load must run
    /// before the tables are read.
    /// </summary>
    public GameData() {

    }

    /// <summary>
    /// The loaders write separate fields and do not read one another's results, so their order only
    /// decides how far loading gets if one throws; every TextAsset must exist, since Resources.Load
    /// returns null for a missing path and the following .text access then throws.
    /// </summary>
    public void Load() {
        LoadMapData();
        LoadShopItemsData();
        LoadDialogsData();
        LoadCharactersNames();
        LoadPowerUpsData();
        LoadSplineData();
        LoadItemsData();
        LoadBadgesData();
        LoadHelpPagesData();
        LoadFakePointsData();
    }

    /// <summary>
    /// Streams ItemsData with a forward-only XmlReader: the outer loop finds the Items element,
    /// then the inner loop reads every remaining node of the document and turns each Item start
    /// element into one entry, so the outer loop ends with it. A missing or unknown type attribute
    /// makes Enum.Parse throw.
    /// </summary>
    private void LoadItemsData() {
        XMLItemsData = new CollectibleItemsData();
        TextAsset textAsset = Resources.Load<TextAsset>("Data/ItemsData");

        XmlReader reader = XmlReader.Create(new System.IO.StringReader(textAsset.text));
        while (reader.Read()) {
            if (reader.IsStartElement("Items")) {
                reader.ReadStartElement("Items");

                while (reader.Read()) {
                    if (reader.IsStartElement("Item")) {
                        CollectibleItemData newItemData = new CollectibleItemData();

                        newItemData.ItemType = (GameData.ItemType)Enum.Parse(typeof(GameData.ItemType), reader.GetAttribute("type"));
                        // Each flag is true only when its attribute is exactly "True"; "true", "1"
                        // or a missing attribute all give false.
                        newItemData.InSilverTreasureChests = reader.GetAttribute("silvertc") == "True";
                        newItemData.InGoldTreasureChests = reader.GetAttribute("goldtc") == "True";
                        newItemData.InGroundTiles = reader.GetAttribute("ground") == "True";
                        newItemData.InRocks = reader.GetAttribute("rocks") == "True";
                        newItemData.InCrates = reader.GetAttribute("crates") == "True";

                        XMLItemsData.AddItem(newItemData);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Walks a fixed layout with the reader: an ASpline element holding Spline siblings, each with
    /// a Name, an APoint holding PointF siblings made of X and Y, and a trailing Category. For each
    /// spline the name is read first, then the points, then the Category is read and dropped so the
    /// next Spline sibling can be sought; the steps rely on that child order in the file.
    /// </summary>
    private void LoadSplineData() {
        XMLSplineData = new Dictionary<string, List<Vector3>>();
        TextAsset textAsset = Resources.Load<TextAsset>("Data/Splines");
       
        XmlReader reader = XmlReader.Create(new System.IO.StringReader(textAsset.text));

        while (reader.Read()) {
            if (reader.IsStartElement("ASpline")) {
                reader.ReadStartElement("ASpline");

                while (reader.ReadToNextSibling("Spline")) {
                    List<Vector3> spline = new List<Vector3>();

                    reader.ReadToFollowing("Name");
                    string name = reader.ReadElementContentAsString();

                    reader.ReadToFollowing("APoint");
                    // Steps inside APoint so ReadToNextSibling sees its PointF children; it throws
                    // if the reader is not on an APoint, as when a Spline has none.
                    reader.ReadStartElement("APoint"); // Starting element

                    while (reader.ReadToNextSibling("PointF")) {
                        reader.ReadToFollowing("X");
                        // ReadElementContentAsFloat parses with XML number rules, so "1.5" reads
                        // the same on every device locale.
                        float x = reader.ReadElementContentAsFloat();
                        reader.ReadToFollowing("Y");
                        float y = reader.ReadElementContentAsFloat();

                        spline.Add(new Vector3(x, y, 0));
                        // Moves one node on from where reading Y left the reader, before the next
                        // PointF sibling is sought.
                        reader.Read();
                    }

					// Indexer assignment, so a duplicate name replaces the earlier spline instead
					// of throwing as Add would.
					XMLSplineData[name] = spline;

                    reader.ReadToFollowing("Category");
                    reader.ReadElementContentAsString();
                    // Moves one node on from the Category read, before the next Spline sibling is
                    // sought.
                    reader.Read();
                }
            }
        }
    }

    /// <summary>
    /// Same streaming pattern as LoadItemsData over PowerUps: each powerup element becomes one
    /// entry keyed by its type attribute.
    /// </summary>
    private void LoadPowerUpsData() {
        XMLPowerUpData = new Dictionary<PowerUpType, PowerUpData>();
        TextAsset textAsset = Resources.Load<TextAsset>("Data/PowerUps");

        XmlReader reader = XmlReader.Create(new System.IO.StringReader(textAsset.text));
        while (reader.Read()) {
            if (reader.IsStartElement("powerups")) {
                reader.ReadStartElement("powerups");

                while (reader.Read()) {
                    if (reader.IsStartElement("powerup")) {
                        PowerUpData newPowerUpData = new PowerUpData();

                        newPowerUpData.Type = (GameData.PowerUpType)Enum.Parse(typeof(GameData.PowerUpType), reader.GetAttribute("type"));
                        // As in LoadItemsData, flags need exactly "True"; for gemsCosts,
                        // Convert.ToInt32 gives 0 when the attribute is absent and throws on
                        // non-numeric text.
                        newPowerUpData.AttachIconToCursor = reader.GetAttribute("attachIconToCursor") == "True";
                        newPowerUpData.GemsCosts = Convert.ToInt32(reader.GetAttribute("gemsCosts"));
                        newPowerUpData.RunWithoutClick = reader.GetAttribute("runWithoutClick") == "True";
                        
						XMLPowerUpData[newPowerUpData.Type] = newPowerUpData;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reads two XML files into XMLmapData with XmlDocument, which holds each whole file in memory.
    /// GetElementsByTagName returns matching elements at any depth in document order, so BacksData
    /// keeps the zones in file order. Every attribute read here is required: a missing one gives a
    /// null Attributes entry and .Value throws.
    /// </summary>
    public void LoadMapData() {
        XMLmapData = new MapData();

        // LEVELS BACKGROUNDS

        XMLmapData.BacksData = new List<MapLevelsBackData>();
        TextAsset schemeXmlText = Resources.Load<TextAsset>("Data/Map/levelsbacksdata");

        XmlDocument schemeXml = new XmlDocument();
        schemeXml.LoadXml(schemeXmlText.text);

        XmlNodeList allzonesInfo = schemeXml.GetElementsByTagName("zone");
        foreach (XmlNode zoneInfo in allzonesInfo) {
            MapLevelsBackData newBackData = new MapLevelsBackData();
            newBackData.Id = zoneInfo.Attributes["id"].Value;
            // pointA and pointB must be whole numbers; int.Parse throws on text like "3.0" or an
            // empty value.
            newBackData.PointA = int.Parse(zoneInfo.Attributes["pointA"].Value);
            newBackData.PointB = int.Parse(zoneInfo.Attributes["pointB"].Value);
            newBackData.BackId = zoneInfo.Attributes["backid"].Value;
            XMLmapData.BacksData.Add(newBackData);
        }

        // LEVEL POINTS: one a level, in order, with the map its level plays

        TextAsset itemsXmlText = Resources.Load<TextAsset>("Data/Map/mapitemsdata");

        XmlDocument itemsXml = new XmlDocument();
        itemsXml.LoadXml(itemsXmlText.text);

        // Items go to AddItemData in document order, one call per item element.
        XmlNodeList allItemsInfo = itemsXml.GetElementsByTagName("item");
        foreach (XmlNode itemInfo in allItemsInfo) {
            MapItemData newItemData = new MapItemData();
            newItemData.Id = itemInfo.Attributes["id"].Value;
            newItemData.PrevId = itemInfo.Attributes["previd"].Value;
            newItemData.Level = itemInfo.Attributes["level"].Value;
            XMLmapData.AddItemData(newItemData);
        }
    }

    // The leaderboard's fake players: for each level in order, their points as percentages of
    // the level's top score.
    private void LoadFakePointsData() {
        // Splits each level's percentages attribute on commas and parses every part with the
        // invariant culture, so "100,85.5,60" yields [100, 85.5, 60] on any device locale; spaces
        // around a value are accepted, but an empty part, such as one left by a trailing comma,
        // throws FormatException.
        XMLfakePointsData = new List<FakePointsData>();
        TextAsset fakePointsText = Resources.Load<TextAsset>("Data/Leaderboard/fakepointsdata");

        XmlDocument schemeXml = new XmlDocument();
        schemeXml.LoadXml(fakePointsText.text);

        XmlNodeList allLevels = schemeXml.GetElementsByTagName("level");
        foreach (XmlNode level in allLevels) {
            FakePointsData newPoints = new FakePointsData();
            newPoints.Percentages = new List<float>();
            foreach (string percentage in level.Attributes["percentages"].Value.Split(',')) {
                newPoints.Percentages.Add(float.Parse(percentage, CultureInfo.InvariantCulture));
            }
            XMLfakePointsData.Add(newPoints);
        }
    }

    /// <summary>
    /// Each stage element becomes one Vector2, e.g. needed="25" reward="3" gives (25, 3); the ints
    /// are stored as floats, which hold them exactly up to 16,777,216.
    /// </summary>
    private void LoadBadgesData() {
        XMLbadgesData = new List<Vector2>();
        TextAsset badgesDataText = Resources.Load<TextAsset>("Data/Badges/badgesdata");

        XmlDocument schemeXml = new XmlDocument();
        schemeXml.LoadXml(badgesDataText.text);

        XmlNodeList allBadges = schemeXml.GetElementsByTagName("stage");
        foreach (XmlNode badge in allBadges) {
            Vector2 newBadge = new Vector2();
            newBadge.x = int.Parse(badge.Attributes["needed"].Value);
            newBadge.y = int.Parse(badge.Attributes["reward"].Value);
            XMLbadgesData.Add(newBadge);
        }
    }

    /// <summary>
    /// Builds one ShopItemData per item element, keyed by its id, with a later duplicate id
    /// replacing the earlier one; FlashSaleData is then built separately from constants rather than
    /// from the file.
    /// </summary>
    private void LoadShopItemsData() {
        XMLshopItemsData = new Dictionary<ShopItemType, ShopItemData>();
        TextAsset shopItemsDataText = Resources.Load<TextAsset>("Data/Shop/shopitemsdata");

        XmlDocument schemeXml = new XmlDocument();
        schemeXml.LoadXml(shopItemsDataText.text);

        XmlNodeList allShopItems = schemeXml.GetElementsByTagName("item");

        foreach (XmlNode shopItem in allShopItems) {
            ShopItemType type = (ShopItemType)(Enum.Parse(typeof(ShopItemType), shopItem.Attributes["id"].Value));

            ShopItemData item = new ShopItemData();
			item.Id = type;

            // Cost is parsed with the invariant culture so a value such as "4.99" reads the same
            // on any device locale.
            item.Cost = float.Parse(shopItem.Attributes["cost"].Value, CultureInfo.InvariantCulture);
            item.ReducedPrice = -1;

            // All six amount attributes are required integers, even when zero; a missing one
            // throws.
            item.Gem = int.Parse(shopItem.Attributes["gem"].Value);
            item.Stone = int.Parse(shopItem.Attributes["stone"].Value);
            item.Wood = int.Parse(shopItem.Attributes["wood"].Value);
            item.Gold = int.Parse(shopItem.Attributes["gold"].Value);

            item.RefillPowerup = int.Parse(shopItem.Attributes["refillpowerup"].Value);
            item.RefillTimer = int.Parse(shopItem.Attributes["refilltimer"].Value);

            // These flags test presence only: any value, even "false", sets them true.
            item.BestDeal = shopItem.Attributes["bestdeal"] != null;
            item.RemoveAds = shopItem.Attributes["removead"] != null;
            item.MostPopular = shopItem.Attributes["popular"] != null;

            XMLshopItemsData[item.Id] = item;
        }

        FlashSaleData = new Dictionary<ShopItemType, ShopItemData>();

        // The flash-sale item takes its gem amount and cost from Consts; its other amounts and
        // ReducedPrice are not set here.
        ShopItemData flashSaleItem = new ShopItemData();
        flashSaleItem.Id = ShopItemType.FlashSale;
        flashSaleItem.Gem = Consts.FLASH_SALE_AMOUNT;
        flashSaleItem.Cost = Consts.FLASH_SALE_COST;

        FlashSaleData[flashSaleItem.Id] = flashSaleItem;

    }

    /// <summary>
    /// Builds one DialogsData per speeches element, keyed by its name attribute, with a duplicate
    /// name replacing the earlier entry; each child node of that element becomes one Speech, in
    /// document order.
    /// </summary>
    private void LoadDialogsData() {
        XMLdialogsData = new Dictionary<string, DialogsData>();
        TextAsset dialogsDataText = Resources.Load<TextAsset>("Data/Dialogs/dialogsdata");

        XmlDocument schemeXml = new XmlDocument();
        schemeXml.LoadXml(dialogsDataText.text);

        XmlNodeList allNames = schemeXml.GetElementsByTagName("speeches");

        foreach (XmlNode dialog in allNames) {
            string speechesName = dialog.Attributes["name"].Value;

            DialogsData dialogData = new DialogsData();
            dialogData.Name = speechesName;

            //BACK ID
            if(dialog.Attributes["backid"] != null){
                // backid, like place below, must be an integer when present and defaults to 0 when
                // absent.
                dialogData.BackId = int.Parse(dialog.Attributes["backid"].Value);
            }
            else {
                dialogData.BackId = 0;
            }

            //CAN SKIP
            if(dialog.Attributes["canskip"] != null){
                // When present, only the exact lowercase "true" enables skipping, unlike the
                // "True" the reader-based loaders expect; an absent attribute means skippable.
                dialogData.CanSkip = dialog.Attributes["canskip"].Value == "true";
            } else {
                dialogData.CanSkip = true;
            }

            foreach (XmlNode speech in dialog.ChildNodes) {
                Speech newSpeech = new Speech();

                //TEXT
                if(speech.Attributes["text"] != null){
                    // Absent optional speech attributes default to null, except bubblesize, which
                    // defaults to "big", and place, which defaults to 0.
                    newSpeech.text = speech.Attributes["text"].Value;
                } else {
                    newSpeech.text = null;
                }

                //BUBBLE SIZE
                if(speech.Attributes["bubblesize"] != null){
                    newSpeech.bubbleSize = speech.Attributes["bubblesize"].Value;
                } else {
                    newSpeech.bubbleSize = "big";
                }

                //PLACE
                if(speech.Attributes["place"] != null){
                    newSpeech.place = int.Parse(speech.Attributes["place"].Value);
                } else {
                    newSpeech.place = 0;
                }

                //SIDE
                if(speech.Attributes["side"] != null){
                    newSpeech.side = speech.Attributes["side"].Value;
                }
                else {
                    newSpeech.side = null;
                }

                //SPEAKER
                if(speech.Attributes["speaker"] != null){
                    newSpeech.speaker = speech.Attributes["speaker"].Value;
                }
                else {
                    newSpeech.speaker = null;
                }

                //ADD
                if(speech.Attributes["add"] != null){
                    newSpeech.add = speech.Attributes["add"].Value;
                }
                else{ 
                    newSpeech.add = null;
                }

                //PORTRAIT
                if(speech.Attributes["portrait"] != null){
                    newSpeech.portrait = speech.Attributes["portrait"].Value;
                }
                else {
                    newSpeech.portrait = null;
                }

                //QUEST
                if(speech.Attributes["quest"] != null){
                    newSpeech.quest = speech.Attributes["quest"].Value;
                }
                else {
                    newSpeech.quest = null;
                }

                //REWARD
                if(speech.Attributes["reward"] != null){
                    newSpeech.reward = speech.Attributes["reward"].Value;
                }
                else {
                    newSpeech.reward = null;
                }

				dialogData.Speeches.Add(newSpeech);
            }

			XMLdialogsData[speechesName] = dialogData;
        }
    }

    /// <summary>
    /// Fills a fixed list of eleven uppercase names, replacing the list created at the field's
    /// declaration; a name's index is its position here.
    /// </summary>
    private void LoadCharactersNames() {
        CharactersNames = new List<string>();

        CharactersNames.Add("KILLIAN");
        CharactersNames.Add("OGDEN");
        CharactersNames.Add("COLETTE");
        CharactersNames.Add("TRISTIE");
        CharactersNames.Add("CABOT");
        CharactersNames.Add("STACIA");
        CharactersNames.Add("VAUGHN");
        CharactersNames.Add("FINNERICK");
        CharactersNames.Add("AMADEUS");
        CharactersNames.Add("DERMOT");
        CharactersNames.Add("LULU");
    }

    /// <summary>
    /// Seven page ids, the strings "1" to "7", fixed in code rather than read from a file.
    /// </summary>
    private void LoadHelpPagesData() {
        XMLhelpPagesData = new List<string>();

        XMLhelpPagesData.Add("1");
        XMLhelpPagesData.Add("2");
        XMLhelpPagesData.Add("3");
        XMLhelpPagesData.Add("4");
        XMLhelpPagesData.Add("5");
        XMLhelpPagesData.Add("6");
        XMLhelpPagesData.Add("7");
    }

    /// <summary>
    /// Compares every ItemType name with itemName ignoring case, in ascending value order, and
    /// returns the first match; e.g. "insta_BOMB" gives Insta_bomb, and anything unmatched gives
    /// None. A null itemName throws on ToLower.
    /// </summary>
    public static ItemType GetInventoryItemFromString(string itemName){
        foreach (var type in Enum.GetValues(typeof(GameData.ItemType)).Cast<GameData.ItemType>()) {
            if(type.ToString().ToLower() == itemName.ToLower()){
                return type;
            }
        }

        return ItemType.None;
    }

    /// <summary>
    /// Same case-insensitive scan over UpgradeName, e.g. "treehouse" gives Treehouse; no match
    /// gives None.
    /// </summary>
    public static UpgradeName GetUpgradeFromString(string upgradeName){
        foreach (var type in Enum.GetValues(typeof(GameData.UpgradeName)).Cast<GameData.UpgradeName>()) {
            if(type.ToString().ToLower() == upgradeName.ToLower()){
                return type;
            }
        }

        return UpgradeName.None;
    }

    /// <summary>
    /// Same scan over ItemGroup, e.g. "Food" gives food; no match gives None.
    /// </summary>
    public static ItemGroup GetInventoryGroupFromString(string itemName){
        foreach (var type in Enum.GetValues(typeof(GameData.ItemGroup)).Cast<GameData.ItemGroup>()) {
            if(type.ToString().ToLower() == itemName.ToLower()){
                return type;
            }
        }

        return ItemGroup.None;
    }

    //makes type into a group (food, armor ....)
    public static ItemGroup GetGroupByType(ItemType itemName){
        // Only armor, food, weapon and instrument items have a case; every other type, runes and
        // currencies included, returns None.
        switch(itemName) {
            case ItemType.breastplate: return ItemGroup.armor;
            case ItemType.helmet: return ItemGroup.armor;
            case ItemType.boots: return ItemGroup.armor;
            case ItemType.shield: return ItemGroup.armor;
            case ItemType.greaves: return ItemGroup.armor;

            case ItemType.muffin : return ItemGroup.food;
            case ItemType.cake : return ItemGroup.food;
            case ItemType.meat : return ItemGroup.food;
            case ItemType.bread : return ItemGroup.food;
            case ItemType.fish : return ItemGroup.food;

            case ItemType.spear : return ItemGroup.weapons;
            case ItemType.sword : return ItemGroup.weapons;
            case ItemType.halberd : return ItemGroup.weapons;
            case ItemType.hammer : return ItemGroup.weapons;
            case ItemType.dagger : return ItemGroup.weapons;
            case ItemType.staff : return ItemGroup.weapons;
            case ItemType.quiver : return ItemGroup.weapons;
            case ItemType.arrows : return ItemGroup.weapons;
            case ItemType.bow : return ItemGroup.weapons;

            case ItemType.lute : return ItemGroup.instrument;
            case ItemType.lyre : return ItemGroup.instrument;
            case ItemType.pan_flute : return ItemGroup.instrument;
            case ItemType.fiddle : return ItemGroup.instrument;
        }

        return ItemGroup.None;
    }

    public static string GetStringFromInventoryItem(ItemType item){
        // Gives the exact enum name, which GetInventoryItemFromString maps back to the same value.
        return item.ToString();
    }

    //tells if item is one of instacharge
    public static bool IsItemInstaCharger(ItemType itemId){
        // Tests the numeric range 4 (Insta_bomb) to 10 (Insta_morningstar), the seven Insta types
        // declared together; Insta_universal is declared later, so it returns false.
        return (int)itemId >= (int)ItemType.Insta_bomb && (int)itemId <= (int)ItemType.Insta_morningstar;
    }

    /// <summary>
    /// Takes local now plus additionalHourse hours, converts it to UTC and keeps, in list order,
    /// each sale whose start and end ticks strictly bracket that instant; e.g. 24 checks which
    /// sales will be running a day from now. A sale is left out at exactly its start or end tick,
    /// and the result is a new list, empty when none match.
    /// </summary>
    public List<TimedSaleItem> GetActiveTimedSales(int additionalHourse = 0) {
		long tick;
        DateTime date = System.DateTime.Now;
        date = TimeZoneInfo.ConvertTimeToUtc (date.AddHours (additionalHourse));
        tick = date.Ticks;

        List<TimedSaleItem> activeSaleItems = new List<TimedSaleItem>();

        foreach (TimedSaleItem tsale in TimedSaleItems) {
			if (tick > tsale.StartTimestamp && tick < tsale.EndTimestamp) {
				activeSaleItems.Add (tsale);
            }
		} 

        return activeSaleItems;
    }
}
