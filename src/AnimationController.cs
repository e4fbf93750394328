/*
 * Lists an animal's animation states as buttons in an immediate-mode GUI window and plays the one
 * the user picks. ShowRespectiveAnimations must run first. It stores the animal, collects its
 * states, fills the button labels and starts the clip named after the animal's name prefix plus
 * "_roam". OnGUI draws the window only while an animal is set and the settings allow it.
 * CreateWindow turns a button click into PlaySelectedAnimation, which cross-fades to the chosen
 * state, starts or stops forward movement for walk and run names, and asks SoundController for a
 * matching sound.
 */
using UnityEngine;
using System.Collections;

public class AnimationController : MonoBehaviour {
	
	public GameObject currentAnimal;
	public bool isDone = false;
	public AnimationState currentAnimation;

	Rect winRect = new Rect(150, 30, 200, 300);
	/// <summary>
	/// animationNames and animations are parallel arrays: grid button j plays animations[j], so
	/// both must be rebuilt together.
	/// </summary>
	private string[] animationNames = new string[0];
	/// <summary>
	/// -1 means no button is pressed; CreateWindow sets it back to -1 after handling a click.
	/// </summary>
	private int animationSelectedIndex = -1;
	private ArrayList animations = new ArrayList();
	private Vector2 scrollPos = Vector2.zero;
	/// <summary>
	/// Used to cut the animal name at its first "_": "Tiger_01" becomes "Tiger", then "Tiger_roam".
	/// </summary>
	private string[] strSeparator = new string[]{"_"};

	/// <summary>
	/// Per-animal translation speeds passed to TranslateAnimals, chosen by a name substring in
	/// GetWalkSpeed and GetRunSpeed.
	/// </summary>
	float tigerWalkSpeed = 6.5f;
	float tigerRunSpeed = 100.0f;
	float rihnoWalkSpeed = 2.0f;
	float rihnoRunSpeed = 50.0f;
	public float stagWalkSpeed = 4.0f;
	public float stagRunSpeed = 50.0f;

	void Start () {
	
	}

	
	
	public void ShowRespectiveAnimations(GameObject animal)
	{
		// Silences the previous animal's sound before switching.
		SoundController.Instance.StopSound();

		currentAnimal = animal;
		int i = 0;
		Animation animationToCheck = currentAnimal.GetComponent<Animation>();
		// Clearing first keeps states of the previously shown animal out of the new list.
		animations.Clear();
		foreach (AnimationState state in animationToCheck) {
			// States whose names contain "Queued" or "neutral" are left out, so they never get a
			// button.
			if(state.name.Contains("Queued") || state.name.Contains("neutral")){}
			else{
				animations.Add(state);
				i++;
			}
		}
		animationNames = new string[animations.Count];
		for(int j = 0; j < animations.Count; j++){
			AnimationState state = (AnimationState)animations[j];
			animationNames[j] = state.name;
		}

		if(animationNames.Length > 0){
			// A name with no "_" is used whole. PlaySelectedAnimationForName reads clip.name, so
			// the animal needs a clip with exactly this name.
			string str = currentAnimal.name.Split(strSeparator, System.StringSplitOptions.None)[0] + "_roam";
			PlaySelectedAnimationForName(str);
		}
	}


	
	/// <summary>
	/// Stops every animation on the animal if one was picked before, then cross-fades to the clip
	/// with the given name; currentAnimation is not changed here.
	/// </summary>
	private void PlaySelectedAnimationForName(string animName)
	{
		Animation animation = currentAnimal.GetComponent<Animation>();
		if(currentAnimation)
		{
			if (animation.IsPlaying(currentAnimation.name)){}
			currentAnimal.GetComponent<Animation>().Stop();
			Debug.Log("Stop Animaiton Name");
		}
		
		AnimationClip clip = currentAnimal.GetComponent<Animation>().GetClip(animName);

		if(currentAnimal.name.Contains("Extra") || currentAnimal.name.Contains("astro")){
			currentAnimal.GetComponent<Animation>().CrossFade(clip.name);
		}
		else{
			currentAnimal.GetComponent<Animation>().CrossFade(clip.name);
		}

		//Play sound if available
		SoundController.Instance.PlayRespectiveSound(currentAnimal.name, clip.name);
	}

	/// <summary>
	/// The first matching substring wins and matching is case-sensitive: "stag_01" gets 4.0, and an
	/// unmatched name gets 5.0.
	/// </summary>
	float GetWalkSpeed()
	{
		float speed = 5.0f;
		if(currentAnimal.name.Contains("Tiger")){
			speed = tigerWalkSpeed;
		}
		else if(currentAnimal.name.Contains("Rihno")){
			speed = rihnoWalkSpeed;
		}
		else if(currentAnimal.name.Contains("stag")){
			speed = stagWalkSpeed;
		}
		return speed;
	}

