/*
 * Holds serializable wire-puzzle point data: an id, current X, Y, starting X, Y, and whether the
 * point is an aim, movable or immovable.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public struct WirePointData
{
    public int Id;
    public float X;
    public float Y;
    public float StartX;
    public float StartY;
    public EWirePointType PointType;
};

[System.Serializable]
public enum EWirePointType
{
    Aim = 0,
    Movable = 1,
    Immovable = 2
};
