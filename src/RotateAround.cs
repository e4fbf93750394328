/*
 * Each frame either spins target about its local down axis or drives the target's Animation. The
 * spin is rotationSpeed degrees per frame, so its speed depends on frame rate. The Animation path
 * is taken only for targets whose name contains one particular string.
 */
using UnityEngine;

public class RotateAround : MonoBehaviour {

	public GameObject target;
	public float rotationSpeed = 5f;
	
	// Use this for initialization
	void Start () {
		
		
	}
	
	// Update is called once per frame
	void Update () {
        if (target.name.Contains("Mangalyaan_only_orbit_new")) {
			if(target.GetComponent<Animation>()){
				
                // A pending replay flag plays the one-off orbit clip and is cleared. Whenever no
                // clip is playing, the loop clip starts instead.
                if(Settings.Instance.isReplay){
					Settings.Instance.isReplay = false;
					target.GetComponent<Animation>().Play("Mangalyaan_only_orbit", AnimationPlayMode.Mix);
				}
				if(!target.GetComponent<Animation>().isPlaying){
					target.GetComponent<Animation>().Play("Mangalyaan_orbit_loop", AnimationPlayMode.Mix);
				}
			}
		}else{
			target.transform.Rotate(Vector3.down, rotationSpeed, Space.Self);
		}
		
		
	}
}
