/*
 * Holds a serializable light-cave object, a mirror or crystal, at integer X, Y with a current
 * Direction and a DirectionStart.
 */
using UnityEngine;

namespace minigames
{
    [System.Serializable]
    public enum ECaveObjectType
    {
        Mirror = 0,
        Crystal = 1
    };

    [System.Serializable]
    public struct LightCaveObjectData
    {
        public ECaveObjectType ObjectType;
        public int X;
        public int Y;
        public int Direction;
        public int DirectionStart;
    };

}
