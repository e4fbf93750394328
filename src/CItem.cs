using UnityEngine;

/// <summary>
/// One item of a step: its transform, behaviour, sounds and optional video (read by
/// GUIController.PlayItem).
/// </summary>
public class CItem
{
    public string AssetId = string.Empty;
    public CBehavior behavior = new CBehavior();
    public CSound EntrySound;
    public CSound ExitSound;
    public Vector3 Position;
    public Quaternion Rotation;
    public Vector3 Scale;
    public string VideoUrl;

    public bool IsVideoItem()
    {
        return !string.IsNullOrEmpty(VideoUrl);
    }

    public void PlayVideo()
    {
        Application.OpenURL(VideoUrl);
    }
}

/// <summary>
/// A sound of an item (an Object, so a missing one tests false).
/// </summary>
public class CSound : Object
{
    public AudioClip clip;

    public void Play1(Transform at)
    {
        AudioManager.PlayOneShot(clip);
    }
}
