using UnityEngine;

public class LeftPanelNavigator : MonoBehaviour {

	public static LeftPanelNavigator Instance;

	private LeftPanelNavigator(){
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
