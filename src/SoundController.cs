using UnityEngine;

/// <summary>
/// Plays an animal's sound for a clip: the AudioSource on this object's child "animal/clip",
/// when there is one. One sound plays at a time.
/// </summary>
public class SoundController : MonoBehaviour {

	public static SoundController Instance;

	private SoundController(){
		Instance = this;
	}

	public void PlayRespectiveSound(string animal, string clip)
	{
		StopSound();
		Transform t = transform.Find(animal);
		if(t != null) t = t.Find(clip);
		if(t != null && t.GetComponent<AudioSource>() != null)
			t.GetComponent<AudioSource>().Play();
	}

	public void StopSound()
	{
		foreach(AudioSource s in GetComponentsInChildren<AudioSource>())
			s.Stop();
	}
}
