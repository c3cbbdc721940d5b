/*
 * Applies remotely tuned values to the GameData owned by the GameManager singleton. Start runs one
 * pass straight away and runs it again on every RemoteSettings.Updated event. Each pass asks
 * Remote Settings for every known key, falling back to the hard-coded JSON default. It parses the
 * string with JsonUtility into a small private class and copies the fields into the matching
 * GameData entry. Keys shaped "Prefix.Name" use the part after the dot to pick the entry, and an
 * entry only changes if GameData already holds it. Redeem codes and timed sales arrive as bare
 * comma-separated object lists that are wrapped into an array before parsing.
 */
using System;
using Facebook.MiniJSON;
using UnityEngine;

public class ZRemoteTuningVariables : MonoBehaviour
{
    /// <summary>
    /// Shop pack fields filled by JsonUtility from the remote JSON. Names must match the JSON keys
    /// exactly, and a key missing from the JSON leaves its field at zero.
    /// </summary>
    [Serializable]
    private class RS_ShopItem
    {
        public float Cost;
        public int Gem;
        public int Wood;
        public int Stone;
        public int Gold;
        public int RefillPowerUp;
        public int RefillTimer;        
    }
    
    /// <summary>
    /// One timed sale. ShopItemType holds a GameData.ShopItemType member name as text, and
    /// UpdateTimedSales parses it to the enum.
    /// </summary>
    [Serializable]
    private class RS_TimedSaleItem
    {
        public string ShopItemType;
        public string MarketItemName;
        public float CostNew;
        public long StartTimestamp;
        public long EndTimestamp;
    }

    /// <summary>
    /// JsonUtility only parses an object at top level, so the remote list is first wrapped in an
    /// object under the TimedSaleItems key and read through this class.
    /// </summary>
    [Serializable]
    private class RS_TimedSales
    {
        public System.Collections.Generic.List<RS_TimedSaleItem> TimedSaleItems;
    }

    /// <summary>
    /// RefillCost is copied into PowerUpData.GemsCosts and Capacity into Capacity.
    /// </summary>
    [Serializable]
    private class RS_PowerupItem
    {
        public int RefillCost;
        public int Capacity;
    }
    
    /// <summary>
    /// Becomes GameData.GemsInChest as a Vector2 with MinAmount in x and MaxAmount in y.
    /// </summary>
    [Serializable]
    private class RS_GemsInChestItem
    {
        public int MinAmount;
        public int MaxAmount;
    }

    /// <summary>
    /// Packed into GameData.ResurrectCost as a Vector3 with Minutes in x, Moves in y and Cost in z;
    /// the default gives (6, 120, 15).
    /// </summary>
    [Serializable]
    private class RS_Resurrect
    {
        public int Minutes;
        public int Moves;
        public int Cost;
    }

    /// <summary>
    /// The three fields are passed to UpgradesData.UpdatePrice in the order g, w, s.
    /// </summary>
    [Serializable]
    private class RS_UpgradeItem
    {
        public int g;
        public int w;
        public int s;
    }

    /// <summary>
    /// C, A and Ads are copied into the Code, Amount and Ads of a GameData.RedeemItem.
    /// </summary>
    [Serializable]
    private class RS_RedeemItem
    {
        public string C;
        public int A;
        public int Ads;
    }

    /// <summary>
    /// Same wrapping as RS_TimedSales, under the RedeemItems key.
    /// </summary>
    [Serializable]
    private class RS_Redeems
    {
        public System.Collections.Generic.List<RS_RedeemItem> RedeemItems;
    }

