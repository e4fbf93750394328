using UnityEngine;

/// <summary>
/// Scene-wide switches read by the scene scripts: replaying the orbit clip and showing the GUI.
/// </summary>
public class Settings : MonoBehaviour {

	public static Settings Instance;

	private Settings(){
		Instance = this;
	}

	public bool isReplay;
	public bool ShowGUI = true;
	public bool noWebCam;
}
