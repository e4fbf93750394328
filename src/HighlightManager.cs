using UnityEngine;

/// <summary>
/// Turns a part's highlight tint on or off through its CHighlight; turning on only while
/// CanHighlight.
/// </summary>
public static class HighlightManager
{
    public static bool CanHighlight;

    // Nothing to prepare: CHighlight is added to a part when it is first highlighted.
    public static void Init()
    {
    }

    public static void Highlight(GameObject go, bool on)
    {
        if (!go || (on && !CanHighlight))
            return;

        var h = go.GetComponent<CHighlight>();
        if (!h && on)
            h = go.AddComponent<CHighlight>();

        if (h)
            h.SetHighlight(on);
    }
}
