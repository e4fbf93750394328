/*
 * Holds the scene's canvas objects and shows or hides each by setting its active state. Other code
 * reaches it through Instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasManager : MonoBehaviour {

	public static CanvasManager Instance;

	/// <summary>
	/// Instance is set when Unity creates the component, so the last one created is the one kept.
	/// </summary>
	private CanvasManager(){
		Instance = this;
	}

	public GameObject HomeCanvas;
	/// <summary>
	/// Every canvas field must be assigned in the scene, or its Show or Hide call throws.
	/// </summary>
	public GameObject PanelsCanvas;
	public GameObject ProductInfoCanvas;
	public GameObject ARHelpCanvas;
	public GameObject AnaglyphDepthCanvas;
	public GameObject SBSGUICanvas;
	public GameObject SBSTypeCanvas;
	public GameObject SBSHelpCanvas;
	public GameObject FeedbackCanvas;
	public GameObject ShareCanvas;
	public Text BackButtonText;

	public void ShowHomeCanvas(){ HomeCanvas.SetActive (true); }
	public void HideHomeCanvas(){ HomeCanvas.SetActive (false); }
	public void ShowPanelsCanvas(){ PanelsCanvas.SetActive (true); }
	public void HidePanelsCanvas(){ PanelsCanvas.SetActive (false); }
	public void ShowProductInfoCanvas(){ ProductInfoCanvas.SetActive (true); }
	public void HideProductInfoCanvas(){ ProductInfoCanvas.SetActive (false); }
	public void ShowARHelpCanvas(){ ARHelpCanvas.SetActive (true); }
	public void HideARHelpCanvas(){ ARHelpCanvas.SetActive (false); }
	public void HideAnaglyphDepthCanvas(){ AnaglyphDepthCanvas.SetActive (false); }
	public void ShowSBSGUICanvas(){ SBSGUICanvas.SetActive (true); }
	public void HideSBSGUICanvas(){ SBSGUICanvas.SetActive (false); }
	public void ShowSBSTypeCanvas(){ SBSTypeCanvas.SetActive (true); }
	public void HideSBSTypeCanvas(){ SBSTypeCanvas.SetActive (false); }
	public void ShowSBSHelpCanvas(){ SBSHelpCanvas.SetActive (true); }
	public void ShowFeedbackCanvas(){ FeedbackCanvas.SetActive (true); }
	// Shown anew each time, so that the share window loads the capture just taken.
	public void ShowShareCanvas(){ ShareCanvas.SetActive (false); ShareCanvas.SetActive (true); }

	// Closes the panels while a dialog or a capture is on screen, and opens them again after.
	public void CyvilioClosePanelsCanvas(){ HidePanelsCanvas (); }
	/// <summary>
	/// Only PanelsCanvas is turned back on. Anything else closed in the meantime stays closed.
	/// </summary>
	public void CyvilioOpenPanelsCanvas(){ ShowPanelsCanvas (); }

	public void SetBackButtonText(string text){
		// BackButtonText must be assigned.
		BackButtonText.text = text;
	}
}
