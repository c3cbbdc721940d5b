/*
 * Move water (watermill) level asset. The board's hexes are numbered in the order of the solved
 * picture, so hex n belongs in slot n. Layout gives the hex that starts in each slot (an order of
 * all the hexes), Path the hexes the water runs through from the source to the mill (the others
 * are blank), Locked the hexes that can't be moved (they start in their own slots).
 */
using System.Collections.Generic;
using UnityEngine;

namespace minigames
{
    [CreateAssetMenu(fileName = "MoveWaterLevel_", menuName = "Minigames/MoveWaterLevel", order = 7)]
    public class MoveWaterLevelData : ScriptableObject
    {
        public List<int> Layout = new List<int>();
        public List<int> Path = new List<int>();
        public List<int> Locked = new List<int>();
    }
}
