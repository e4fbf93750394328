using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Finds project assets in GUIController.ProjectAssetBundle. The scene holds one, whose
/// coroutines run the look-ups.
/// </summary>
public class AssetManager : MonoBehaviour
{
    public static AssetManager Instance;

    private AssetManager()
    {
        Instance = this;
    }

    /// <summary>
    /// Hands the asset named assetId to callback, or null when the bundle or the asset is missing.
    /// </summary>
    public static IEnumerator GetObjectInfo(string assetId, Action<CObjectInfo> callback)
    {
        var bundle = GUIController.ProjectAssetBundle;
        UnityEngine.Object asset = bundle ? bundle.LoadAsset(assetId) : null;

        callback(asset ? new CObjectInfo { _object = asset } : null);
        yield break;
    }
}
