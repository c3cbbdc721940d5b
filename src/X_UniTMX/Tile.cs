/*
 * Part of the project's small replacement of the X-UniTMX library (see Map.cs): one tile. The
 * tiles of a TileSet describe the set; a layer's tiles are placed copies that share the set
 * tile's properties and sprite, and, on a map built into the scene, carry the sprite object made
 * for them (TileGameObject).
 */
using UnityEngine;

namespace X_UniTMX
{
    public class Tile
    {
        private readonly PropertySet _properties;

        /// <summary>
        /// The global id of the tile in the map (firstgid of its set + its id in the set).
        /// </summary>
        public int OriginalID;
        public TileSet TileSet;
        public Sprite TileSprite;
        public GameObject TileGameObject;
        internal bool FlippedHorizontally;
        internal bool FlippedVertically;

        internal Tile(TileSet tileSet, int originalID, PropertySet properties, Sprite sprite)
        {
            TileSet = tileSet;
            OriginalID = originalID;
            _properties = properties;
            TileSprite = sprite;
        }

        /// <summary>
        /// A copy of this tile for one place of a layer.
        /// </summary>
        internal Tile Place(bool flippedHorizontally, bool flippedVertically)
        {
            Tile placed = new Tile(TileSet, OriginalID, _properties, TileSprite);
            placed.FlippedHorizontally = flippedHorizontally;
            placed.FlippedVertically = flippedVertically;
            return placed;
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
    }
}
