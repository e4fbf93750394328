/*
 * Shows a scrollable window listing preset skybox materials that Start loads from Resources.
 * Clicking a name puts that material on the Skybox component of cam, which defaults to Camera.main
 * when unset. If cam has no Skybox component, a click changes nothing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SkyboxOptions : MonoBehaviour {

	public Rect sbrect;
	public Camera cam;
	public Dictionary<String , Material> skyboxes = new Dictionary<String, Material>();	
	private Vector2 scrollpos = Vector2.zero;

	void Start (){
		
		// Resources.Load returns null for a missing asset, so a label can map to a null material.
		// Dictionary.Add throws on a duplicate key, so each label must be unique.
		skyboxes.Add("Dawn Dusk", (Material)Resources.Load("Skyboxes/DawnDusk Skybox", typeof(Material)));
		skyboxes.Add("Eerie", (Material)Resources.Load("Skyboxes/Eerie Skybox", typeof(Material)));
		skyboxes.Add("MoonShine", (Material)Resources.Load("Skyboxes/MoonShine Skybox", typeof(Material)));
		skyboxes.Add("Overcast1", (Material)Resources.Load("Skyboxes/Overcast1 Skybox", typeof(Material)));
		skyboxes.Add("Overcast2", (Material)Resources.Load("Skyboxes/Overcast2 Skybox", typeof(Material)));
		skyboxes.Add("Starry Night", (Material)Resources.Load("Skyboxes/StarryNight Skybox", typeof(Material)));
		skyboxes.Add("Sunny1", (Material)Resources.Load("Skyboxes/Sunny1 Skybox", typeof(Material)));
		skyboxes.Add("Sunny2", (Material)Resources.Load("Skyboxes/Sunny2 Skybox", typeof(Material)));
		skyboxes.Add("Sunny3", (Material)Resources.Load("Skyboxes/Sunny3 Skybox", typeof(Material)));
		
		
		sbrect = new Rect(5, 5, 200, 400);
		if(cam == null) cam = Camera.main;
		
	}
	
	void Update () {
		
	}
	
	void OnGUI (){
		// GUI.Window identifies windows by id, so 999 must not be shared with another window shown
		// at the same time.
		GUI.Window (999, sbrect, DoSkyboxes , "");
	}
	
	void DoSkyboxes (int Windowid){
		
		GUILayout.BeginArea(new Rect(sbrect.x+10 , sbrect.y+10, sbrect.width-20 , sbrect.height-20));
		scrollpos = GUILayout.BeginScrollView(scrollpos);
		
		// Buttons follow the Dictionary's key enumeration order, which is not guaranteed to match
		// insertion order.
		foreach(String name in skyboxes.Keys){
			if(GUILayout.Button(name)){
				Material skybox =  skyboxes[name];
				
				Skybox sb = cam.gameObject.GetComponent<Skybox>();

                if (sb != null) {
                    sb.material = skybox;
                }
				
				 
			}
		}
		
		GUILayout.EndScrollView();
		GUILayout.EndArea();
	}
}