    /// <summary>
    /// Default JSON for each shop pack, used whenever Remote Settings has no value for the key. The
    /// text after the dot must name a GameData.ShopItemType member. Gem-only packs set just Cost
    /// and Gem, so applying them sets Wood, Stone, Gold, RefillPowerup and RefillTimer to zero.
    /// </summary>
    private System.Collections.Generic.Dictionary<string, string> ShopItems = new System.Collections.Generic.Dictionary<string, string>
    {
        {"Shop_v2.BagOfGems", "{\"Cost\":0.99, \"Gem\":15}" },
        {"Shop_v2.SatchelOfGems", "{\"Cost\":2.99, \"Gem\":50}" },
        {"Shop_v2.BoxOfGems", "{\"Cost\":4.99, \"Gem\":100}" },
        {"Shop_v2.CrateOfGems", "{\"Cost\":9.99, \"Gem\":250}" },
        {"Shop_v2.TrunkOfGems", "{\"Cost\":14.99, \"Gem\":400}" },
        {"Shop_v2.ChestOfGems", "{\"Cost\":19.99, \"Gem\":600}" },
        {"Shop_v2.VaultOfGems", "{\"Cost\":29.99, \"Gem\":1000}" },
        {"Shop_v2.StorehouseOfGems", "{\"Cost\":49.99, \"Gem\":1800}" },
        {"Shop_v2.ApprenticeTreasurePack", "{\"Cost\":7.99, \"Gem\":30, \"Wood\":1000, \"Stone\":1000, \"Gold\":1000, \"RefillPowerUp\":8, \"RefillTimer\":7}" },
        {"Shop_v2.JourneymanTreasurePack", "{\"Cost\":17.99, \"Gem\":150, \"Wood\":2000, \"Stone\":2000, \"Gold\":2000, \"RefillPowerUp\":20, \"RefillTimer\":12}" },
        {"Shop_v2.AdventurerTreasurePack", "{\"Cost\":39.99, \"Gem\":800, \"Wood\":4000, \"Stone\":4000, \"Gold\":4000, \"RefillPowerUp\":30, \"RefillTimer\":20}" },
        {"Shop_v2.ChampionTreasurePack", "{\"Cost\":79.99, \"Gem\":1700, \"Wood\":8000, \"Stone\":8000, \"Gold\":8000, \"RefillPowerUp\":70, \"RefillTimer\":50}" }
    };

    /// <summary>
    /// Same format as ShopItems but applied to GameData.FlashSaleData, so FlashSale must be a
    /// ShopItemType member present there.
    /// </summary>
    private System.Collections.Generic.Dictionary<string, string> FlashSale = new System.Collections.Generic.Dictionary<string, string>
    {
        {"Shop_v2.FlashSale", "{\"Cost\":0.99,\"Gem\":100}" }
    };

    /// <summary>
    /// Defaults for power-up refill cost and capacity; the text after the dot must name a
    /// GameData.PowerUpType member.
    /// </summary>
    private System.Collections.Generic.Dictionary<string, string> PowerupsItems = new System.Collections.Generic.Dictionary<string, string>
    {
        {"PowerUp.Bomb", "{\"RefillCost\":8,\"Capacity\":62}" },
        {"PowerUp.Boots", "{\"RefillCost\":9,\"Capacity\":71}" },
        {"PowerUp.Lightning", "{\"RefillCost\":10,\"Capacity\":83}" },
        {"PowerUp.Wind", "{\"RefillCost\":11,\"Capacity\":100}" },
        {"PowerUp.Zoom", "{\"RefillCost\":12,\"Capacity\":125}" },
        {"PowerUp.Tornado", "{\"RefillCost\":12,\"Capacity\":167}" },
        {"PowerUp.Morningstar", "{\"RefillCost\":12,\"Capacity\":250}" }
    };

    /// <summary>
    /// The key is only the Remote Settings lookup name and is not split like the dotted keys.
    /// </summary>
    private System.Collections.Generic.Dictionary<string, string> GemsInChestItems = new System.Collections.Generic.Dictionary<string, string>
    {
        {"GemsInTreasureChest", "{\"MinAmount\": 2, \"MaxAmount\":10}" },
    };

    private System.Collections.Generic.Dictionary<string, string> ResurrectItems = new System.Collections.Generic.Dictionary<string, string>
    {
        {"Resurrect", "{\"Minutes\": 6, \"Moves\": 120, \"Cost\":15}" },
    };

    /// <summary>
    /// Defaults passed to RemoteSettings.GetInt when these keys are absent.
    /// </summary>
    private int SkipMiniGamePrice = 5;
    private int FreeSpinTimerLength = 21600;

