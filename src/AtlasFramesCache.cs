/*
 * Keeps the sprite frames of the board's atlases loaded, so a level does not load them tile by tile
 * while it is built. Each atlas (a Resources path) is loaded once.
 */
using System.Collections.Generic;
using UnityEngine;

public class AtlasFramesCache
{
    private readonly Dictionary<string, Sprite[]> _frames = new Dictionary<string, Sprite[]>();

    public void PreloadAtlasFrames(string atlasPath)
    {
        if (!_frames.ContainsKey(atlasPath))
        {
            _frames[atlasPath] = Resources.LoadAll<Sprite>(atlasPath);
        }
    }
}
