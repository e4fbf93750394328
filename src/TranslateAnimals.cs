using UnityEngine;

/// <summary>
/// Moves its object forward at a speed (units per second) each frame until stopped.
/// </summary>
public class TranslateAnimals : MonoBehaviour {

	float speed;
	bool moving;

	public void PlayTranslate(string mode, float speed)
	{
		this.speed = speed;
		moving = true;
	}

	public void StopTranslation()
	{
		moving = false;
	}

	void Update()
	{
		if(moving)
			transform.Translate(Vector3.forward * speed * Time.deltaTime);
	}
}
