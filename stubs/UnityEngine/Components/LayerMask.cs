// Stand-in for UnityEngine.LayerMask (plain headless engine replacement): a bit mask of layers, and
// the project's layer names (Unity's built-in ones; the host adds the project's own with
// LayerMask.DefineLayer, as the Tags and Layers settings would).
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

        /// <summary>Host-facing: names a user layer (index 0..31), as the project's layer list does.</summary>
        public static void DefineLayer(int layer, string name)
        {
            if (layer >= 0 && layer < 32) _names[layer] = string.IsNullOrEmpty(name) ? null : name;
        }

        int m_Mask;

        public int value { get => m_Mask; set => m_Mask = value; }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        /// <summary>The layer's index, or -1 when no layer has that name.</summary>
        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < 32; i++) if (_names[i] != null && _names[i] == layerName) return i;
            return -1;
        }

        public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? _names[layer] ?? "" : "";

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            if (layerNames != null)
                foreach (var n in layerNames) { int l = NameToLayer(n); if (l != -1) mask |= 1 << l; }
            return mask;
        }
    }
}
