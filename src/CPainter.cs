/*
 * Turns each first-finger drag into a list of world points and passes the list to DrawVectorLine
 * when the drag ends. The drag handlers are attached only while the component is enabled, and
 * disabling it drops any unfinished stroke.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Drawing mode (enabled by GUIController.OnClicked_RB_Draw): each one-finger drag becomes a line
/// at a fixed distance in front of the active camera, kept by DrawVectorLine.
/// </summary>
public class CPainter : MonoBehaviour
{
    public Material lineMaterial;
    /// <summary>
    /// Passed as the screen z, so every point lies 1 unit in front of the active camera.
    /// </summary>
    private float distance = 1f;

    private readonly List<Vector3> points = new List<Vector3>();

    void Awake()
    {
        gameObject.AddComponent<DrawVectorLine>();
    }

    void OnEnable()
    {
        FingerGestures.OnFingerDragBegin += OnDragBegin;
        FingerGestures.OnFingerDragMove += OnDragMove;
        FingerGestures.OnFingerDragEnd += OnDragEnd;
    }

    void OnDisable()
    {
        FingerGestures.OnFingerDragBegin -= OnDragBegin;
        FingerGestures.OnFingerDragMove -= OnDragMove;
        FingerGestures.OnFingerDragEnd -= OnDragEnd;
        points.Clear();
    }

    Vector3 World(Vector2 screenPos)
    {
        return CTools.GetActiveCamera().ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, distance));
    }

    void Add(Vector2 screenPos)
    {
        Vector3 p = World(screenPos);
        // A point equal to the previous one is skipped, for example while the finger rests.
        if (points.Count == 0 || points[points.Count - 1] != p) points.Add(p);
    }

    void OnDragBegin(int fingerIndex, Vector2 fingerPos, Vector2 startPos)
    {
        if (fingerIndex != 0) return;
        points.Clear();
        Add(startPos);
        Add(fingerPos);
    }

    void OnDragMove(int fingerIndex, Vector2 fingerPos, Vector2 delta)
    {
        // Moves that arrive with no stroke started are ignored.
        if (fingerIndex == 0 && points.Count > 0) Add(fingerPos);
    }

    void OnDragEnd(int fingerIndex, Vector2 fingerPos)
    {
        if (fingerIndex != 0 || points.Count == 0) return;
        Add(fingerPos);
        // A stroke needs at least two distinct points, so a drag that never leaves its start draws
        // nothing.
        if (points.Count > 1) DrawVectorLine.Instance.Draw(points.ToArray(), lineMaterial);
        points.Clear();
    }
}
