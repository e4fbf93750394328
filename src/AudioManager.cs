using UnityEngine;

/// <summary>
/// Plays sounds on one manager object: one source for one-shot sounds, one for a looping clip.
/// Created by Init, or on first use when the scene has not called it.
/// </summary>
public static class AudioManager
{
    private static AudioSource oneShot;
    private static AudioSource loop;

    public static void Init()
    {
        if (oneShot)
            return;

        var go = new GameObject("AudioManager");
        oneShot = go.AddComponent<AudioSource>();
        loop = go.AddComponent<AudioSource>();
        loop.loop = true;
    }

    public static void PlayOneShot(AudioClip clip)
    {
        Init();
        if (clip)
            oneShot.PlayOneShot(clip);
    }

    public static void PlayLoop(AudioClip clip, float volume)
    {
        Init();
        loop.clip = clip;
        loop.volume = volume;
        loop.Play();
    }

    public static void SetVolume(float volume)
    {
        Init();
        loop.volume = volume;
    }

    public static void Stop(AudioClip clip)
    {
        Init();
        if (loop.clip == clip)
            loop.Stop();
    }

    public static void StopAll()
    {
        Init();
        oneShot.Stop();
        loop.Stop();
    }
}
