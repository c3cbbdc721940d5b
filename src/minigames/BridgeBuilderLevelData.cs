/*
 * Bridge builder level asset: one entry a column of the 17-column bridge, true where that
 * column's planks start missing.
 */
using UnityEngine;

namespace minigames
{
    [CreateAssetMenu(fileName = "BridgeBuilderLevel_", menuName = "Minigames/BridgeBuilderLevel", order = 6)]
    public class BridgeBuilderLevelData : ScriptableObject
    {
        public bool[] boardPanels = new bool[17];
    }
}
