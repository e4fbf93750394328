/*
 * Moves this object toward or away from the analyzed object with the scroll wheel. Each frame it
 * steps along the vector to that object, times speed and frame time, so steps shrink as it gets
 * closer: at 10 units and 60 fps a step is about 0.33.
 */
using UnityEngine;

public class ZoomInOut : MonoBehaviour 
{
	
	float speed = 2.0f;	

	void Update()
	{
		if (Input.GetAxis("Mouse ScrollWheel") < 0) // back
		{
			if(GUIController.Instance.analyzingObject != null)
			{
				Vector3 targetDir = GUIController.Instance.analyzingObject.transform.position - transform.position;
				transform.Translate(targetDir * -1 * speed * Time.deltaTime, Space.World);
			}
		}
		
		if (Input.GetAxis("Mouse ScrollWheel") > 0) // forward
		{
			if(GUIController.Instance.analyzingObject != null)
			{
				Vector3 targetDir = GUIController.Instance.analyzingObject.transform.position - transform.position;
				transform.Translate(targetDir * speed * Time.deltaTime, Space.World);
			}
		}
	}

}
