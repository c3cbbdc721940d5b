/*
 * Castle level asset made from the Minigames/CastleLevel create menu, holding the level's rules
 * and the board positions of its slots.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "CastleLevel_", menuName = "Minigames/CastleLevel", order = 5)]
public class CastleLevelData : ScriptableObject
{
    public List<CastleRuleData> Rules = new List<CastleRuleData>();
    public List<minigames.BoardPos> Slots = new List<minigames.BoardPos>();
}