    /// <summary>
    /// Default upgrade prices. The text after the dot is passed as a string to
    /// UpgradesData.UpdatePrice instead of being parsed to an enum.
    /// </summary>
    private System.Collections.Generic.Dictionary<string, string> UpgradeItems = new System.Collections.Generic.Dictionary<string, string>
    {
        {"Upgrade.Stove", "{\"g\":10,\"w\":10,\"s\":10}" },
        {"Upgrade.ChoppingBlock", "{\"g\":40,\"w\":50,\"s\":35}" },
        {"Upgrade.Easel", "{\"g\":75,\"w\":100,\"s\":70}" },
        {"Upgrade.Pond", "{\"g\":150,\"w\":140,\"s\":140}" },
        {"Upgrade.House1", "{\"g\":350,\"w\":275,\"s\":400}" },
        {"Upgrade.Lampposts", "{\"g\":500,\"w\":350,\"s\":300}" },
        {"Upgrade.Shop", "{\"g\":550,\"w\":250,\"s\":575}" },
        {"Upgrade.Dock", "{\"g\":525,\"w\":800,\"s\":450}" },
        {"Upgrade.Stairs", "{\"g\":650,\"w\":400,\"s\":1000}" },
        {"Upgrade.Walkway1", "{\"g\":700,\"w\":500,\"s\":1200}" },
        {"Upgrade.Statue", "{\"g\":1000,\"w\":600,\"s\":1000}" },
        {"Upgrade.Workbench", "{\"g\":875,\"w\":1250,\"s\":750}" },
        {"Upgrade.Treehouse", "{\"g\":700,\"w\":1750,\"s\":825}" },
        {"Upgrade.Trees", "{\"g\":850,\"w\":1600,\"s\":900}" },
        {"Upgrade.MapBoard", "{\"g\":1200,\"w\":1250,\"s\":950}" },
        {"Upgrade.Walkway2", "{\"g\":1210,\"w\":1100,\"s\":1595}" },
        {"Upgrade.Benches", "{\"g\":1750,\"w\":2125,\"s\":750}" },
        {"Upgrade.House2", "{\"g\":2205,\"w\":840,\"s\":2380}" },
        {"Upgrade.Well", "{\"g\":2790,\"w\":970,\"s\":2480}" },
        {"Upgrade.Flowerpots", "{\"g\":2720,\"w\":1445,\"s\":2890}" },
        {"Upgrade.Courtyard", "{\"g\":2590,\"w\":1940,\"s\":3330}" },
        {"Upgrade.Fountain", "{\"g\":4000,\"w\":1400,\"s\":3400}" },
        {"Upgrade.Amphitheatre", "{\"g\":3920,\"w\":4085,\"s\":1830}" },
        {"Upgrade.Trees2", "{\"g\":4600,\"w\":4025,\"s\":4025}" },
        {"Upgrade.Garden", "{\"g\":4290,\"w\":5020,\"s\":2385}" },
        {"Upgrade.Bushes", "{\"g\":4160,\"w\":5460,\"s\":3055}" },
        {"Upgrade.BulletinBoard", "{\"g\":4400,\"w\":6120,\"s\":3440}" },
        {"Upgrade.RockWall", "{\"g\":5220,\"w\":5220,\"s\":4640}" },
        {"Upgrade.ArchedEntrance", "{\"g\":5030,\"w\":4800,\"s\":6405}" },
        {"Upgrade.IronFence", "{\"g\":4400,\"w\":5920,\"s\":7040}" },
    };

    /// <summary>
    /// Remote values are bare comma-separated JSON objects with no surrounding brackets;
    /// RedeemCodes2 extends the list started by RedeemCodes1.
    /// </summary>
    private string RedeemCodes1 = "";
    private string RedeemCodes2 = "";

    private string TimedSales = "";

    private void Start()
    {
        // Initial load of the Remote Setting's data. This will either return default values
        // if this is the first session or a previous session has not been able to download
        // values from the Remote Setting's servers.
        HandleRemoteUpdate();
     
        // The RemoteSettings.Updated event is triggered when changed settings get
        // successfully downloaded from the Remote Setting's server.
        RemoteSettings.Updated += HandleRemoteUpdate;
    }

    private void OnDestroy()
    {
        RemoteSettings.Updated -= HandleRemoteUpdate;
    }

    /// <summary>
    /// One full pass over every tuned value. Each lookup returns the remote string when present and
    /// the hard-coded default otherwise, so every pass rewrites all listed entries.
    /// </summary>
    private void HandleRemoteUpdate()
    {
        foreach (var item in ShopItems)
        {
            UpdateShopItemsData(item.Key, RemoteSettings.GetString(item.Key, item.Value));
        }
        
        foreach (var item in PowerupsItems)
        {
            UpdatePowerUpsData(item.Key, RemoteSettings.GetString(item.Key, item.Value));
        }
        
        foreach (var item in GemsInChestItems)
        {
            UpdateGemsInChestData(item.Key, RemoteSettings.GetString(item.Key, item.Value));
        }

        foreach (var item in ResurrectItems)
        {
            ResurrectData(item.Key, RemoteSettings.GetString(item.Key, item.Value));
        }

        foreach (var item in FlashSale)
        {
            UpdateFlashSaleData(item.Key, RemoteSettings.GetString(item.Key, item.Value));
        }

        UpdateUpgrades();

        Singleton<GameManager>.Instance.GameData.SkipMiniGamePrice = RemoteSettings.GetInt("SkipMiniGamePrice", SkipMiniGamePrice);
        Singleton<GameManager>.Instance.GameData.FreeSpinTimerLength = RemoteSettings.GetInt("FreeSpinTimerLength", FreeSpinTimerLength);

        // Order matters: the first call may replace RedeemData and the second only appends to it.
        UpdateRedeemCodes(RemoteSettings.GetString("RedeemCodes1", RedeemCodes1), true);
        UpdateRedeemCodes(RemoteSettings.GetString("RedeemCodes2", RedeemCodes2), false);
        
        UpdateTimedSales(RemoteSettings.GetString("TimedSales", TimedSales));
    }

