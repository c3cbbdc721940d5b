/*
 * Part of the project's small replacement of the X-UniTMX library (see Map.cs): a tileset embedded
 * in a map. Tiles holds one Tile for every tile of the set, by its global id (firstgid + local
 * id), with the tile's properties and its sprite cut from the tileset's image. The image is loaded
 * through Resources, by its path relative to the map's folder.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace X_UniTMX
{
    public class TileSet
    {
        internal int FirstGID;
        private int _tileWidth;
        private int _tileHeight;

        public Dictionary<int, Tile> Tiles = new Dictionary<int, Tile>();

        internal TileSet(XmlNode node, string mapPath)
        {
            // A missing or non-numeric firstgid falls back to 1. Every key below is FirstGID plus
            // the local id, so a set with firstgid 5 and three tiles fills keys 5, 6 and 7.
            FirstGID = IntAttr(node, "firstgid", 1);
            _tileWidth = IntAttr(node, "tilewidth", 0);
            _tileHeight = IntAttr(node, "tileheight", 0);
            int spacing = IntAttr(node, "spacing", 0);
            int margin = IntAttr(node, "margin", 0);

            XmlNode image = node.SelectSingleNode("image");
            // With no image element, both sizes stay 0. The derived column count below then comes
            // out 0, so the sprite rects lose their image layout.
            int imageWidth = image != null ? IntAttr(image, "width", 0) : 0;
            int imageHeight = image != null ? IntAttr(image, "height", 0) : 0;
            // The set's name stands in until an image is found, and then the image's file name
            // replaces it. It is used only as the prefix of the sprite names.
            string imageName = Attr(node, "name");
            Texture2D texture = null;
            if (image != null)
            {
                string source = Attr(image, "source");
                imageName = System.IO.Path.GetFileNameWithoutExtension(source);
                texture = Resources.Load<Texture2D>(ResourcePath(mapPath, source));
            }

            int columns = IntAttr(node, "columns", 0);
            if (columns <= 0 && _tileWidth > 0)
            {
                // The formula adds one spacing because the last tile has none after it. For
                // example, a 100-pixel-wide image with margin 2, spacing 1 and 32-pixel tiles
                // gives (100 - 4 + 1) / 33 = 2 columns.
                columns = (imageWidth - 2 * margin + spacing) / (_tileWidth + spacing);
            }
            int count = IntAttr(node, "tilecount", 0);
            if (count <= 0 && columns > 0 && _tileHeight > 0)
            {
                count = columns * ((imageHeight - 2 * margin + spacing) / (_tileHeight + spacing));
            }

            Dictionary<int, XmlNode> described = new Dictionary<int, XmlNode>();
            foreach (XmlNode tile in node.SelectNodes("tile"))
            {
                int id = IntAttr(tile, "id", 0);
                described[id] = tile;
                // A described tile beyond the computed count enlarges it, so that tile still gets
                // an entry. With count 4 and a tile id of 6, count becomes 7, and ids 4 to 6 are
                // all created.
                if (id >= count)
                {
                    count = id + 1;
                }
            }

            for (int id = 0; id < count; id++)
            {
                XmlNode tileNode;
                PropertySet properties = described.TryGetValue(id, out tileNode) ? PropertySet.Read(tileNode) : new PropertySet();
                // With no known column count, every tile sits on row 0 at column id.
                int column = columns > 0 ? id % columns : id;
                int row = columns > 0 ? id / columns : 0;
                // Rect y counts up from the image's bottom, so rows are measured down from the
                // top. With height 100, margin 2, 32-pixel tiles and spacing 1, row 1 gets y = 100
                // - 2 - 64 - 1 = 33.
                Rect rect = new Rect(margin + column * (_tileWidth + spacing),
                                     imageHeight - margin - (row + 1) * _tileHeight - row * spacing,
                                     _tileWidth, _tileHeight);
                Sprite sprite = Sprite.Create(texture, rect, new Vector2(0.5f, 0.5f), 100f);
                sprite.name = imageName + "_" + id;
                Tiles[FirstGID + id] = new Tile(this, FirstGID + id, properties, sprite);
            }
        }

        /// <summary>
        /// A file path relative to the map's Resources folder, without its extension, as
        /// Resources.Load wants it ("../art/a.png" next to "Data/Levels" gives "Data/art/a").
        /// </summary>
        private static string ResourcePath(string mapPath, string source)
        {
            List<string> parts = new List<string>();
            string full = string.IsNullOrEmpty(mapPath) ? source : mapPath + "/" + source;
            foreach (string part in full.Replace('\\', '/').Split('/'))
            {
                // ".." removes the previous segment. With nothing left to remove it is ignored, so
                // the path never climbs above its first segment.
                if (part == "..")
                {
                    if (parts.Count > 0)
                    {
                        parts.RemoveAt(parts.Count - 1);
                    }
                }
                else if (part != "." && part != "")
                {
                    parts.Add(part);
                }
            }
            string path = string.Join("/", parts.ToArray());
            int dot = path.LastIndexOf('.');
            // The extension is cut only when the last dot follows the last slash. "Data/art/a.png"
            // gives "Data/art/a", while "Data/v.2/a" stays whole.
            return dot > path.LastIndexOf('/') ? path.Substring(0, dot) : path;
        }

        internal static string Attr(XmlNode node, string name)
        {
            XmlAttribute a = node.Attributes[name];
            return a != null ? a.Value : string.Empty;
        }

        internal static int IntAttr(XmlNode node, string name, int fallback)
        {
            int value;
            // A missing attribute reads as empty text, which fails the parse, so absent and
            // malformed values both yield the fallback.
            return int.TryParse(Attr(node, name), out value) ? value : fallback;
        }
    }
}
