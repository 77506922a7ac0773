using UnityEngine;
using System.IO;

// An asset catalog being fetched (server) or read (local) by its coroutines.
public class AssetCatalog : MonoBehaviour
{
}

public static class GameAssetConfig
{
    public static AssetCatalog CatalogInServer;
    public static AssetCatalog CatalogInLocal;

    // Downloaded asset bundles.
    public static string assetBundleRoot
    {
        get { return Path.Combine(Application.persistentDataPath, "AssetBundles"); }
    }
}
