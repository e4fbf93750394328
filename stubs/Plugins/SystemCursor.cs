// Stands in for the device's system cursor clip (the operating system's call that confines the
// pointer to a screen rectangle; Unity has none): while a clip holds, the engine stand-in's Input
// keeps the mouse and touch positions inside it.
using UnityEngine;

public static class SystemCursor
{
    static bool clipped;
    static Vector2 min, max;

    public static void Clip(Vector2 pMin, Vector2 pMax) { min = pMin; max = pMax; clipped = true; }
    public static void Release() { clipped = false; }

    internal static Vector2 Confine(Vector2 p) => clipped ? new Vector2(Mathf.Clamp(p.x, min.x, max.x), Mathf.Clamp(p.y, min.y, max.y)) : p;
}
