using UnityEngine;

/// <summary>
/// Added to the main camera by LoadPreview.AR_Preview: puts up the camera background plane
/// "CamBGPlane" and starts the loaded project, as DTPreview does. The plane goes with it.
/// </summary>
public class ARPreview : MonoBehaviour
{
    private GameObject bgPlane;

    void Start()
    {
        bgPlane = new GameObject("CamBGPlane");

        GUIController.Instance.InitStep(0, 1);
        GUIController.Instance.PrepareStepEx();
    }

    void OnDestroy()
    {
        if (bgPlane)
            Destroy(bgPlane);
    }
}
