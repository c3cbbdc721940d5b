/*
 * Holds a serializable grid slot at integer X, Y with a Checked flag.
 */
using UnityEngine;

[System.Serializable]
public struct InvisiblePaintingSlotData
{
    public int X;
    public int Y;
    public bool Checked;
}
