using UnityEngine;

/// <summary>
/// Added to the main camera by LoadPreview.DT_Preview: starts the loaded project in the 3D view,
/// which ends the model load (PrepareStepEx queues OnFinishedAllOrders).
/// </summary>
public class DTPreview : MonoBehaviour
{
    void Start()
    {
        GUIController.Instance.InitStep(0, 1);
        GUIController.Instance.PrepareStepEx();
    }
}
