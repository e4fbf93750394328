using UnityEngine;

/// <summary>
/// The screen area the pointer is confined to (the right half in side-by-side stereo), through the
/// device's system cursor clip.
/// </summary>
public class CMouseLimit
{
    public static readonly CMouseLimit Instance = new CMouseLimit();

    public bool IsLimiting = false;
    public Vector2 min, max;

    public void LimitMouseMovement(Vector2 pMin, Vector2 pMax)
    {
        min = pMin;
        max = pMax;
        IsLimiting = true;
        SystemCursor.Clip(min, max);
    }

    public void StopMouseLimit()
    {
        IsLimiting = false;
        SystemCursor.Release();
    }
}
