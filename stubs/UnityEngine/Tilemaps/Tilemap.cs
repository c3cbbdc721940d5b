// Stand-in for UnityEngine.Grid, GridLayout and UnityEngine.Tilemaps (Tilemap, TileBase)
// (plain headless engine replacement): nothing is drawn; a tilemap keeps its tiles by cell, and
// converts between cells and world positions through its Grid (the Grid on itself or a parent:
// cell size, gap, rectangle or isometric layout) and its own transform.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class GridLayout : Behaviour
    {
        public enum CellLayout { Rectangle = 0, Hexagon = 1, Isometric = 2, IsometricZAsY = 3 }

        public Vector3 cellSize => CellSizeValue;
        public Vector3 cellGap => CellGapValue;
        public CellLayout cellLayout => CellLayoutValue;
        internal virtual Vector3 CellSizeValue => Vector3.one;
        internal virtual Vector3 CellGapValue => Vector3.zero;
        internal virtual CellLayout CellLayoutValue => CellLayout.Rectangle;

        public Vector3 LocalToCellInterpolated(Vector3 local)
        {
            Vector3 s = cellSize, g = cellGap;
            if (cellLayout == CellLayout.Isometric || cellLayout == CellLayout.IsometricZAsY)
            {
                float a = s.x != 0 ? local.x / (s.x * 0.5f) : 0f, b = s.y != 0 ? local.y / (s.y * 0.5f) : 0f;
                return new Vector3((a + b) * 0.5f, (b - a) * 0.5f, cellLayout == CellLayout.Isometric && s.z != 0 ? local.z / s.z : 0f);
            }
            return new Vector3(Div(local.x, s.x + g.x), Div(local.y, s.y + g.y), Div(local.z, s.z + g.z));
        }
        public Vector3Int LocalToCell(Vector3 local)
        {
            var c = LocalToCellInterpolated(local);
            return new Vector3Int(Mathf.FloorToInt(c.x + 1e-5f), Mathf.FloorToInt(c.y + 1e-5f), Mathf.FloorToInt(c.z + 1e-5f));
        }
        public Vector3Int WorldToCell(Vector3 world) => LocalToCell(WorldToLocal(world));
        public Vector3 WorldToLocal(Vector3 world) => transform != null ? transform.InverseTransformPoint(world) : world;

        static float Div(float a, float b) => b != 0 ? a / b : 0f;
    }

    public class Grid : GridLayout
    {
        [SerializeField] Vector3 m_CellSize = Vector3.one;
        [SerializeField] Vector3 m_CellGap = Vector3.zero;
        [SerializeField] CellLayout m_CellLayout = CellLayout.Rectangle;

        internal override Vector3 CellSizeValue => m_CellSize;
        internal override Vector3 CellGapValue => m_CellGap;
        internal override CellLayout CellLayoutValue => m_CellLayout;
    }
}

namespace UnityEngine.Tilemaps
{
    public abstract class TileBase : ScriptableObject
    {
    }

    public class Tilemap : GridLayout
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] List<Vector3Int> m_Cells = new List<Vector3Int>();
        [SerializeField] List<TileBase> m_CellTiles = new List<TileBase>();
        [NonSerialized] Dictionary<Vector3Int, TileBase> _tiles;

        public Color color { get => m_Color; set => m_Color = value; }

        /// <summary>The Grid this tilemap lies on: the one on its own object or its nearest parent.</summary>
        public GridLayout layoutGrid => gameObject != null ? (GridLayout)gameObject.GetComponentInParent<Grid>(true) : null;
        internal override Vector3 CellSizeValue => layoutGrid != null ? layoutGrid.cellSize : Vector3.one;
        internal override Vector3 CellGapValue => layoutGrid != null ? layoutGrid.cellGap : Vector3.zero;
        internal override CellLayout CellLayoutValue => layoutGrid != null ? layoutGrid.cellLayout : CellLayout.Rectangle;

        // The tiles are serialized as two parallel lists (so Instantiate copies them); the
        // dictionary is a lookup rebuilt from them.
        Dictionary<Vector3Int, TileBase> Tiles
        {
            get
            {
                if (_tiles == null)
                {
                    _tiles = new Dictionary<Vector3Int, TileBase>();
                    for (int i = 0; i < m_Cells.Count && i < m_CellTiles.Count; i++) if (m_CellTiles[i] != null) _tiles[m_Cells[i]] = m_CellTiles[i];
                }
                return _tiles;
            }
        }

        public TileBase GetTile(Vector3Int position) => Tiles.TryGetValue(position, out var t) && t != null ? t : null;
    }
}