	/// <summary>
	/// Same matching order as GetWalkSpeed, with 50.0 for unmatched names.
	/// </summary>
	float GetRunSpeed()
	{
		float speed = 50.0f;
		if(currentAnimal.name.Contains("Tiger")){
			speed = tigerRunSpeed;
		}
		else if(currentAnimal.name.Contains("Rihno")){
			speed = rihnoRunSpeed;
		}
		else if(currentAnimal.name.Contains("stag")){
			speed = stagRunSpeed;
		}
		return speed;
	}
	
	/// <summary>
	/// selectedIndex comes from the grid built on animationNames, which has the same length as
	/// animations, so it stays in range.
	/// </summary>
	private void PlaySelectedAnimation(int selectedIndex)
	{
		Animation animation = currentAnimal.GetComponent<Animation>();
		if(currentAnimation)
		{
			if (animation.IsPlaying(currentAnimation.name)){}
			// Only the previous state is stopped, by name, unlike the stop-all in
			// PlaySelectedAnimationForName.
			currentAnimal.GetComponent<Animation>().Stop(currentAnimation.name);
			Debug.Log("Stop Animation");
		}
		
		AnimationState animState = (AnimationState)animations[selectedIndex];
		currentAnimation = animState;

		if(currentAnimal.name.Contains("Extra") || currentAnimal.name.Contains("astro")){
			currentAnimal.GetComponent<Animation>().CrossFade(animState.name);
		}
		else if(currentAnimal.GetComponent<Animation>().GetClip("neutral") != null){

			//if there's a neutral animation available, play transition first then play the new animation
			currentAnimal.GetComponent<Animation>().CrossFade("neutral");
			// The queued fade begins once the neutral transition ends.
			currentAnimal.GetComponent<Animation>().CrossFadeQueued(animState.name);
		}
		else{
			//If there is no neutral animation then fadein normally to the new animation
			currentAnimal.GetComponent<Animation>().CrossFade(animState.name);
		}

		//If Walk or Run animations then make the animal go forward
		if(currentAnimation.name.Contains("walk")){
			float speed = GetWalkSpeed();
			// TranslateAnimals is added on the first walk or run and reused afterwards.
			if(!currentAnimal.GetComponent<TranslateAnimals>()){
				currentAnimal.AddComponent<TranslateAnimals>();
			}
			currentAnimal.GetComponent<TranslateAnimals>().PlayTranslate("walk", speed);
		}
		else if(currentAnimation.name.Contains("run")){
			float speed = GetRunSpeed();
			if(!currentAnimal.GetComponent<TranslateAnimals>()){
				currentAnimal.AddComponent<TranslateAnimals>();
			}
			currentAnimal.GetComponent<TranslateAnimals>().PlayTranslate("run", speed);
		}//If any other animation then reset to original position
		else{
			// Any other animation puts the animal back at its parent's origin and halts movement.
			currentAnimal.transform.localPosition = Vector3.zero;
			if(currentAnimal.GetComponent<TranslateAnimals>()){
				currentAnimal.GetComponent<TranslateAnimals>().StopTranslation();
			}
		}

		//Play sound if available
		SoundController.Instance.PlayRespectiveSound(currentAnimal.name, currentAnimation.name);
	}
	
	void CreateWindow(int winID)
	{
		// Create animation selection grid
		if(animationNames.Length == 0)
		{		
			// The scroll view below is still drawn, just with no buttons.
			GUI.Label(new Rect(10, winRect.height / 2, winRect.width - 20, 100), "No Animations Found");
		}

		float model_height = (!currentAnimal) ? 0 : 150.0f;
		// Each button is 40 units tall, so 5 animations give 200.
		float buttons_height = animationNames.Length * 40;
		scrollPos = GUI.BeginScrollView(new Rect(5, 20, 180, winRect.height - 40), scrollPos, new Rect(10, 10, model_height, buttons_height));
		animationSelectedIndex = GUI.SelectionGrid(new Rect(5, 20, 150, buttons_height), animationSelectedIndex, animationNames, 1);
		if(animationSelectedIndex >= 0)
		{
			PlaySelectedAnimation(animationSelectedIndex);
			// Resetting keeps the grid from reporting the same click again on the next GUI pass,
			// and lets the same button be pressed again.
			animationSelectedIndex = -1;
		}
		GUI.EndScrollView();
	}

	
	void OnGUI()
	{
		if(currentAnimal == null || !Settings.Instance.ShowGUI || Settings.Instance.noWebCam)
			return;

		float height = (!currentAnimal) ? 0 : 200.0f;
		// Room for the buttons plus 60 for the frame: 3 animations need 180, while 8 need 380 and
		// are capped at 300.
		float heightRequired = animationNames.Length * 40 + 60;
		float windowHeight = Mathf.Min(heightRequired, 300);
		// GUI.Window returns the rect after dragging; storing it keeps the moved position, and the
		// height is recomputed each pass.
		winRect = GUI.Window(0, new Rect(winRect.x, winRect.y, winRect.width, windowHeight), CreateWindow, "Animations");
	}
}
