using UnityEngine;

public class RayCaster : MonoBehaviour {
	
	public GameObject rayObj;
	public GUISkin skin;

	string hitObjName = string.Empty;
	string[] sperator = new string[]{"_"};
	// Use this for initialization
	void Start () {
	}
	
	// Check ray hit or not
	void Update () {
		RaycastHit hit;
		// Casts from the world position, along the object's forward direction.
		Ray ray = new Ray(transform.position, transform.forward);
		
		if(Physics.Raycast(ray, out hit, 10000.0f)) {
			hitObjName = hit.collider.name;
			if(hitObjName.Contains("_")){
				// Keeps only the part before the first underscore, for example "Door_Left" gives
				// "Door".
				hitObjName = hitObjName.Split(sperator,System.StringSplitOptions.None)[0];
			}
			
        } else {
			// A single space, not empty, marks that nothing was hit.
			hitObjName = " ";
		}
	}
	
	void OnGUI(){
		GUI.skin = skin;
		GUI.Label(new Rect(10, 10, 300, 40), hitObjName);
	}
}
