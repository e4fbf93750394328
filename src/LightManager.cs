using UnityEngine;

/// <summary>
/// Lights of the loaded model: in AR a model's own light object is switched on.
/// </summary>
public static class LightManager
{
    public static void Init()
    {
    }

    public static void ARifyLight(Light light)
    {
        if (light)
            light.enabled = true;
    }
}
