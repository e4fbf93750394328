using UnityEngine;

/// <summary>
/// The AR-mode GUI for the model shown in AR: StartGUI attaches it to the model, StopGUI detaches it.
/// </summary>
public class CARGUI
{
    public static readonly CARGUI Instance = new CARGUI();

    private Transform target;

    public void StartGUI(Transform t)
    {
        target = t;
    }

    public void StopGUI()
    {
        target = null;
    }

    public bool IsActiveGUI()
    {
        return target != null;
    }
}
