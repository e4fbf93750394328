using UnityEngine;

/// <summary>
/// Hands the capture just taken to the share window: CEditImage loads the image saved under
/// Constants.KEY_CAPTURE_PATH each time the window is shown.
/// </summary>
public class PostCaptureController
{
    public static readonly PostCaptureController Instance = new PostCaptureController();

    public string screenshotPath
    {
        get { return PlayerPrefs.GetString(Constants.KEY_CAPTURE_PATH, string.Empty); }
        set { PlayerPrefs.SetString(Constants.KEY_CAPTURE_PATH, value); }
    }
}
