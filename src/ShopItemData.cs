/*
 * Serializable record of one shop pack: its id, gem amount, price and reduced price with a reduced
 * market item, display flags, resource amounts and refill values. It holds data only.
 */
using System;

[Serializable]
public class ShopItemData
{
    public GameData.ShopItemType Id; // Item ID
    public int Gem;
    public float Cost;
    public float ReducedPrice;
    public string ReducedMarketItem;
    public bool BestDeal; // Item flag
    public bool RemoveAds; // Item flag
    public bool MostPopular; // Item flag
    public int Wood; // Amount of wood
    public int Stone; // Amount of stone
    public int Gold; // Amount of gold
    public int RefillPowerup; // Amount of powerups
    public int RefillTimer;
}
