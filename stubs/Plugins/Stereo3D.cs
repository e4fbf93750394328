// Stands in for the Stereoskopix s3d stereoscopic camera package: components holding the settings the
// app writes; no stereo rendering.
using UnityEngine;

public enum mode3D { sideBySide, Anaglyph }
public enum anaType { color }
public enum converge { Percent, Center, Click, Mouse, Object }

public class s3dCamera : MonoBehaviour
{
    public mode3D format3D = mode3D.sideBySide;
    public anaType anaglyphOptions = anaType.color;
    public float interaxial = 65f;
    public float zeroPrlxDist = 3f;
    public bool sideBySideSqueezed;
    public bool usePhoneMask;
    public bool useStereoShader;
    public Material stereoMaterial;
    public GameObject depthPlane;
}

public class s3dDepthInfo : MonoBehaviour { }

public class s3dAutoDepth : MonoBehaviour
{
    public converge convergenceMethod = converge.Center;
}

public class s3dGuiCursor : MonoBehaviour
{
    public bool hidePointer;
}
