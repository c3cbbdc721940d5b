/*
 * Tables of where each collectible item type may appear. Each CollectibleItemData flags the
 * container kinds, and CollectibleItemsData indexes entries by type and keeps one list of types
 * per container.
 */
using System.Collections.Generic;

public class CollectibleItemData
{
	public GameData.ItemType ItemType;
	public bool InSilverTreasureChests = false;
	public bool InGoldTreasureChests = false;
	public bool InGroundTiles = false;
	public bool InRocks = false;
	public bool InCrates = false;
}

public class CollectibleItemsData
{
	public Dictionary<GameData.ItemType, CollectibleItemData> ItemsData;
	public List<GameData.ItemType> ItemsInSilverTreasureChest;
	public List<GameData.ItemType> ItemsInGoldTreasureChest;
	public List<GameData.ItemType> ItemsInGroundTiles;
	public List<GameData.ItemType> ItemsInRocks;
	public List<GameData.ItemType> ItemsInCrates;
	
	public CollectibleItemsData()
	{
		ItemsData = new Dictionary<GameData.ItemType, CollectibleItemData>();
		ItemsInSilverTreasureChest = new List<GameData.ItemType>();
		ItemsInGoldTreasureChest = new List<GameData.ItemType>();
		ItemsInGroundTiles = new List<GameData.ItemType>();
		ItemsInRocks = new List<GameData.ItemType>();
		ItemsInCrates = new List<GameData.ItemType>();
	}
	
	/// <summary>
	/// Stores the entry by type, replacing any earlier one, and appends its type to each list whose
	/// flag is set. Adding a type twice leaves the earlier list entries in place.
	/// </summary>
	public void AddItem(CollectibleItemData itemData)
	{
		ItemsData[itemData.ItemType] = itemData;
		if(itemData.InSilverTreasureChests) ItemsInSilverTreasureChest.Add(itemData.ItemType);
		if(itemData.InGoldTreasureChests) ItemsInGoldTreasureChest.Add(itemData.ItemType);
		if(itemData.InGroundTiles) ItemsInGroundTiles.Add(itemData.ItemType);
		if(itemData.InRocks) ItemsInRocks.Add(itemData.ItemType);
		if(itemData.InCrates) ItemsInCrates.Add(itemData.ItemType);
	}
}
