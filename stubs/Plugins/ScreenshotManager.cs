// Stands in for the mobile ScreenshotManager plug-in (global namespace): saves a blank placeholder
// PNG of the screen's size into the device's pictures folder and reports its path.
using System;
using System.Collections;
using System.IO;
using UnityEngine;

public class ScreenshotManager : MonoBehaviour
{
    public static Action<string> ScreenshotFinishedSaving;

    public static IEnumerator Save(string fileName, string albumName, bool callback)
    {
        yield return new WaitForEndOfFrame();
        string dir = Path.GetFullPath(Path.Combine(Application.persistentDataPath, "..", "Pictures", albumName));
        Directory.CreateDirectory(dir);
        string path = Path.Combine(dir, fileName + "_" + (Directory.GetFiles(dir).Length + 1) + ".png");
        File.WriteAllBytes(path, new Texture2D(Screen.width, Screen.height).EncodeToPNG());
        Debug.Log("ScreenshotManager: saved " + path);
        if (callback) ScreenshotFinishedSaving?.Invoke(path);
    }
}
