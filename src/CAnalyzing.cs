/*
 * Lets the user tap a 3D object to isolate it for close inspection, then return. While the
 * component is enabled, a tap starts StartAnalyzing. It ignores taps over UI, raycasts from the
 * pointer, saves the hit object's local pose and moves it to the "Analyzing" layer.
 * setAnalyzingView then freezes orbiting, turns highlighting off, limits the camera to that layer
 * and enables the zoomer. Escape leads to AnimateBack, which calls goBackToMainView after 0.3 s to
 * restore the pose, layer, camera mask and field of view. The saved values are single fields, so
 * one object is analyzed at a time.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;

public class CAnalyzing : MonoBehaviour 
{
	public bool isInAnalyzingMode = false;
	public TTGUIHandler guihandler;
	private GameObject maincamgo;
	private Camera maincam;
	private GameObject hitObject;
	private Vector3 originalPosition;
	private Quaternion originalRotation;
	/// <summary>
	/// Filled in setAnalyzingView and written back to the camera in goBackToMainView.
	/// </summary>
	private int culling_mask_bak;
	private float fov_bak;

	void Start()
	{
		maincam = CTools.GetMainCamera();
		maincamgo = maincam.gameObject;
		GUIController.Instance.tbOrbit.Freeze(false);
	}
	
	void OnEnable()
	{
		HighlightManager.CanHighlight = true;

		// Paired with the removal in OnDisable, so re-enabling does not add a second handler.
		FingerGestures.OnTap += FingerGestures_OnTap;
	}

	void OnDisable()
	{
		HighlightManager.CanHighlight = false;
		FingerGestures.OnTap -= FingerGestures_OnTap;
	}

	//is called both for Mouse clicks(Desktop) and Finger taps(Mobile)
	void FingerGestures_OnTap (Vector2 fingerPos)
	{
		StartCoroutine( StartAnalyzing() );
	}
	
	void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape) && isInAnalyzingMode)
		{
			// SendMessage reaches AnimateBack on every component of this GameObject that defines
			// it.
			SendMessage("AnimateBack");
		}
	}

	bool isGUIEvent()
	{
		bool isGUIOverlayed = false;
		
		// With touches present, the first finger's id is checked; otherwise the mouse pointer is.
		if(Input.touchCount > 0)
		{
			if( EventSystem.current.IsPointerOverGameObject( Input.touches[0].fingerId ) )
				isGUIOverlayed = true;
		}
		else
		{
		
			if( EventSystem.current.IsPointerOverGameObject() )
				isGUIOverlayed = true;
		}
			
		return isGUIOverlayed;
	}
	
	IEnumerator StartAnalyzing()
	{
		//If GUI Touch
		if(isGUIEvent()){
			yield break;
		}

		Ray ray = maincam.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;

		// Taps are ignored during analyzing mode, so the saved pose of the current object is not
		// overwritten.
		if (Physics.Raycast (ray, out hit) == true && isInAnalyzingMode == false) 
		{
			// The object analyzed before goes back to the Default layer.
			if(hitObject)
				hitObject.layer = LayerMask.NameToLayer("Default");

			hitObject = hit.transform.gameObject;
			originalPosition = hitObject.transform.localPosition;
			originalRotation = hitObject.transform.localRotation;
			hitObject.layer = LayerMask.NameToLayer("Analyzing");

			GUIController.Instance.analyzingObject = hitObject;

			CTools.GetMainCamera().transform.LookAt(hitObject.transform);
			setAnalyzingView();
		}

		yield return null;
	}

	private void setAnalyzingView()
	{
		HelpPanelController.Instance.OnCompleteTouch("tag_analyze");
		AudioManager.PlayOneShot(AudioThemes.GetAudioClip(AudioThemes.EnumAudioType.Analyze));
		isInAnalyzingMode = true;
		
		//Getting Information
		string title = LanguageManager.GetChildTitle(GUIController.Instance.SelectedTextureName, hitObject.gameObject.name);
		string desc = LanguageManager.GetChildDesc(GUIController.Instance.SelectedTextureName, hitObject.gameObject.name);

		GUIController.Instance.tbOrbit.Freeze(true);
		HighlightManager.Highlight(hitObject, false);
		HighlightManager.CanHighlight = false;

		//Camera Culling on the object
		culling_mask_bak = maincam.cullingMask;
		// Shifting 1 by the layer index builds a mask with only that bit, so the camera renders
		// just the analyzed object.
		maincam.cullingMask = 1 << LayerMask.NameToLayer("Analyzing");
		fov_bak = maincam.fieldOfView;

		GUIController.Instance.AnalyzingZoomer.enabled = true;
	}


	public void goBackToMainView()
	{
		isInAnalyzingMode = false;
		AudioManager.PlayOneShot(AudioThemes.GetAudioClip(AudioThemes.EnumAudioType.Analyze_u));
		GUIController.Instance.tbOrbit.Freeze(false);
		HighlightManager.CanHighlight = true;
		// hitObject is set here; AnimateBack returns early when it is null.
		hitObject.transform.localPosition = originalPosition;
		hitObject.transform.localRotation = originalRotation;
		hitObject.layer = LayerMask.NameToLayer("Default");
		GUIController.Instance.AnalyzingZoomer.enabled = false;

		maincam.cullingMask = culling_mask_bak;
		maincam.fieldOfView = fov_bak;

	}

	public void AnimateBack()
	{
		if(hitObject == null)
			return;

		// Invoke calls the method by name after the delay.
		Invoke("goBackToMainView", 0.3f);
	}

}
