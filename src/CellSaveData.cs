/*
 * One cell of a saved level, as Cell.Save writes it and Cell.Load reads it. The seven yes/no
 * flags are kept packed in one string, SV, a character each (Consts.TRUE or Consts.FALSE) in the
 * order Visible, ContainsUnderBlockerTile, Locked, Enabled, ContainsObstacleArt,
 * VisibleOnMiniMap, GlowEffect; SetSV sets them all at once.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class CellSaveData
{
    private const int FLAGS_COUNT = 7;

    public string SV = new string(Consts.FALSE, FLAGS_COUNT);

    public CellType CellType;
    public TileType TileType;
    public TileType UnderBlockerTileType;
    public int Obstacleid;
    public int AreaIndex;
    public int ChipType;
    public int Chain;
    public int Ice;
    public GameData.ItemType HiddenItem;
    public BoardPos BoardPos;
    public List<BoardPos> HighlightedCells = new List<BoardPos>();

    public bool Visible { get { return GetFlag(0); } set { SetFlag(0, value); } }
    public bool ContainsUnderBlockerTile { get { return GetFlag(1); } set { SetFlag(1, value); } }
    public bool Locked { get { return GetFlag(2); } set { SetFlag(2, value); } }
    public bool Enabled { get { return GetFlag(3); } set { SetFlag(3, value); } }
    public bool ContainsObstacleArt { get { return GetFlag(4); } set { SetFlag(4, value); } }
    public bool VisibleOnMiniMap { get { return GetFlag(5); } set { SetFlag(5, value); } }
    public bool GlowEffect { get { return GetFlag(6); } set { SetFlag(6, value); } }

    public void SetSV(string sv)
    {
        SV = sv;
    }

    private bool GetFlag(int index)
    {
        return SV != null && index < SV.Length && SV[index] == Consts.TRUE;
    }

    private void SetFlag(int index, bool value)
    {
        char[] flags = (SV ?? string.Empty).PadRight(FLAGS_COUNT, Consts.FALSE).ToCharArray();
        flags[index] = value ? Consts.TRUE : Consts.FALSE;
        SV = new string(flags);
    }
}
