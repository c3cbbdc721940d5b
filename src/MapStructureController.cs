/*
 * Serializable map layout types, gathered in MapData. Items and backs are added through MapData's
 * add methods. PrepareConnections then builds a graph from each item's PrevId, so it must run
 * after every item is added.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class MapItemData
{
	public string PrevId;

	public string Id;

	public string Level;

	public string Type;

	public float X;

	public float Y;

	public int Stars;

	public int State;

	public float Dz;

	public bool AnimationShowed;
}
[Serializable]
public class MapBackData
{
	public string Name;

	public float X;

	public float Y;
}
[Serializable]
public class MapZoneData
{
	public string Id;

	public int PointA;

	public int PointB;

	public int GateA;

	public int GateB;
}
[Serializable]
public class MapLevelsBackData
{
	public string Id;

	public int PointA;

	public int PointB;

	public string BackId;
}
[Serializable]
public class FakePointsData
{
	public int Top;

	public List<float> Percentages;
}
[Serializable]
public class MapBoatData
{
	public string BoatName;

	public int Dir;

	public float Dx;

	public float Dy;
}
[Serializable]
public class MapData
{
	public List<MapItemData> Items = new List<MapItemData>();

	public List<MapBackData> Backs = new List<MapBackData>();

	public Dictionary<string, List<string>> Connections = new Dictionary<string, List<string>>();

	public List<MapZoneData> Zones = new List<MapZoneData>();

	public List<MapLevelsBackData> BacksData = new List<MapLevelsBackData>();

	public float Width;

	public float Height;

	public float StartX;

	public float StartY;

	public void AddItemData(MapItemData itemData)
	{
		Items.Add(itemData);
	}

	public void AddBackData(MapBackData backData)
	{
		Backs.Add(backData);
	}

	/// <summary>
	/// Builds Connections as a map from a predecessor Id to the Ids that follow it: if B has PrevId
	/// "A", then Connections["A"] gets "B". An empty PrevId marks an item with no predecessor. A
	/// PrevId that names no item throws KeyNotFoundException, and a null one throws
	/// ArgumentNullException.
	/// </summary>
	public void PrepareConnections()
	{
		for (int i = 0; i < Items.Count; i++)
		{
			// All the lists are created first, so the second pass can append in any item order.
			// Running this again resets them.
			Connections[Items[i].Id] = new List<string>();
		}
		for (int j = 0; j < Items.Count; j++)
		{
			MapItemData mapItemData = Items[j];
			if (mapItemData.PrevId != "")
			{
				Connections[mapItemData.PrevId].Add(mapItemData.Id);
			}
		}
	}
}
