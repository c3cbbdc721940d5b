// Stand-in for UnityEngine.LayerMask (plain headless engine replacement): the layer names (Unity's
// built-in ones).
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly string[] _names = new string[32];

        static LayerMask()
        {
            _names[0] = "Default"; _names[1] = "TransparentFX"; _names[2] = "Ignore Raycast"; _names[4] = "Water"; _names[5] = "UI";
        }

        /// <summary>The layer's index, or -1 when no layer has that name.</summary>
        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < 32; i++) if (_names[i] != null && _names[i] == layerName) return i;
            return -1;
        }
    }
}
