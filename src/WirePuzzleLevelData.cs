/*
 * Wire puzzle level asset listing aim data and point data, plus line strings in the id:point point
 * form that WireLine.InitLine reads.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "WirePuzzleLevel_", menuName = "Minigames/WirePuzzleLevel", order = 3)]
public class WirePuzzleLevelData : ScriptableObject
{
    public List<WirePointData> Aims = new List<WirePointData>();
    public List<WirePointData> Points = new List<WirePointData>();
    public List<string> Lines;
}
