/*
 * Makes a tapped part see-through and a double-tapped part opaque again. A single tap finds the
 * part with the laser in the toggle_ovr view, or by screen position otherwise. MakeTransparent
 * then stores the part's original materials in CStore.MaterialData, swaps in transparent copies
 * and fades their alpha from 1 to 0.3 with iTween, or sets it at once when tweens are off. A
 * double tap fades alpha back to 1, and OnUndoTransparencyComplete destroys the copies, puts the
 * stored materials back and removes the entry. That entry marks a part as already transparent, so
 * tapping it again does nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class CTransparency : MonoBehaviour {

	/// <summary>
	/// Set by both tap handlers; the undo callbacks act on whichever part it holds when they run.
	/// </summary>
	private GameObject target;
	// Parts whose fade is running. Each tween's updates go to all of them, and a part leaves the
	// list when its own tween completes, so a second tap does not take over the first part's fade.
	private List<GameObject> fading = new List<GameObject>();
	private CHighlight hl;
	/// <summary>
	/// Alpha a tapped part ends at.
	/// </summary>
	private static float fixed_transparency = 0.3f;

	private void OnEnable()
	{
		FingerGestures.OnFingerTap += FG_OnFingerTap;
		FingerGestures.OnFingerDoubleTap += FG_OnFingerDoubleTap;
	}
	
	private void OnDisable()
	{
		FingerGestures.OnFingerTap -= FG_OnFingerTap;
		FingerGestures.OnFingerDoubleTap -= FG_OnFingerDoubleTap;
	}
	
	//Message Callbacks
	private void FG_OnFingerTap(int fingerIndex, Vector2 fingerPos)
	{
		if( GUIController.Instance.IsInDrawingMode )
			return;

		// Only the first finger's tap counts.
		if (fingerIndex != 0) return;

		if(GUIController.Instance.mainController.toggle_ovr){
			GameObject hitobj = CTools.GetLaserHitObject();
			if(hitobj != null){
				target = hitobj;
				MakeTransparent(target, fixed_transparency);
			}
			return;
		}

		if(GUIController.Instance.selectedMode == GUIController.EnumSelectionMode.SBSMode){
			// Side-by-side mode shifts x by half the screen width: on a 1920-wide screen, a tap at
			// 300 becomes 1260.
			fingerPos.x = fingerPos.x + Screen.width/2;
		}

		target = CTools.GetHitObject(fingerPos);
		if(target != null){
			MakeTransparent ( target, fixed_transparency );
		}
	}

	private void MakeTransparent (GameObject target, float transparency)
	{
		HelpPanelController.Instance.OnCompleteTouch("tag_glassy");
		Material[] mats = target.GetComponent<Renderer>().materials;

		// A part already in the store is transparent already, so the whole swap is skipped.
		if (!CStore.MaterialData.ContainsKey(target))
		{
			CStore.MaterialData.Add(target, mats);
			List<Material> newMats = new List<Material>();
			foreach(Material mat in mats) {
				// The copies start fully opaque, so the fade begins from what was visible without
				// a jump.
				Material transMat = GetTransparentMaterial(mat, 1.0f);
				newMats.Add(transMat);
			}
			AudioManager.PlayOneShot(AudioThemes.GetAudioClip(AudioThemes.EnumAudioType.Glassy));
			target.GetComponent<Renderer>().materials = newMats.ToArray();
			// Added before the tween starts so its first update reaches this part.
			fading.Add(target);
			if(CTools.ActivityTweensEnabled()){
				// After a 0.3 s delay the alpha runs from 1 to the target in 0.1 s; updates and
				// completion come back to this object, and the part is passed to
				// OnTransparencyComplete.
				iTween.ValueTo(
					target,
					iTween.Hash
					(
						"from", 1.0f,
						"to", transparency,
						"time", 0.1f,
						"delay", 0.3f,
						"onupdate", "OnTransparencyUpdate",
						"onupdatetarget", this.gameObject,
						"oncomplete", "OnTransparencyComplete",
						"oncompletetarget", this.gameObject,
						"oncompleteparams", target
						)
					);
			}
			else{
				// Without tweens the final alpha is set at once and the part leaves the fading
				// list straight away.
				OnTransparencyUpdate(transparency);
				OnTransparencyComplete(target);
			}

		}//if(!containsKey())
	}//MakeTransparent()

	private void OnTransparencyComplete(GameObject part)
	{
		fading.Remove(part);
	}

	private void OnTransparencyUpdate(float val)
	{
		foreach(GameObject part in fading)
		foreach(Material mat in part.GetComponent<Renderer>().materials){
			Color clr = mat.color;
			clr.a = val;
			mat.color = clr;
		}
	}

	/// <summary>
	/// Matching is by substring, so the order of the checks matters. "Bumped Specular" also
	/// contains "Specular", and "Bumped Diffuse" also contains "Diffuse". A shader that is already
	/// transparent is copied as is, and so is any shader name not listed.
	/// </summary>
	private Material GetTransparentMaterial (Material mat, float transparency)
	{

		Material newMat = null;

		// A shader that is already transparent keeps its own alpha here; the fade later sets it.
		if (mat.shader.name.Contains ("Transparent")) {
			return new Material(mat);
		}

		if (mat.shader.name.Contains ("Bumped Specular")) {
			newMat = new Material(Shader.Find("Transparent/Bumped Specular"));
			newMat.CopyPropertiesFromMaterial(mat);
			newMat.color = MakeTransparentColor(mat.color, transparency);
		}
		else if (mat.shader.name.Contains ("Bumped Diffuse")){
			newMat = new Material(Shader.Find("Transparent/Bumped Diffuse"));
			newMat.CopyPropertiesFromMaterial(mat);
			newMat.color = MakeTransparentColor(mat.color, transparency);
		}
		else if (mat.shader.name.Contains ("Specular")){
			newMat = new Material(Shader.Find("Transparent/Specular"));
			newMat.CopyPropertiesFromMaterial(mat);
			newMat.color = MakeTransparentColor(mat.color, transparency);
		}
		else if(mat.shader.name.Contains("Diffuse")){
			newMat = new Material(Shader.Find("Transparent/Diffuse"));
			newMat.CopyPropertiesFromMaterial(mat);
			newMat.color = MakeTransparentColor(mat.color, transparency);
		}
		else if(mat.shader.name.Contains("VertexLit")){
			newMat = new Material(Shader.Find("Transparent/VertexLit"));
			newMat.CopyPropertiesFromMaterial(mat);
			newMat.color = MakeTransparentColor(mat.color, transparency);
		}

		// A shader not listed gets a plain copy, and whether the alpha shows then depends on that
		// shader.
		return newMat ?? new Material(mat);
	}

	/// <summary>
	/// Keeps red, green and blue, and replaces only the alpha.
	/// </summary>
	private Color MakeTransparentColor (Color clr, float transparency)
	{
		return new Color (clr.r, clr.g, clr.b, transparency);
	}

	private void FG_OnFingerDoubleTap(int fingerIndex, Vector2 fingerPos)
	{
		if( GUIController.Instance.IsInDrawingMode )
			return;

		// Only a double tap whose index equals LEFT_MOUSE_BUTTON is handled.
		if (fingerIndex ==FingerGestures.LEFT_MOUSE_BUTTON)
		{
			// The part is found as a tap finds it: the laser in the toggle_ovr view, and the
			// position shifted in side-by-side mode.
			if(GUIController.Instance.selectedMode == GUIController.EnumSelectionMode.SBSMode)
				fingerPos.x = fingerPos.x + Screen.width/2;
			GameObject target = GUIController.Instance.mainController.toggle_ovr ? CTools.GetLaserHitObject() : CTools.GetHitObject(fingerPos);
			if(target != null)
			{
				this.target = target;
				AudioManager.PlayOneShot(AudioThemes.GetAudioClip(AudioThemes.EnumAudioType.Glassy_u));
				UndoTransparency(this.target);
			}
		}
	}

	private void UndoTransparency(GameObject child)
	{
		try
		{
			if(CTools.ActivityTweensEnabled()){
				// The fade starts from the current alpha of the part's first material, so an undo
				// during a fade does not jump.
				iTween.ValueTo(
					child,
					iTween.Hash
					(
						"from", child.GetComponent<Renderer>().material.color.a,
						"to", 1.0f,
						"time", 0.1f,
						"onupdate", "OnUndoTransparencyUpdate",
						"onupdatetarget", this.gameObject,
						"oncomplete", "OnUndoTransparencyComplete",
						"oncompletetarget", this.gameObject
						)
					);
			}
			else{
				// Without tweens the original materials come back at once, so no alpha steps are
				// needed.
				OnUndoTransparencyComplete();
			}
		}
		catch(System.Exception e)
		{
			Debug.LogError(e);
		}
	}

	private void OnUndoTransparencyComplete()
	{
		// A part that was never made transparent has no entry and is left alone.
		if (!CStore.MaterialData.ContainsKey(target))
			return;

		Material[] orig_materials =  (Material[])CStore.MaterialData[target];
		Material[] trans_materials = target.GetComponent<Renderer>().materials;
		for(int i = 0; i < trans_materials.Length; i++)
		{
			// The transparent copies belong to this script and are destroyed before the originals
			// go back.
			Object.Destroy(trans_materials[i]);
			trans_materials[i] = null;
		}
		target.GetComponent<Renderer>().materials = orig_materials;
		// Removing the entry lets a later tap make the part transparent again.
		CStore.MaterialData.Remove(target);
	}

	private void OnUndoTransparencyUpdate(float val)
	{
		foreach(Material mat in target.GetComponent<Renderer> ().materials){
			Color clr = mat.color;
			clr.a = val;
			mat.color = clr;
		}
	}
	
}
