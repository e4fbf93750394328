using UnityEngine;

/// <summary>
/// Orbits this transform around the world origin. One finger drags the angles and two fingers pinch
/// the distance.
/// </summary>
public class TouchOrbit : MonoBehaviour {

	public float x = 0.0f;
	public float y = 0.0f;
	public float xSpeed;
	public float ySpeed;
	public float distance = 10.0f;
	public float minimumDistance = 5.0f;
	public float maximumDistance = 100.0f;
	public float pinchSpeed;

	private Touch touch;
	private float lastDist, curDist;
	private Camera gameCamera;

	void Start ()
	{
	
	}
	
	void OnEnable()
	{
		gameCamera = CTools.GetMainCamera();
		distance = Mathf.Abs(transform.position.z);
		x = transform.eulerAngles.y;
		y = transform.eulerAngles.x;
	}

	void Update()
	{
		// If Escape key pressed, exit application.
		if(Input.GetKeyUp(KeyCode.Escape))
		{
			Application.Quit();
		}
			
		if(Input.touchCount == 1)
		{
			Touch touchPrev = Input.GetTouch(0);
			if(touchPrev.phase == TouchPhase.Moved)
			{
				touch = Input.GetTouch(0);
				// With the 0.02 factor, a 10 px drag with xSpeed 5 turns the view by 1 degree.
				x += touch.deltaPosition.x * xSpeed * 0.02f;
				y -= touch.deltaPosition.y * ySpeed * 0.02f;
			}
		}
		
		if(Input.touchCount > 1)
		{
			Touch prevTouch1 = Input.GetTouch(0);
			Touch prevTouch2 = Input.GetTouch(1);
			if(prevTouch2.phase == TouchPhase.Began)
				lastDist = Vector2.Distance(prevTouch1.position, prevTouch2.position);
			if(prevTouch1.phase == TouchPhase.Moved || prevTouch2.phase == TouchPhase.Moved)
			{
				Touch touch1 = Input.GetTouch(0);
				Touch touch2 = Input.GetTouch(1);
				
				curDist = Vector2.Distance(touch1.position, touch2.position);    //current distance between finger touches
				
				// Spreading the fingers compared with the last frame zooms in. lastDist is taken
				// anew when the second finger comes down, so a pinch never compares with an earlier one.
				if(curDist > lastDist)
				{
					distance -= Vector2.Distance(touch1.deltaPosition, touch2.deltaPosition) * pinchSpeed / 10.0f;
					//zoom in
				}
				else
				{
					//zoom out
					distance += Vector2.Distance(touch1.deltaPosition, touch2.deltaPosition) * pinchSpeed / 10.0f;
				}
				lastDist = curDist;
			}
		}

		// The distance is clamped every frame. For example, 3 becomes 5 and 150 becomes 100.
		distance = Mathf.Clamp(distance, minimumDistance, maximumDistance);
		Quaternion rotation = Quaternion.Euler(y, x, 0);
		Vector3 position = rotation * new Vector3(0.0f, 0.0f, -distance) + Vector3.zero;

		transform.rotation = rotation;
		transform.position = position;
	}
}
