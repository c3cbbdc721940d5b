/*
 * Serializable upgrade description. An item has an Id, an IsUpgrade flag that defaults to true,
 * and two lists of sprite elements, each naming a sprite, its atlas, a position and a layer.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class UpgradeElementData
{
	public string Name;

	public string Atlas;

	public float X;

	public float Y;

	public float Layer;
}
[Serializable]
public class UpgradeItemData
{
	public bool IsUpgrade = true;

	public string Id = "";

	public List<UpgradeElementData> DSprites = new List<UpgradeElementData>();

	public List<UpgradeElementData> USprites = new List<UpgradeElementData>();
}
