/*
 * Indexes the assets assigned in the inspector by name, so that other code can look them up
 * through GameManager. Awake registers this instance on GameManager and builds one dictionary per
 * array. Prefabs and sprites are keyed by their own names, and atlases by their atlas texture's
 * name. Each getter returns null when the name is absent; the sprite getters also log the missing
 * name. The dictionaries exist only after Awake, so lookups made earlier fail.
 */
using UnityEngine;
using System.Collections.Generic;

public class MatchPrefabsCache : MonoBehaviour {
    public GameObject[] Prefabs;
    public Sprite [] ItemsSprites;
    public Sprite[] ChipsSprites;
    public Sprite[] ObstacleSprites;
    public TiledAtlasScriptableObject[] Atlases;
    public Texture2D[] UnlockedObstaclesTextures;

    Dictionary<string, GameObject> _prefabs;
    Dictionary<string, TiledAtlasScriptableObject> _atlases;

    Dictionary<string, Sprite> _itemsSprites;
    Dictionary<string, Sprite> _chipsSprites;
    Dictionary<string, Sprite> _obstacleSprites;


	void Awake () {
        Singleton<GameManager>.Instance.PrefabsCache = this;

        _prefabs = new Dictionary<string, GameObject>();
        foreach( var pref in Prefabs) {
            // The indexer overwrites rather than throws, so when two entries share a name, the
            // later one in the array wins.
            _prefabs[pref.name] = pref;
        }

        _atlases = new Dictionary<string, TiledAtlasScriptableObject>();
        foreach (var atlas in Atlases) {
            // The key is the atlas texture's name, not the name of the atlas asset itself.
            _atlases[atlas.AtlasTexture.name] = atlas;
        }

        _chipsSprites = new Dictionary<string, Sprite>();
        foreach (var chipsprite in ChipsSprites) {
            _chipsSprites[chipsprite.name] = chipsprite;
        }

        _itemsSprites = new Dictionary<string, Sprite>();
        foreach (var itemsprite in ItemsSprites) {
            _itemsSprites[itemsprite.name] = itemsprite;
        }

        _obstacleSprites = new Dictionary<string, Sprite>();
        foreach (var obstacleSprites in ObstacleSprites) {
            _obstacleSprites[obstacleSprites.name] = obstacleSprites;
        }
    }   

    public GameObject GetPrefab(string name) {
        GameObject pref = null;        
        // On a miss, TryGetValue leaves pref null. A null name throws, as Dictionary does not
        // allow null keys.
        _prefabs.TryGetValue(name, out pref);
 
        return pref;
    }

    public TiledAtlasScriptableObject GetAtlas(string name) {
        TiledAtlasScriptableObject atlas = null;
        _atlases.TryGetValue(name, out atlas);

        return atlas;
    }

    public Sprite GetItemSprite(string spriteName) {
        Sprite sprite = null;
        _itemsSprites.TryGetValue(spriteName, out sprite);
        // A miss is only logged, so callers still receive null and must check it.
        if (sprite == null) {
            Debug.Log("Could not find item sprite = " + spriteName);
        }

        return sprite;
    }

    public Sprite GetChipSprite(string spriteName) {
        Sprite sprite = null;
        _chipsSprites.TryGetValue(spriteName, out sprite);
        if (sprite == null) {
            Debug.Log("Could not find chip sprite = " + spriteName);
        }

        return sprite;
    }

    public Sprite GetObstacleSprite(string spriteName) {
        Sprite sprite = null;
        _obstacleSprites.TryGetValue(spriteName, out sprite);
        if (sprite == null) {
            Debug.Log("Could not find obstacle sprite = " + spriteName);
        }

        return sprite;
    }
}
