/*
 * Draws a box outline as four Vectrosity lines parented to this object and scrolls their texture
 * every frame to animate them. DrawBoundingBox builds the lines from the corner arrays passed in
 * and sets drawn. ClearLines stops and destroys the lines and resets drawn. Update animates only
 * while drawn is set and all four lines exist.
 */
using UnityEngine;
using Vectrosity;

public class CBoundingBox : MonoBehaviour {

    public Material lineMaterial;
    public bool drawn = false;

    private VectorLine line1 = null;
    private VectorLine line2 = null;
    private VectorLine line3 = null;
    private VectorLine line4 = null;

    /// <summary>
    /// Texture repeat along each line; multiplyFactor and modFactor set the scroll speed and the
    /// wrap length.
    /// </summary>
    public float textureScale = 4;
    [HideInInspector]
    public float multiplyFactor = 2.0f;
    public float modFactor = 1.0f;

    // Use this for initialization
    void Start () 
    {

	
	}

    void OnEnable()
    {
        // Lines are drawn against the camera CTools reports as active, and this is set again on
        // every enable.
        VectorLine.SetCamera3D(CTools.GetActiveCamera());
    }
	
	// Update is called once per frame
	void Update () {

        if (drawn && line1 != null && line2 != null && line3 != null && line4 != null)
        {
            // The C# remainder keeps the sign, so the offset cycles within (-1, 0]. At time 1.3
            // with factors 2 and 1, -2.6 % 1 = -0.6.
            line1.SetTextureScale(textureScale, -Time.time * multiplyFactor % modFactor);
            line2.SetTextureScale(textureScale, -Time.time * multiplyFactor % modFactor);
            line3.SetTextureScale(textureScale, -Time.time * multiplyFactor % modFactor);
            line4.SetTextureScale(textureScale, -Time.time * multiplyFactor % modFactor);
        }

	}

    public void DrawBoundingBox(Vector3[] points1, Vector3[] points2, Vector3[] points3, Vector3[] points4)
    {
        if (lineMaterial == null)
        {
            lineMaterial = MakeLineMaterial();
        }

        // Each line is named after this object plus 1 to 4, with a width of 4.
        line1 = new VectorLine(gameObject.name + "1", points1, lineMaterial, 4.0f, LineType.Continuous);
        line2 = new VectorLine(gameObject.name + "2", points2, lineMaterial, 4.0f, LineType.Continuous);
        line3 = new VectorLine(gameObject.name + "3", points3, lineMaterial, 4.0f, LineType.Continuous);
        line4 = new VectorLine(gameObject.name + "4", points4, lineMaterial, 4.0f, LineType.Continuous);

        line1.vectorObject.transform.parent = this.transform;
        line2.vectorObject.transform.parent = this.transform;
        line3.vectorObject.transform.parent = this.transform;
        line4.vectorObject.transform.parent = this.transform;


        VectorLine.SetCamera3D(CTools.GetActiveCamera());
        // Each line is then redrawn automatically in 3D; ClearLines stops this before destroying
        // the lines.
        line1.Draw3DAuto();
        line2.Draw3DAuto();
        line3.Draw3DAuto();
        line4.Draw3DAuto();

        
        drawn = true;
    }

    public void ClearLines()
    {
        if (drawn == true)
        {
            if (line1 != null)
                line1.StopDrawing3DAuto();
            if (line2 != null)
                line2.StopDrawing3DAuto();
            if (line3 != null)
                line3.StopDrawing3DAuto();
            if (line4 != null)
                line4.StopDrawing3DAuto();

            if (line1 != null)
                VectorLine.Destroy(ref line1, line1.vectorObject);
            if (line2 != null)
                VectorLine.Destroy(ref line2, line2.vectorObject);
            if (line3 != null)
                VectorLine.Destroy(ref line3, line3.vectorObject);
            if (line4 != null)
                VectorLine.Destroy(ref line4, line4.vectorObject);

            line1 = line2 = line3 = line4 = null;

            drawn = false;
        }
    }

    Material MakeLineMaterial()
    {
        // Used only when no material was assigned; it is a solid green material.
        var mat = new Material(Shader.Find("Solid Color"));



        mat.color = Color.green;

        
        return mat;
    }
}
