/*
 * Switches the UI objects set in its fields. EnableBar turns one of five bars on or off by its
 * EnumBars value, while ShowLoginDialog and ActivateResetButton only ever turn their object on.
 */
using UnityEngine;

public enum EnumBars
{
	LEFT_BAR,
	RIGHT_BAR,
	TOP_BAR,
	BOTTOM_BAR,
	PAINT_BAR
}

public class TTGUIHandler : MonoBehaviour {

	public GameObject leftBar;
	public GameObject rightBar;
	public GameObject topBar;
	public GameObject bottomBar;
	public GameObject paintBar;
	public GameObject loginDialog;
	public GameObject resetButton;

	public void EnableBar(EnumBars bar, bool flag){
		// An EnumBars value outside the five named ones matches no case and changes nothing.
		switch (bar) {
		case EnumBars.LEFT_BAR:   leftBar.SetActive (flag);   break;
		case EnumBars.RIGHT_BAR:  rightBar.SetActive (flag);  break;
		case EnumBars.TOP_BAR:    topBar.SetActive (flag);    break;
		case EnumBars.BOTTOM_BAR: bottomBar.SetActive (flag); break;
		case EnumBars.PAINT_BAR:  paintBar.SetActive (flag);  break;
		}
	}

	public void ShowLoginDialog(){
		loginDialog.SetActive (true);
	}

	public void ActivateResetButton(){
		resetButton.SetActive (true);
	}
}
