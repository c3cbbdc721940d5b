/*
 * Lockpicking level asset: one entry a row of the 7-row field, 1 where the row has a spring (a
 * tumbler) to trip by emptying the row, 0 where it has none.
 */
using System.Collections.Generic;
using UnityEngine;

namespace minigames
{
    [CreateAssetMenu(fileName = "LockpickingLevel_", menuName = "Minigames/LockpickingLevel", order = 2)]
    public class LockpickingLevelData : ScriptableObject
    {
        public List<int> Springs = new List<int>();
    }
}
