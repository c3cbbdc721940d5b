/*
 * A cell's place on the match-3 board: column x and row y, with y growing downwards. It is a value:
 * copying it and changing the copy leaves the original alone. Zero, (0,0), also stands for "no
 * position" where callers need one.
 */
using System;
using UnityEngine;

[Serializable]
public struct BoardPos
{
    public int x;
    public int y;

    public static readonly BoardPos Zero = new BoardPos(0, 0);

    public BoardPos(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    public float DistanceTo(BoardPos other)
    {
        int dx = other.x - x;
        int dy = other.y - y;
        return Mathf.Sqrt(dx * dx + dy * dy);
    }

    /// <summary>
    /// The position in board pixels, as Cell.GetScreenPosition gives it for a cell.
    /// </summary>
    public Vector2 ToVector2ScreenPos()
    {
        return new Vector2(x * MatchConsts.CELL_SIZE.x, y * MatchConsts.CELL_SIZE.y);
    }

    public static BoardPos operator +(BoardPos a, BoardPos b)
    {
        return new BoardPos(a.x + b.x, a.y + b.y);
    }

    public static BoardPos operator -(BoardPos a, BoardPos b)
    {
        return new BoardPos(a.x - b.x, a.y - b.y);
    }

    public static BoardPos operator *(BoardPos a, int k)
    {
        return new BoardPos(a.x * k, a.y * k);
    }

    public static BoardPos operator /(BoardPos a, int k)
    {
        return new BoardPos(a.x / k, a.y / k);
    }

    public static bool operator ==(BoardPos a, BoardPos b)
    {
        return a.x == b.x && a.y == b.y;
    }

    public static bool operator !=(BoardPos a, BoardPos b)
    {
        return !(a == b);
    }

    public override bool Equals(object obj)
    {
        return obj is BoardPos && this == (BoardPos)obj;
    }

    public override int GetHashCode()
    {
        return x * 10000 + y;
    }
}
