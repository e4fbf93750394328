/*
 * Holds a project's asset id and the IOManager handle of the object made for it. LoadAllObjects is
 * a coroutine that waits for AssetManager to look up the object info for AssetId. If nothing is
 * found, it sets ItemId to -1, logs the error and shows a native message. Otherwise it
 * instantiates the object through IOManager, keeps the returned handle, and at once releases that
 * instance when IOManager reports one.
 */
using System.Collections;
using UnityEngine;
using JsonFx.Json;

public class CProject
{
    /// <summary>
    /// Lets a CProject be tested as a bool, as in `if (project)`; any non-null reference is true.
    /// </summary>
    public static implicit operator bool(CProject project) {
        return !ReferenceEquals(project, null);
    }

	public CProject() {
		AssetId = string.Empty;
	}

	public CProject(int pStepsCount) {
		SetupSteps();
	}
	
	public string AssetId { get; set; }	
	public int ItemId { get; set; }

    public void OnDeserialize() {

    }

	// set the content of 1st step
	private void SetupSteps () {

	}

	// tools for moderators
	public void AddStep() {

	}
	public void InsertStep() {

	}
	public void RemoveStepAt(int pStepNo) {

	}

	private float curprog;
	private float remaining;
    public IEnumerator LoadAllObjects() {

        curprog = LoadingProgressController.Instance.progressImage.fillAmount;

        CObjectInfo oi = null;
        // oi is filled only by the callback, so it stays null if GetObjectInfo finishes without
        // calling it.
        yield return AssetManager.Instance.StartCoroutine(AssetManager.GetObjectInfo(AssetId, delegate (CObjectInfo result) {
            oi = result;
        }));
        
        if (!oi) {
            ItemId = -1; // no object

            var errmsg = string.Format("Failed to find object \"{0}\" in assetbundle.", AssetId);
            Debug.LogError(errmsg);
            new MobileNativeMessage("", errmsg);
            yield break;
        }

        // The handle IOManager returns is kept in ItemId and is the key for GetInstantiatedObject
        // and ReleaseObject.
        ItemId = IOManager.Instantiate(string.Empty, ((GameObject)oi._object).transform, EnumObjectType.COMMONOBJECT);
        if (IOManager.GetInstantiatedObject(ItemId) != null)
            IOManager.ReleaseObject(ItemId);

        yield return null;
    }


    #region HELPER_FUNCTIONS

    // Management of hightlightable objects
    void make_highlightable(Transform t) {
        // Walks depth first, so every descendant that has a Collider, not just direct children,
        // gets a CHighlight.
        if (t.childCount > 0)
            for (int i = 0; i < t.childCount; i++)
                make_highlightable(t.GetChild(i));

        if (t.gameObject.GetComponent<Collider>()) {
            t.gameObject.AddComponent<CHighlight>();
        }
    }
    #endregion

}
