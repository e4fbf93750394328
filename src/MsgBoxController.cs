using System;
using UnityEngine;
using UnityEngine.UI;

public class MsgBoxController : MonoBehaviour {

	public static MsgBoxController Instance;

	// Raised after the box has closed, by the OK and Cancel buttons.
	public static event Action OnClicked_OK;
	public static event Action OnClicked_Cancel;

	private MsgBoxController(){
		Instance = this;
	}

	public GameObject msgBoxCanvas;
	public Text txtMessage;
	public Image progressImage;
	public GameObject btnOK;
	public GameObject btnCancel;

	// A message with the OK button.
	public void DisplayMessageBox(string text){
		Show (text, false, false, true);
	}

	// A message with the progress bar at progress (0..1), and the Cancel button when cancel is set.
	public void DisplayMessageBox(string text, float progress, bool cancel){
		Show (text, true, cancel, false);
		SetProgressValue (progress);
	}

	private void Show(string text, bool progress, bool cancel, bool ok){
		Debug.Log ("MessageBox: " + text);
		txtMessage.text = text;
		progressImage.gameObject.SetActive (progress);
		btnCancel.SetActive (cancel);
		btnOK.SetActive (ok);
		msgBoxCanvas.SetActive (true);
	}

	public void SetProgressValue(float value){
		progressImage.fillAmount = Mathf.Clamp (value, 0f, 1f);
	}

	public void AddProgressValue(float value){
		SetProgressValue (progressImage.fillAmount + value);
	}

	public void CloseMessageBox(){
		msgBoxCanvas.SetActive (false);
	}

	public void OnClick_OK(){
		CloseMessageBox ();
		if (OnClicked_OK != null) {
			OnClicked_OK ();
		}
	}

	public void OnClick_Cancel(){
		CloseMessageBox ();
		if (OnClicked_Cancel != null) {
			OnClicked_Cancel ();
		}
	}
}
