using UnityEngine;
using Vectrosity;
using System.Collections.Generic;

/// <summary>
/// Keeps the lines drawn by CPainter (added by it to the main camera); ClearAll and
/// OnModelUnloaded remove them.
/// </summary>
public class DrawVectorLine : MonoBehaviour
{
    public static DrawVectorLine Instance;

    private readonly List<VectorLine> lines = new List<VectorLine>();

    private DrawVectorLine()
    {
        Instance = this;
    }

    public void Draw(Vector3[] points, Material material)
    {
        VectorLine line = new VectorLine("Drawing" + lines.Count, points, material, 4.0f, LineType.Continuous);
        VectorLine.SetCamera3D(CTools.GetActiveCamera());
        line.Draw3DAuto();
        lines.Add(line);
    }

    public void ClearAll()
    {
        foreach (VectorLine l in lines)
        {
            VectorLine line = l;
            line.StopDrawing3DAuto();
            VectorLine.Destroy(ref line, line.vectorObject);
        }
        lines.Clear();
    }

    public void OnModelUnloaded()
    {
        ClearAll();
    }
}