    /// <summary>
    /// Enum.Parse throws if the text after the dot is not a ShopItemType member, which stops the
    /// rest of the current HandleRemoteUpdate pass.
    /// </summary>
    private void UpdateShopItemsData(string itemName, string rawStringData)
    {
        var fromjson = JsonUtility.FromJson<RS_ShopItem>(rawStringData);
        // For "Shop_v2.BagOfGems" this gives two parts and BagOfGems becomes the enum name; a name
        // with another dot gives three parts and is skipped.
        var splits = itemName.Split('.');
        
        if(fromjson != null && splits.Length == 2)
        {
            var shopItemType = (GameData.ShopItemType) Enum.Parse(typeof(GameData.ShopItemType), splits[1]);

            // Packs that GameData does not already hold are ignored rather than added.
            if (Singleton<GameManager>.Instance.GameData.XMLshopItemsData.ContainsKey(shopItemType))
            {
                ShopItemData itemData = Singleton<GameManager>.Instance.GameData.XMLshopItemsData[shopItemType];

                // All seven fields are overwritten, including zeros for keys the JSON leaves out.
                itemData.Gem = fromjson.Gem;
                itemData.Stone = fromjson.Stone;
                itemData.Wood = fromjson.Wood;
                itemData.Gold = fromjson.Gold;
                itemData.RefillPowerup = fromjson.RefillPowerUp;
                itemData.RefillTimer = fromjson.RefillTimer;
                itemData.Cost = fromjson.Cost;

                // Writing the entry back keeps the change whether ShopItemData is a class or a
                // struct.
                Singleton<GameManager>.Instance.GameData.XMLshopItemsData[shopItemType] = itemData;
            }
        }
    }
    
    /// <summary>
    /// Works like UpdateShopItemsData except that it reads and writes GameData.FlashSaleData.
    /// </summary>
    private void UpdateFlashSaleData(string itemName, string rawStringData)
    {
        var fromjson = JsonUtility.FromJson<RS_ShopItem>(rawStringData);
        var splits = itemName.Split('.');
        
        if(fromjson != null && splits.Length == 2)
        {
            var shopItemType = (GameData.ShopItemType) Enum.Parse(typeof(GameData.ShopItemType), splits[1]);

            if (Singleton<GameManager>.Instance.GameData.FlashSaleData.ContainsKey(shopItemType))
            {
                ShopItemData itemData = Singleton<GameManager>.Instance.GameData.FlashSaleData[shopItemType];

                itemData.Gem = fromjson.Gem;
                itemData.Stone = fromjson.Stone;
                itemData.Wood = fromjson.Wood;
                itemData.Gold = fromjson.Gold;
                itemData.RefillPowerup = fromjson.RefillPowerUp;
                itemData.RefillTimer = fromjson.RefillTimer;
                itemData.Cost = fromjson.Cost;

                Singleton<GameManager>.Instance.GameData.FlashSaleData[shopItemType] = itemData;
            }
        }
    }
    
     /// <summary>
     /// Same split-and-parse pattern with GameData.PowerUpType; an unknown name throws from
     /// Enum.Parse.
     /// </summary>
     private void UpdatePowerUpsData(string itemName, string rawStringData)
    {
        var fromjson = JsonUtility.FromJson<RS_PowerupItem>(rawStringData);
        
        var splits = itemName.Split('.');
        
        if(fromjson != null && splits.Length == 2)
        {
            var powerUpType = (GameData.PowerUpType) Enum.Parse(typeof(GameData.PowerUpType), splits[1]);

            if (Singleton<GameManager>.Instance.GameData.XMLPowerUpData.ContainsKey(powerUpType))
            {
                PowerUpData itemData = Singleton<GameManager>.Instance.GameData.XMLPowerUpData[powerUpType];

                itemData.GemsCosts = fromjson.RefillCost;
                itemData.Capacity = fromjson.Capacity;
                
                Singleton<GameManager>.Instance.GameData.XMLPowerUpData[powerUpType] = itemData;
            }
        }
    }
     
