/*
 * Serializable progress record for one map point. The constructor creates the three index lists
 * empty, so a new record never starts with them null.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class MapPointData
{
	public string Id;

	public int Stars;

	public int State;

	public bool Badge;

	public bool AnimationShowed;

	public int MaxPoints;

	public List<int> DepletedResourceVeins;

	public List<int> OpenedTreasureChests;

	public List<int> DestroyedRocks;

	public MapPointData()
    {
		DepletedResourceVeins = new List<int>();
		OpenedTreasureChests = new List<int>();
		DestroyedRocks = new List<int>();
    }
}
