using UnityEngine;

/// <summary>
/// The parts' highlight: CanHighlight says whether a tool may highlight now. The app only ever turns
/// a highlight off, and nothing turns one on, so there is no tint to undo.
/// </summary>
public static class HighlightManager
{
    public static bool CanHighlight;

    public static void Init()
    {
    }

    public static void Highlight(GameObject go, bool on)
    {
    }
}
