/*
 * Keeps the single active CProject in CurrentProject. LoadProject is a coroutine that downloads
 * the project JSON, deserializes it with fastJSON and stores the result as current. It then makes
 * sure the project asset bundle is cached before handing it to GUIController. CloseProject flushes
 * IOManager's objects and clears the current project.
 */
using UnityEngine;
using System.Collections;

using fastJSON;


public static class ProjectManager {

    public static CProject CurrentProject;

	public static CProject NewProject(int pStepsCount) {
        CurrentProject = new CProject(pStepsCount);
        return CurrentProject;
    }

	public static IEnumerator LoadProject (string pUrl) {

        var www = new WWW(pUrl);
        yield return www;

        MsgBoxController.Instance.SetProgressValue(0.1f);

        // On a download error, the message box closes, the native error message appears half a
        // second later, and CurrentProject is left as it was.
        if (!string.IsNullOrEmpty(www.error)) {

            Debug.LogError("WWW-ERROR with URL: " + www.url);

            MsgBoxController.Instance.CloseMessageBox();

            yield return new WaitForSeconds(0.5f);

            new MobileNativeMessage(string.Empty, www.error);
            www.Dispose();
            yield break;
        }

		// Assign Project Contents as per the Asset's details
		CProject Project = null;
        string text = www.text;
        www.Dispose();
        www = null;

        // A parse failure is only logged, so CurrentProject becomes null while the asset bundle is
        // still fetched below.
        try {
            Project = JSON.Instance.ToObject<CProject>(text);
        }
        catch (System.Exception e) {
            Debug.LogException(e); 
        }

        CurrentProject = Project;

		// extract all(objects, textures, materials) needed for this project
        var assetBundle = AssetBundleManager.GetAssetBundle(GUIController.ProjectAssetBundleUrl, 1);
        if (!assetBundle) {

            yield return GUIController.Instance.StartCoroutine(AssetBundleManager.DownloadAssetBundle(GUIController.ProjectAssetBundleUrl, 1));
        }

        // Looked up again because the first lookup returned nothing whenever a download was
        // needed.
        assetBundle = AssetBundleManager.GetAssetBundle(GUIController.ProjectAssetBundleUrl, 1);
        MsgBoxController.Instance.AddProgressValue(0.2f);

        GUIController.ProjectAssetBundle = assetBundle;
        yield return null;
	}

    public static void CloseProject() {

        IOManager.FlushObjects();

        CurrentProject = null;
    }
}
