/*
 * Caches downloaded asset bundles in a static dictionary keyed by file name plus version, so each
 * key holds at most one loaded bundle until it is unloaded. DownloadAssetBundle is a coroutine
 * that fetches the URL, reports how much the download has grown to the message box, and stores the
 * bundle. GetAssetBundle then returns that bundle, or null when the key was never stored. Unload
 * and UnloadAllObjects unload bundles and drop their keys, so a later download of the same key
 * fetches it again.
 */
using UnityEngine;
using System.Collections;

using System;
using System.Collections.Generic;
using System.IO;





public static class AssetBundleManager {
	/// <summary>
	/// Pairs a bundle with the URL and version it was downloaded from; assetBundle is set only
	/// after the download succeeds.
	/// </summary>
	private class AssetBundleRef {
		public string url;
		public int version;
		public AssetBundle assetBundle;
		
		public AssetBundleRef(string urlIn, int versionIn) {
			url = urlIn;
			version = versionIn;
		}
	};
	private static Dictionary<string, AssetBundleRef> dictAssetBundleRef;

	
	static AssetBundleManager() {
		dictAssetBundleRef = new Dictionary<string, AssetBundleRef>();
	}

	public static AssetBundle GetAssetBundle(string url, int version) {
		string keyName = MakeKey(url, version);
		AssetBundleRef abRef;
		if (dictAssetBundleRef.TryGetValue(keyName, out abRef) == true) {
			return abRef.assetBundle;
		}
		else {
			return null;
		}
	}

	private static string MakeKey(string url, int version) {
		string key = url;
		key = key.Replace("file:///", string.Empty);
		key = key.Replace("file://", string.Empty);
		return Path.GetFileName(key) + version;
	}


    private static float progress = 0.0f;
    private static float curprog = 0.0f;

//Load a fresh copy of an Asset bundle
	public static IEnumerator DownloadAssetBundle(string url, int version) {
		string keyName = MakeKey(url, version);
		// A key that is already cached ends the coroutine at once without downloading again.
		if (dictAssetBundleRef.ContainsKey(keyName)) {
			yield break;
		}
	
		using (WWW www = new WWW(url)) {
			
			progress = 0.0f;
			while (!www.isDone){
				// Download progress is divided by 2.5, and only its growth since the last poll is
				// added, so a finished download adds at most 0.4 to the message box progress.
				curprog = www.progress / 2.5f;
				MsgBoxController.Instance.AddProgressValue(curprog - progress);
				progress = curprog;
				yield return new WaitForSeconds(0.1f);
			}
			
			if (www.error != null){
				// Throwing here leaves nothing cached for the key, so a later call downloads it
				// again.
				throw new Exception(www.error);
			}
			
			foreach (KeyValuePair<String, String> kvp in www.responseHeaders) {
				Debug.Log("key = " + kvp.Key + "value = " + kvp.Value);
			}
			
			AssetBundleRef abRef = new AssetBundleRef(url, version);
			abRef.assetBundle = www.assetBundle;
 		    dictAssetBundleRef.Add(keyName, abRef);			
		}
	}

    public static void Unload(string url, int version, bool allObjects) {
		AssetBundleRef abRef;
		string keyName = MakeKey(url, version);
		if (dictAssetBundleRef.TryGetValue(keyName, out abRef) == true) {
            abRef.assetBundle.Unload(allObjects);
            abRef.assetBundle = null;
            dictAssetBundleRef.Remove(keyName);
		}
	}
	
	public static void UnloadAllObjects(bool allObjects) {

		// With false, nothing is unloaded or removed.
		if (allObjects == true )
		{
			
			
		 	// You can't modify a collection while enumerating it
			ArrayList keysToUnload = new ArrayList();
		    Dictionary<string, AssetBundleRef>.KeyCollection myCol = dictAssetBundleRef.Keys;
			foreach( string keyName in myCol){
				keysToUnload.Add(keyName);
			}
			for (int i=0; i< keysToUnload.Count ; i++)
			{
				string keyName = keysToUnload[i].ToString();
			    AssetBundleRef abRef;				
		        if (dictAssetBundleRef.TryGetValue(keyName, out abRef) == true) {
                     abRef.assetBundle.Unload(allObjects);
                     abRef.assetBundle = null;
                    dictAssetBundleRef.Remove(keyName);
                }
			}
		}

	}
	
}// AssetBundleManager
