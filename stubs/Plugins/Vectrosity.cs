// Stands in for the Vectrosity line-drawing plug-in (namespace Vectrosity): a VectorLine keeps its
// points, material, width, type, texture scale and auto-draw state and owns a GameObject named after
// the line; nothing is rendered.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
    public enum LineType { Continuous, Discrete }

    public class VectorLine
    {
        public static Camera camera3D;
        public string name;
        public List<Vector3> points3;
        public Material material;
        public float lineWidth;
        public LineType lineType;
        public GameObject vectorObject;
        public float textureScale = 1f, textureOffset;
        public bool drawing3DAuto;

        public VectorLine(string name, Vector3[] points, Material material, float width, LineType lineType)
        {
            this.name = name;
            points3 = new List<Vector3>(points);
            this.material = material;
            lineWidth = width;
            this.lineType = lineType;
            vectorObject = new GameObject(name);
        }

        public static void SetCamera3D(Camera camera) { camera3D = camera; }

        public void SetTextureScale(float scale, float offset)
        {
            textureScale = scale;
            textureOffset = offset;
        }

        public void Draw3DAuto() { drawing3DAuto = true; }
        public void StopDrawing3DAuto() { drawing3DAuto = false; }

        // Destroys the line's object (and the given one) and clears the caller's reference.
        public static void Destroy(ref VectorLine line, GameObject go)
        {
            if (line != null && line.vectorObject != null && line.vectorObject != go) Object.Destroy(line.vectorObject);
            if (go != null) Object.Destroy(go);
            line = null;
        }
    }
}
