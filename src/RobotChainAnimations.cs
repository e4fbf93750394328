/*
 * Plays a chained walk, fight and hit sequence on this object. Each step starts an Animation clip
 * and an iTween move along x. The move's oncomplete callback names the next step, so the methods
 * run in a fixed order: runAnimationFinished, fightAnimationFinished, hitAnimationFinished,
 * doneAnimationFinished. StartAnimations is the entry point.
 */
using UnityEngine;
using Vectrosity;

public class RobotChainAnimations : MonoBehaviour {
		
	void Start () {
		
	}
	
	public void StartAnimations ()
	{
		transform.localPosition = new Vector3(-50, 0, 0);
		PlayChainAnimations();
	}
	
	void PlayChainAnimations() {
		transform.localPosition = new Vector3(-50, 0, 0);
		GetComponent<Animation>().Play("loop_walk_funny");
		// The oncomplete names are strings sent to oncompletetarget, so renaming a step method
		// breaks the chain without a compile error.
		iTween.MoveTo(gameObject, iTween.Hash("x", 10, "easeType", "Linear", "time", 8f, "oncomplete", "runAnimationFinished", "oncompletetarget", gameObject));
	}
	
	void runAnimationFinished() {
		print("run animation finished");
		iTween.MoveTo(gameObject, iTween.Hash("x", 0, "easeType", "Linear", "time", 5f, "oncomplete", "fightAnimationFinished", "oncompletetarget", gameObject));
		GetComponent<Animation>().CrossFade("cmb_street_fight");
		
	}
	
	void fightAnimationFinished() {
		// The object is already at x 0, so this one-second tween acts only as a timer for the hit
		// clip.
		iTween.MoveTo(gameObject, iTween.Hash("x", 0, "easeType", "Linear", "time", 1f, "oncomplete", "hitAnimationFinished", "oncompletetarget", gameObject));
		GetComponent<Animation>().CrossFade("xhit_body");
		
	}
	
	void hitAnimationFinished() {
		GetComponent<Animation>().CrossFade("loop_walk_funny");
		iTween.MoveTo(gameObject, iTween.Hash("x", 10f, "easeType", "Linear", "time", 5f, "oncomplete", "doneAnimationFinished", "oncompletetarget", gameObject));
	}
	
	void doneAnimationFinished() {
		print("done animation finished");
		GetComponent<Animation>().Stop();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
