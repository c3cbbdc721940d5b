/*
 * Serializable per-booster settings: the type, the gem price, the capacity, and whether the
 * booster attaches a cursor icon or runs without a click.
 */
using System;

[Serializable]
public class PowerUpData
{
	public GameData.PowerUpType Type;
	public bool AttachIconToCursor;
	public int GemsCosts;
	public int Capacity;
	public bool RunWithoutClick;

	public PowerUpData()
	{
		Type = GameData.PowerUpType.None;
		AttachIconToCursor = false;
		GemsCosts = 0;
		Capacity = 0;
		RunWithoutClick = false;
	}
}
