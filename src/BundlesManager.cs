/*
 * Loads the parts of the game that ship apart from the build, by bundle and asset name: each
 * minigame's view ("<Type>minigame"). There are no asset bundles here, so a bundle is the folder
 * Resources/Bundles/<bundle>/ and its assets are loaded with Resources; UnloadBundle forgets what
 * was loaded from a bundle (objects made from its assets stay).
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

public class BundlesManager : Singleton<BundlesManager>
{
    private const string BUNDLES_PATH = "Bundles/";

    private readonly Dictionary<string, Dictionary<string, Object>> _bundles = new Dictionary<string, Dictionary<string, Object>>();

    public Task<T> LoadAsset<T>(string bundleName, string assetName) where T : Object
    {
        Dictionary<string, Object> bundle;
        if (!_bundles.TryGetValue(bundleName, out bundle))
        {
            bundle = new Dictionary<string, Object>();
            _bundles[bundleName] = bundle;
        }

        Object asset;
        if (!bundle.TryGetValue(assetName, out asset))
        {
            asset = Resources.Load<T>(BUNDLES_PATH + bundleName + "/" + assetName);
            if (asset == null)
            {
                Debug.LogError("BundlesManager: no asset " + assetName + " in bundle " + bundleName);
            }
            else
            {
                bundle[assetName] = asset;
            }
        }
        return Task.FromResult(asset as T);
    }

    public void UnloadBundle(string bundleName)
    {
        _bundles.Remove(bundleName);
    }
}
