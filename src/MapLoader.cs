/*
 * Builds a tile map under this object from TMX text through X_UniTMX. The old children and mesh
 * are removed first, the text is handed to a new Map, and the loaded map is stored in TiledMap and
 * passed to the latest caller's callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using X_UniTMX;
using System;

public class MapLoader : MonoBehaviour {
    public string MapsPath = "Data/Levels";
    public string LevelName = "";
    public Material defaultMaterial;
    public Material shiningMaterial;
    public int sortingOrder;
    public Action<X_UniTMX.Map> OnMapFinishedLoading;

    /// <summary>
    /// A reference to the tiled map created by the importer.
    /// </summary>
    public Map TiledMap { get; private set; }

    // Use this for initialization
    void Start() {

    }

    //unloads current loaded map
    private void UnloadCurrentMap() {
        List<GameObject> choldrenList = new List<GameObject>();

        foreach (Transform child in transform) {
            choldrenList.Add(child.gameObject);
        }

        //destroy all childGO
        choldrenList.ForEach(child => Destroy(child));
        choldrenList.Clear();

        //cleanup the mesh
        MeshFilter mesh = GetComponent<MeshFilter>();
        if (mesh) {
            Destroy(mesh);
        }

        // Destroy takes effect only at the end of the frame, so detaching is what clears the old
        // objects out of the hierarchy before the new map adds its own.
        gameObject.transform.DetachChildren();
    }

    //load the map
    public void TestLoadMap(Action<Map> onMapFinishedLoading) {
        StartCoroutine(TestLoadMapCo(onMapFinishedLoading));
    }

    /// <summary>
    /// Reads a fixed local file instead of a resource and loads it under the name "Test level".
    /// </summary>
    IEnumerator TestLoadMapCo(Action<Map> onMapFinishedLoading) {
        OnMapFinishedLoading = onMapFinishedLoading;
        string tempData;
        string filePath = "file://d://testlevel.tmx";
        WWW www = new WWW(filePath);
        yield return www; //read the file.
        tempData = www.text;
        www.Dispose();
        UnloadCurrentMap();

        new Map("Test level", tempData, MapsPath, gameObject, defaultMaterial, shiningMaterial, sortingOrder, true, OnMapLoaded);
    }

    public void LoadMap(string levelName, Action<Map> onMapFinishedLoading) {
        OnMapFinishedLoading = onMapFinishedLoading;
        LevelName = levelName;

        // The level text is loaded from Resources at MapsPath plus "/" plus the level name; a
        // missing asset gives null here.
        TextAsset tileMapData = Resources.Load<TextAsset>(MapsPath + "/" + levelName);
        if (tileMapData == null) {
            return;
        }
        UnloadCurrentMap();

        new Map(tileMapData.name, tileMapData.text, MapsPath, gameObject, defaultMaterial, shiningMaterial, sortingOrder, true, OnMapLoaded);
    }

    /// <summary>
    /// The callback field is overwritten by each load call, so only the latest caller is notified.
    /// </summary>
    private void OnMapLoaded(Map map) {
        TiledMap = map;
        if (OnMapFinishedLoading != null) {
            OnMapFinishedLoading(map);
        }
    }

}
