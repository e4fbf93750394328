/*
 * Runs a two-page help image. ShowHelpScreen goes back to page one unless the saved don't-show
 * preference is 1. Each tap on the image moves forward a page, and the second tap closes it.
 * Closing hides the help canvas and, when both a target and a method name are set, calls that
 * method on the target by name.
 */
using UnityEngine;
using UnityEngine.UI;

public class ARHelpController : MonoBehaviour {

	public static ARHelpController Instance;

	private ARHelpController(){
		Instance = this;
	}

	public Button btnImage;
	public Sprite sprite1;
	public Sprite sprite2;
	public Toggle tglDontShow;

	public MonoBehaviour callbackTarget;
	public string callbackMethod;

	public int index;

	// Use this for initialization
	void Start () {
		
	}

	void OnEnable(){
	}

	public void ShowHelpScreen(){
		index = 0;

		btnImage.gameObject.SetActive (false);

		// A key that was never saved reads as -1, so the help keeps showing until the toggle has
		// stored 1.
		if (PlayerPrefs.GetInt (Constants.KEY_AR_HELP_DONT_SHOWAGAIN, -1) == 1) {
			HideHelpScreen ();
			return;
		}

		btnImage.gameObject.SetActive (true);

		tglDontShow.isOn = false;

		btnImage.image.sprite = sprite1;
		btnImage.image.overrideSprite = sprite1;
	}

	public void HideHelpScreen(){
		CanvasManager.Instance.HideARHelpCanvas ();

		if (callbackTarget != null && !string.IsNullOrEmpty (callbackMethod)) {
			callbackTarget.SendMessage (callbackMethod);
		}
	}

	public void OnToggle_DontShowAgain(bool flag){
		PlayerPrefs.SetInt (Constants.KEY_AR_HELP_DONT_SHOWAGAIN, flag ? 1 : 0);

		if (flag) {
			HideHelpScreen ();
		}
	}

	public void OnClick_Image(){
		index++;

		if (index == 1) {
			btnImage.gameObject.GetComponent<Image> ().overrideSprite = sprite2;

		} else if (index == 2) {
			HideHelpScreen ();
		}
	}

}
