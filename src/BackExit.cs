using UnityEngine;

public class BackExit : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
		// Escape also reports the Android back key, so releasing it quits.
		if( Input.GetKeyUp(KeyCode.Escape) ){
			Application.Quit();
		}
	}
}
