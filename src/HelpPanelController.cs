/*
 * Looks up a tool's help text by tag and shows it in the panel. Completing a touch or a drag marks
 * that tag's free try as used in PlayerPrefs and hides the panel. The touch and touch-drag
 * variants behave the same.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Help for each tool, and the free try: a user without full access may use each tool once.
public class HelpPanelController : MonoBehaviour {

	public static HelpPanelController Instance;

	private HelpPanelController(){
		Instance = this;
	}

	public GameObject helpPanel;
	public Text txtHelp;

	/// <summary>
	/// The full key is this prefix plus the tag, for example "FREE_TRY_USED_tag_hide". It holds 1
	/// after use, and a missing key reads as 0.
	/// </summary>
	private const string KEY_USED = "FREE_TRY_USED_";

	private static readonly Dictionary<string, string> helpTexts = new Dictionary<string, string> {
		{ "tag_peeling",   "Drag a part to peel it away. Double-tap it to put it back." },
		{ "tag_title",     "Tap a part to see its title." },
		{ "tag_glassy",    "Tap a part to make it glassy. Double-tap it to make it opaque again." },
		{ "tag_hide",      "Tap a part to hide it." },
		{ "tag_analyze",   "Tap a part to look at it alone." },
		{ "tag_highlight", "Tap a part to highlight it. Tap it again to remove the highlight." },
	};

	// True until the tool has been used once.
	public bool HasFreeAccess(string tag){
		return PlayerPrefs.GetInt (KEY_USED + tag, 0) == 0;
	}

	public void ShowTouchHelp(string tag){
		ShowHelp (tag);
	}

	public void ShowTouchDragHelp(string tag){
		ShowHelp (tag);
	}

	public void OnCompleteTouch(string tag){
		CompleteTry (tag);
	}

	public void OnCompleteTouchDrag(string tag){
		CompleteTry (tag);
	}

	private void ShowHelp(string tag){
		string text;
		// An unknown tag leaves text null, and the panel still opens.
		helpTexts.TryGetValue (tag, out text);
		Debug.Log ("Help: " + text);
		txtHelp.text = text;
		helpPanel.SetActive (true);
	}

	private void CompleteTry(string tag){
		// The flag stays set, so HasFreeAccess returns false for this tag from then on.
		PlayerPrefs.SetInt (KEY_USED + tag, 1);
		helpPanel.SetActive (false);
	}
}