     /// <summary>
     /// Re-reads every upgrade key from Remote Settings and applies it. It needs nothing else from
     /// HandleRemoteUpdate, so it can be called on its own.
     /// </summary>
     public void UpdateUpgrades()
     {
         foreach (var item in UpgradeItems)
         {
             UpdateUpgradeItemsData(item.Key, RemoteSettings.GetString(item.Key, item.Value));
         }
     }
     
     public void UpdateUpgradeItemsData(string itemName, string rawStringData)
     {
         // While UpgradesData is null, every upgrade value is skipped without notice; the next
         // call after it is set applies them.
         if (Singleton<GameManager>.Instance.GameData.UpgradesData != null)
         {    
             var fromjson = JsonUtility.FromJson<RS_UpgradeItem>(rawStringData);
             
             var splits = itemName.Split('.');
        
             if(fromjson != null && splits.Length == 2)
             {
                 Singleton<GameManager>.Instance.GameData.UpgradesData.UpdatePrice(splits[1], fromjson.g, fromjson.w, fromjson.s);
             }
         }
     }
     
     /// <summary>
     /// Both amounts are ints stored as floats in the Vector2; the default gives (2, 10).
     /// </summary>
     private void UpdateGemsInChestData(string itemName, string rawStringData)
     {
         var fromjson = JsonUtility.FromJson<RS_GemsInChestItem>(rawStringData);
         
         if(fromjson != null)
         {
             Singleton<GameManager>.Instance.GameData.GemsInChest = new Vector2(fromjson.MinAmount, fromjson.MaxAmount);
         }
     }
     
     private void ResurrectData(string itemName, string rawStringData)
     {
         var fromjson = JsonUtility.FromJson<RS_Resurrect>(rawStringData);
        
         if(fromjson != null)
         {
             Singleton<GameManager>.Instance.GameData.ResurrectCost = new Vector3(fromjson.Minutes, fromjson.Moves, fromjson.Cost);
         }
     }

     private void UpdateRedeemCodes(string codes, bool clearList)
     {
         // Wrapping turns a bare list of comma-separated objects into one parsable object; a value
         // holding no objects yields zero items.
         var fromjson = JsonUtility.FromJson<RS_Redeems>("{\"RedeemItems\":[" + codes + "]}");
         
         // When nothing is parsed, the current RedeemData is kept; clearing only happens once the
         // first string yields at least one item.
         if(fromjson != null && fromjson.RedeemItems.Count > 0)
         {
             if (clearList)
             {
                // A fresh list replaces the old one, so codes removed remotely disappear on the
                // next update.
                Singleton<GameManager>.Instance.GameData.RedeemData = new System.Collections.Generic.List<GameData.RedeemItem>();
             }
             
             foreach (RS_RedeemItem item in fromjson.RedeemItems)
             {
                 var entry = new GameData.RedeemItem();
                 entry.Code = item.C;
                 entry.Amount = item.A;
                 entry.Ads = item.Ads;
                 // With clearList false, the entries are appended to whatever RedeemData already
                 // holds.
                 Singleton<GameManager>.Instance.GameData.RedeemData.Add(entry);
             }
         }
     }

     private void UpdateTimedSales(string data)
     {
         // Wrapped the same way as redeem codes; when no item is parsed, the current
         // TimedSaleItems list stays as it is.
         var fromjson = JsonUtility.FromJson<RS_TimedSales>("{\"TimedSaleItems\":[" + data + "]}");
         
         if(fromjson != null && fromjson.TimedSaleItems.Count > 0)
         {
             // The whole list is replaced before the loop, so each pass rebuilds it from the
             // remote data alone.
             Singleton<GameManager>.Instance.GameData.TimedSaleItems = new System.Collections.Generic.List<GameData.TimedSaleItem>();

             foreach (RS_TimedSaleItem item in fromjson.TimedSaleItems)
             {
                 // Enum.Parse throws for a name outside ShopItemType; a name inside the enum but
                 // missing from XMLshopItemsData goes to the warning branch instead.
                 var shopItemType = (GameData.ShopItemType) Enum.Parse(typeof(GameData.ShopItemType), item.ShopItemType);

                 if (Singleton<GameManager>.Instance.GameData.XMLshopItemsData.ContainsKey(shopItemType))
                 {
                     var entry = new GameData.TimedSaleItem();
                     entry.ShopItemType = shopItemType;
                     entry.MarketItemName = item.MarketItemName;
                     entry.CostNew = item.CostNew;
                     entry.StartTimestamp = item.StartTimestamp;
                     entry.EndTimestamp = item.EndTimestamp;
                     Singleton<GameManager>.Instance.GameData.TimedSaleItems.Add(entry);
                 }
                 else
                 {
                     Debug.LogWarning("ItemType="+item.ShopItemType+" not defined");
                 }
             }
         }
     }
}
