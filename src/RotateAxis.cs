/*
 * Shows an on-screen toggle that starts and stops continuous rotation, and an Interact/Back button
 * that switches the object into and out of an interaction pose. Interact saves the rotation state,
 * stops rotation and moves the object to y = pivotValue. Back restores both. Each switch sends
 * resetMeshExtrusionOnInteract to this object's components.
 */
using UnityEngine;

public class RotateAxis : MonoBehaviour {
	
	public bool aroundX;
	public bool aroundY;
	public bool aroundZ;
	public float rotateBy = 5f;
	
	
	public float scaleValue = 0.2f;
    public float pivotValue = -1f;
	
	
	bool allowRotation;
	bool interact;
	bool isRotatingINAR;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		if(allowRotation){
			// Only the first enabled axis is used, checked in X, Y, Z order. rotateBy is in
			// degrees per second because it is scaled by deltaTime.
			if(aroundX){
				transform.Rotate(Vector3.right,Time.deltaTime*rotateBy);
			}else if(aroundY){
				transform.Rotate(Vector3.up,Time.deltaTime*rotateBy);
			}else if(aroundZ){
				transform.Rotate(Vector3.back,Time.deltaTime*rotateBy);
			}
		}
	}
	
	void OnGUI(){
	
		// The toggle is hidden while interacting, so rotation cannot restart until Back is
		// pressed.
		if (!interact) {
			string startStopLabel = allowRotation ? "Stop Rotation" : "Start Rotation";
			allowRotation = GUI.Toggle(new Rect(UnityEngine.Screen.width-250, UnityEngine.Screen.height-100, 150, 40), allowRotation, startStopLabel);
		}
		
		string interactLabel = interact ? "Back" : "Interact";
		if (GUI.Button(new Rect(UnityEngine.Screen.width-250,UnityEngine.Screen.height-150,150,40),interactLabel)){

			if (!interact)
			{
				isRotatingINAR = allowRotation;
				allowRotation = false;
				transform.localPosition = new Vector3(0, pivotValue, 0);
				
				SendMessage("resetMeshExtrusionOnInteract", SendMessageOptions.DontRequireReceiver);
				
				interact = true;
			}
			else
			{
				allowRotation = isRotatingINAR;
				transform.localPosition = new Vector3(0, 0, 0);
						
				SendMessage("resetMeshExtrusionOnInteract", SendMessageOptions.DontRequireReceiver);
				
				interact = false;
			}
		}
	}
}
