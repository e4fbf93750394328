/*
 * Keeps the last constructed navigator in Instance; OnHide deactivates its panel.
 */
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
}
