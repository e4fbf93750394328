/*
 * Coroutine loader that reads a local .unity3d bundle, takes out the main object and an
 * image-target object by name, and hands them to a callback in a dictionary keyed by asset name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AssetDownloadManager : MonoBehaviour
{
    public static AssetDownloadManager Instance;
    private bool firstTime = false;

    private AssetDownloadManager()
    {
        Instance = this;
    }

    // Use this for initialization
    private void Start()
    {

    }

    public IEnumerator DownloadMyAsset(string folderName, string name, string imagetargetName, System.Action<Dictionary<string, GameObject>> result)
            {
        if (name.Length < 1)
            yield return null;

        string path = string.Format("file://{0}{1}.unity3d", folderName, name);
        Debug.LogError("path: " + path);
        WWW www = new WWW(path);
        yield return www;
        
        GameObject myObj = null;
        Dictionary<string, GameObject> myDict = new Dictionary<string, GameObject>();


        if (www.isDone)
        {

            if (www.error == null)
            {
                // Objects loaded from the bundle stay usable after it is released below, because
                // the bundle is unloaded with false.
                AssetBundle ab = www.assetBundle;
                myObj = (GameObject)ab.LoadAsset(name);
                if (myObj)
                    myDict.Add(name, myObj);

                //loading imagetarget
                Object imagetargetObj = ab.LoadAsset(imagetargetName);
                if (imagetargetObj)
                {
                    GameObject itObj = (GameObject)imagetargetObj;
                    myDict.Add(imagetargetName, itObj);
                }

                if (myObj)
                    Debug.Log("Loaded Obj Name: " + myObj.name);

                //Unload asset for reloading
                ab.Unload(false);




            }
            else
            {
                Debug.LogError("Failed To Load Asset Bundle: " + www.error);
            }
        }

        www.Dispose();
        www = null;

        // The callback runs even on error, with an empty or partial dictionary; objects that were
        // not found are simply left out.
        result(myDict);
    }
}
