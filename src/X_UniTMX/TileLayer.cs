/*
 * Part of the project's small replacement of the X-UniTMX library (see Map.cs): a tile layer of a
 * map, with its properties and its tiles. A layer's name may end in a number after a space
 * ("New 2", "Obstacle 11"): NameWithoutIndex is the name before it and Index the number (0 when
 * the name has none). The layer data is CSV; the flip bits of a tile's id are kept on the placed
 * tile.
 */
using System.Collections.Generic;
using System.Xml;

namespace X_UniTMX
{
    public class TileLayer
    {
        private const uint FLIPPED_HORIZONTALLY = 0x80000000;
        private const uint FLIPPED_VERTICALLY = 0x40000000;
        private const uint FLIPPED_DIAGONALLY = 0x20000000;

        private readonly PropertySet _properties;

        internal string Name;
        public string NameWithoutIndex;
        public int Index;
        public Map BaseMap;
        public TileGrid Tiles;

        internal TileLayer(XmlNode node, Map map)
        {
            BaseMap = map;
            Name = TileSet.Attr(node, "name");
            NameWithoutIndex = Name;
            Index = 0;
            int space = Name.LastIndexOf(' ');
            int number;
            if (space > 0 && int.TryParse(Name.Substring(space + 1), out number))
            {
                NameWithoutIndex = Name.Substring(0, space);
                Index = number;
            }
            _properties = PropertySet.Read(node);

            int width = TileSet.IntAttr(node, "width", map.Width);
            int height = TileSet.IntAttr(node, "height", map.Height);
            Tiles = new TileGrid(width, height);

            List<uint> ids = ReadData(node.SelectSingleNode("data"));
            for (int i = 0; i < ids.Count && i < width * height; i++)
            {
                uint id = ids[i];
                int gid = (int)(id & ~(FLIPPED_HORIZONTALLY | FLIPPED_VERTICALLY | FLIPPED_DIAGONALLY));
                if (gid == 0)
                {
                    continue;
                }
                Tile tile = map.GetTileByGID(gid);
                if (tile != null)
                {
                    Tiles[i % width, i / width] = tile.Place((id & FLIPPED_HORIZONTALLY) != 0, (id & FLIPPED_VERTICALLY) != 0);
                }
            }
        }

        private static List<uint> ReadData(XmlNode data)
        {
            List<uint> ids = new List<uint>();
            if (data == null)
            {
                return ids;
            }
            string encoding = TileSet.Attr(data, "encoding");
            if (encoding == "csv")
            {
                foreach (string part in data.InnerText.Split(','))
                {
                    string s = part.Trim();
                    if (s.Length > 0)
                    {
                        ids.Add(uint.Parse(s));
                    }
                }
            }
            return ids;
        }

        public string GetPropertyAsString(string name)
        {
            return _properties.GetPropertyAsString(name);
        }

        public int GetPropertyAsInt(string name)
        {
            return _properties.GetPropertyAsInt(name);
        }
    }
}
