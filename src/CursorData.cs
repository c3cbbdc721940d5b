/*
 * Holds a cursor texture, mode and hot spot, matching the three arguments of Unity's
 * Cursor.SetCursor.
 */
using UnityEngine;
using Random = System.Random;

public struct CursorData
{
    public Texture2D Texture;
    public CursorMode CursorMode;
    public Vector2 HotSpot;
}
