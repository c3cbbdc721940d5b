/*
 * A tile atlas asset: the texture the Tiled tilesets of the levels are cut from. MatchPrefabsCache
 * keeps the atlases by their texture's name.
 */
using UnityEngine;

public class TiledAtlasScriptableObject : ScriptableObject
{
    public Texture2D AtlasTexture;
}
