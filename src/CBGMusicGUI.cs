/*
 * Immediate-mode panel for picking a looping background clip. While _showUI is set, OnGUI draws a
 * title, one button per clip, a volume slider and action buttons inside a fixed rect. All playback
 * goes through AudioManager.
 */
using UnityEngine;

public class CBGMusicGUI : MonoBehaviour
{
	public bool _showUI = false;

	public GUISkin skin;

	public AudioClip[] clips;

	private Rect r;

	private Vector2 scrollPos = Vector2.zero;
	
	private float volume = 0.35f;

	AudioClip curClip = null;

	public CBGMusicGUI()
	{
		
	}	

    // Use this for initialization
	void Start()
	{	
		// The panel sits at the left edge, 30 pixels from the top, and is 200 by 300 pixels.
		r = new Rect(0, 30, 200, 300);
		scrollPos = Vector2.zero;
	}



	void OnGUI()
	{
		if (_showUI)
		{
			GUI.skin = skin;
			GUI.Box(r, string.Empty);

			GUILayout.BeginArea(r);
			GUILayout.BeginVertical();

			gui_title();

			gui_music_scroll_list();

			gui_volume_bar();

			gui_buttons();

			GUILayout.EndVertical();
			GUILayout.EndArea();
		}
	}

	void gui_title()
	{
		GUILayout.BeginHorizontal();			
		GUILayout.FlexibleSpace();
		GUILayout.Label("Choose BG Music");
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
	}

	void gui_music_scroll_list()
	{
		scrollPos = GUILayout.BeginScrollView(scrollPos);

		foreach (AudioClip c in clips)
		{
			if (GUILayout.Button(c.name))
			{
				// Stopping everything first keeps only one clip looping.
				AudioManager.StopAll();
				AudioManager.PlayLoop(c, volume);
				curClip = c;
			}
		}

		GUILayout.EndScrollView();
	}

	void gui_volume_bar()
	{
		GUILayout.BeginVertical();		
		GUILayout.Space(10);
		GUILayout.Label("Volume");
		volume = GUILayout.HorizontalSlider(volume, 0.0f, 1.0f);
		
		GUILayout.Space(5);
		GUILayout.EndVertical();

		// Volume is pushed to AudioManager only in passes where GUI reports a change.
		if (GUI.changed) {
			AudioManager.SetVolume(volume);	
		}
	}

	void gui_buttons()
	{
		GUILayout.BeginVertical();
		GUILayout.Space(20);
		//clear curren button
		if (GUILayout.Button("CLEAR CURRENT"))
		{
			curClip = null;
			AudioManager.StopAll();
		}


		GUILayout.BeginHorizontal();
		if (GUILayout.Button("OK", GUILayout.ExpandWidth(true)))
		{
			// OK stops playback but keeps curClip, so PlaySelectedBGClip can loop it again later;
			// Cancel below forgets the clip.
			AudioManager.StopAll();
			_showUI = false;
		}
		if (GUILayout.Button("Cancel", GUILayout.ExpandWidth(true)))
		{
			if ( curClip != null)
			{
				AudioManager.StopAll();
				curClip = null;
			}

			_showUI = false;
		}


		GUILayout.EndHorizontal();

		GUILayout.Space(10);

		GUILayout.EndVertical();
	}

	/// <summary>
	/// Does nothing until a clip has been picked, or after CLEAR CURRENT or Cancel.
	/// </summary>
	public void PlaySelectedBGClip()
	{
		if (curClip != null)
			AudioManager.PlayLoop(curClip, volume);
	}

	public void StopSelectedBGClip()
	{
		if (curClip != null)
			AudioManager.Stop(curClip);
	}
}
