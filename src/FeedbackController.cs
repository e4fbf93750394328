/*
 * Feedback dialog. SetActionType sets its title. Closing hides the panel first and then raises
 * OnClosedDialog for any subscribers.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class FeedbackController : MonoBehaviour {

	public static FeedbackController Instance;

	public event Action OnClosedDialog;

	private FeedbackController(){
		Instance = this;
	}

	public GameObject feedbackPanel;
	public Text txtTitle;

	public void SetActionType(int type, string title){
		txtTitle.text = title;
	}

	public void OnClick_Close(){
		feedbackPanel.SetActive (false);
		if (OnClosedDialog != null) {
			OnClosedDialog ();
		}
	}
}
