/*
 * A rectangle of board cells given by its two corners, both included: Min is the top-left cell and
 * Max the bottom-right one. A board's active rect, a Vector4 of (min x, min y, max x, max y),
 * converts to it.
 */
using System;
using UnityEngine;

[Serializable]
public struct BoardRect
{
    public BoardPos Min;
    public BoardPos Max;

    public static implicit operator BoardRect(Vector4 rect)
    {
        BoardRect r;
        r.Min = new BoardPos((int)rect.x, (int)rect.y);
        r.Max = new BoardPos((int)rect.z, (int)rect.w);
        return r;
    }
}
