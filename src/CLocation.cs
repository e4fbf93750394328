using UnityEngine;

// Device location; 0 while no location service gives one.
public class CLocation : MonoBehaviour {

	public static CLocation Instance;

	private CLocation(){
		Instance = this;
	}

	public float GetLatitude(){
		return 0f;
	}

	public float GetLongitude(){
		return 0f;
	}
}
