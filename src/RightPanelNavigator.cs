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

	// The side panel's handle opens it again.
	public void OnShow(){
		panel.SetActive (true);
	}
}
