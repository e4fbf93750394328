/*
 * Keeps the last constructed navigator in Instance; OnHide deactivates the assigned panel object.
 */
using UnityEngine;

public class RightPanelNavigator : MonoBehaviour {

	public static RightPanelNavigator Instance;

	private RightPanelNavigator(){
		Instance = this;
	}

	public GameObject panel;

	public void OnHide(){
		panel.SetActive (false);
	}
}
