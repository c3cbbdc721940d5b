/*
 * The project's copy of the X-UniTMX library is this small replacement of it: a reader of Tiled's
 * TMX maps (orthogonal, with embedded tilesets), in Map, TileLayer, Tile, TileSet, TileGrid and
 * PropertySet.
 *
 * A Map reads the map's size and properties, its tilesets and its tile layers (in file order).
 * Built into the scene (the constructor with a parent), it also makes the match-3 board's cells:
 * one copy of the Cell view (CELL_VIEW) a board place, named "Cell_x_y" under the map's object, at
 * (x, -(y + 1)) tile sizes (100 pixels a unit), set up with Cell.Initialize. Then, layer after
 * layer, each tile gets a sprite object named after its layer under its cell, and is handed to
 * Cell.OnAddTileToCell. The data-only constructor reads without making objects. Either way the
 * callback gets the map when it is ready.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace X_UniTMX
{
    public class Map
    {
        private const string CELL_VIEW = "Prefabs/Match3/Board/Cell";

        private PropertySet _properties;
        private readonly List<TileSet> _tileSets = new List<TileSet>();
        private Cell[,] _cells;

        private string _name;
        private string _mapPath;
        private int _tileWidth;
        private int _tileHeight;
        private Material _defaultMaterial;
        private int _sortingOrder;

        public int Width;
        public int Height;
        public List<TileLayer> Layers = new List<TileLayer>();
        public GameObject MapObject;
        public Material ShiningMaterial;

        /// <summary>
        /// Reads the map and builds it under parent; makeUnique is kept for the library's callers
        /// (every map made here has its own objects).
        /// </summary>
        public Map(string name, string text, string mapPath, GameObject parent, Material defaultMaterial, Material shiningMaterial,
                   int sortingOrder, bool makeUnique, Action<Map> onLoaded)
        {
            _name = name;
            _mapPath = mapPath;
            _defaultMaterial = defaultMaterial;
            ShiningMaterial = shiningMaterial;
            _sortingOrder = sortingOrder;
            Read(text);
            Build(parent);
            if (onLoaded != null)
            {
                onLoaded(this);
            }
        }

        /// <summary>
        /// Reads the map's data only: no objects, and GetCell gives null.
        /// </summary>
        public Map(string name, string text, bool makeUnique, Action<Map> onLoaded)
        {
            _name = name;
            _mapPath = string.Empty;
            Read(text);
            if (onLoaded != null)
            {
                onLoaded(this);
            }
        }

        private void Read(string text)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(text);
            XmlNode map = document.SelectSingleNode("map");
            Width = TileSet.IntAttr(map, "width", 0);
            Height = TileSet.IntAttr(map, "height", 0);
            _tileWidth = TileSet.IntAttr(map, "tilewidth", 0);
            _tileHeight = TileSet.IntAttr(map, "tileheight", 0);
            _properties = PropertySet.Read(map);

            foreach (XmlNode node in map.SelectNodes("tileset"))
            {
                _tileSets.Add(new TileSet(node, _mapPath));
            }
            foreach (XmlNode node in map.SelectNodes("layer"))
            {
                Layers.Add(new TileLayer(node, this));
            }
        }

        internal Tile GetTileByGID(int gid)
        {
            for (int i = _tileSets.Count - 1; i >= 0; i--)
            {
                Tile tile;
                if (gid >= _tileSets[i].FirstGID && _tileSets[i].Tiles.TryGetValue(gid, out tile))
                {
                    return tile;
                }
            }
            return null;
        }

        private void Build(GameObject parent)
        {
            MapObject = new GameObject(_name);
            if (parent != null)
            {
                MapObject.transform.SetParent(parent.transform, false);
            }

            float cellWidth = _tileWidth / 100f;
            float cellHeight = _tileHeight / 100f;
            _cells = new Cell[Width, Height];
            GameObject cellView = Resources.Load<GameObject>(CELL_VIEW);
            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    GameObject cellObject = UnityEngine.Object.Instantiate(cellView, MapObject.transform, false);
                    cellObject.name = "Cell_" + x + "_" + y;
                    cellObject.transform.localPosition = new Vector3(x * cellWidth, -(y + 1) * cellHeight, 0f);
                    Cell cell = cellObject.GetComponent<Cell>();
                    cell.Initialize(new BoardPos(x, y));
                    _cells[x, y] = cell;
                }
            }

            for (int i = 0; i < Layers.Count; i++)
            {
                TileLayer layer = Layers[i];
                for (int y = 0; y < layer.Tiles.Height && y < Height; y++)
                {
                    for (int x = 0; x < layer.Tiles.Width && x < Width; x++)
                    {
                        Tile tile = layer.Tiles[x, y];
                        if (tile != null)
                        {
                            tile.TileGameObject = MakeTileObject(tile, layer, i, _cells[x, y]);
                            _cells[x, y].OnAddTileToCell(tile, layer);
                        }
                    }
                }
            }
        }

        private GameObject MakeTileObject(Tile tile, TileLayer layer, int layerOrder, Cell cell)
        {
            GameObject tileObject = new GameObject(layer.Name);
            tileObject.transform.SetParent(cell.transform, false);
            tileObject.transform.localScale = new Vector3(tile.FlippedHorizontally ? -1f : 1f, tile.FlippedVertically ? -1f : 1f, 1f);
            SpriteRenderer spriteRenderer = tileObject.AddComponent<SpriteRenderer>();
            spriteRenderer.sprite = tile.TileSprite;
            spriteRenderer.sortingOrder = _sortingOrder + layerOrder;
            if (_defaultMaterial != null)
            {
                spriteRenderer.sharedMaterial = _defaultMaterial;
            }
            return tileObject;
        }

        public bool HasProperty(string name)
        {
            return _properties.HasProperty(name);
        }

        public string GetPropertyAsString(string name)
        {
            return _properties.GetPropertyAsString(name);
        }

        public int GetPropertyAsInt(string name)
        {
            return _properties.GetPropertyAsInt(name);
        }

        /// <summary>
        /// The cell at a board place, or null outside the board (or on a data-only map).
        /// </summary>
        public Cell GetCell(int x, int y)
        {
            if (_cells == null || x < 0 || y < 0 || x >= Width || y >= Height)
            {
                return null;
            }
            return _cells[x, y];
        }

        public Cell GetCell(BoardPos pos)
        {
            return GetCell(pos.x, pos.y);
        }

        public void TryUninitCell(int x, int y)
        {
            Cell cell = GetCell(x, y);
            if (cell != null)
            {
                cell.UnInit();
            }
        }
    }
}
