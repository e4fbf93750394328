/*
 * Drives each 3D tool on the opened Heart model: a test picks a tool with Press, acts on parts
 * through their current screen coordinates, then reads part transforms, material alpha, layers,
 * the orbit's yaw and message-box text. Host.Seconds and Host.Frames after an action let its
 * animation or removals finish before the checks, and V3 compares positions within a tolerance.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static World;

// The 3D tools on the opened Heart model, through the scene's buttons and taps.
public class ToolTests
{
    static GUIController G => GUIController.Instance;
    /// <summary>
    /// The loaded model is the first child of /ARObject, and a part name is looked up among that
    /// model's direct children.
    /// </summary>
    static Transform P(string n) => Find("/ARObject").transform.GetChild(0).Find(n);
    static Vector3 S(string n) => Camera.main.WorldToScreenPoint(P(n).position);
    /// <summary>
    /// Rounds the part's screen point to whole pixels as "x y" for tap, drag and doubletap
    /// commands; e.g. (640.4, 379.6) gives "640 380".
    /// </summary>
    static string At(string n) { var s = S(n); return (int)Mathf.Round(s.x) + " " + (int)Mathf.Round(s.y); }
    static void Tap(string n) { Do("tap " + At(n)); Host.Seconds(0.5f); }
    /// <summary>
    /// Names without a slash are right-bar buttons; names with one are taken under /PanelsCanvas,
    /// e.g. "BottomBar/Explode" or "PaintBar/Done".
    /// </summary>
    static void Press(string b) => Do("press /PanelsCanvas/" + (b.Contains('/') ? b : "RightBar/" + b));
    static float Yaw => G.tbOrbit.yaw;
    static float Alpha(string n) => P(n).GetComponent<Renderer>().sharedMaterials[0].color.a;
    static string Msg => MsgBoxController.Instance.txtMessage.text;
    static readonly string[] Parts = { "Right_Atrium", "Left_Atrium", "Right_Ventricle", "Left_Ventricle", "Aorta" };

    [Fact]
    public void PeelDragsAPartAndOrbitTurnsOnEmptySpace()
    {
        OpenModel();
        Press("Peel");
        Vector3 a = S("Aorta"), home = P("Aorta").localPosition;
        Do("drag 640 380 740 380");
        Assert.Equal(0f, Yaw);                              // orbit frozen while a part is dragged
        // The part follows the pointer exactly: the 100-pixel drag moves its screen point by (100,
        // 0, 0), within half a pixel.
        Assert.Equal(a + new Vector3(100, 0, 0), S("Aorta"), new V3(0.5f));
        // A double tap on a moved part sends it back to its local start.
        Do("doubletap " + At("Aorta")); Host.Seconds(1);
        Assert.Equal(home, P("Aorta").localPosition, new V3(1e-3f));
        Do("drag 640 380 740 380");
        CAnimationStyle.ApplyAnimation(null, P("Aorta"), "{}").OnEndAnimation(); Host.Seconds(1);   // the style's end puts it back
        Assert.Equal(home, P("Aorta").localPosition, new V3(1e-3f));
        Do("drag 640 380 740 380", "drag " + At("Left_Atrium") + " 900 200", "press /PanelsCanvas/RightHandle");
        Press("PeelUndo"); Host.Seconds(1);
        Assert.Equal(home, P("Aorta").localPosition, new V3(1e-3f));
        Assert.Equal(new Vector3(0.6f, 0.6f, 0), P("Left_Atrium").localPosition, new V3(1e-3f));
        // On empty space the drag orbits: 200 pixels take the yaw to 50 degrees, 0.25 degrees per
        // pixel, while the camera stays 8.2 units from (0, 1, 0).
        Do("drag 100 100 300 100");
        Assert.Equal(50f, Yaw, 2);
        Assert.Equal(8.2f, Vector3.Distance(Camera.main.transform.position, new Vector3(0, 1, 0)), 2);
    }

    [Fact]
    public void GlassyFadesAPartAndKeepsTheOriginals()
    {
        OpenModel();
        Press("Glassy");
        Tap("Aorta"); Host.Seconds(0.5f);
        Assert.Equal(0.3f, Alpha("Aorta"), 3);
        // CStore.MaterialData maps each faded object to its original materials; the array taken
        // here is compared by reference below.
        var orig = (Material[])CStore.MaterialData[P("Aorta").gameObject];
        Tap("Aorta");                                       // a second tap keeps the stored originals
        Assert.Same(orig, CStore.MaterialData[P("Aorta").gameObject]);
        Assert.Equal(1f, orig[0].color.a);
        Do("doubletap " + At("Aorta")); Host.Seconds(0.5f);
        // The double tap puts back the very material object that was stored, not an equal one.
        Assert.Same(orig[0], P("Aorta").GetComponent<Renderer>().sharedMaterials[0]);
        Do("set \"/Main Camera\" CMainController.toggle_ovr true", "tap 100 100"); Host.Seconds(0.5f);   // the laser picks the Aorta
        Assert.Equal(0.3f, Alpha("Aorta"), 3);
        Do("doubletap 100 100", "set \"/Main Camera\" CMainController.toggle_ovr false"); Host.Seconds(0.5f);
        Assert.Equal(1f, Alpha("Aorta"));
        // Right_Ventricle gets a new material on another shader; the fade below still expects 0.3
        // for it.
        P("Right_Ventricle").GetComponent<Renderer>().sharedMaterial = new Material(Shader.Find("Unlit/Texture"));
        Do("tap " + At("Aorta"), "tap " + At("Left_Atrium"), "tap " + At("Right_Ventricle")); Host.Seconds(0.5f);   // before the first fade ends
        Assert.All(new[] { "Aorta", "Left_Atrium", "Right_Ventricle" }, n => Assert.Equal(0.3f, Alpha(n), 3));
        Press("GlassyUndo");
        // GlassyUndo returns every part to full alpha and leaves the store empty.
        Assert.All(Parts, n => Assert.Equal(1f, Alpha(n)));
        Assert.Empty(CStore.MaterialData);
    }

    [Fact]
    public void HideThenUnhideBringsBackTheLastHidden()
    {
        OpenModel();
        Press("Hide");
        Tap("Aorta"); Tap("Left_Atrium");
        Assert.False(P("Aorta").gameObject.activeSelf);
        Assert.False(P("Left_Atrium").gameObject.activeSelf);
        // Unhide brings back only the most recently hidden part, Left_Atrium, while the Aorta
        // stays hidden.
        Press("Unhide");
        Assert.True(P("Left_Atrium").gameObject.activeSelf);
        Assert.False(P("Aorta").gameObject.activeSelf);
    }

    [Fact]
    public void ExplodeMovesPartsApartAndRefusesTitles()
    {
        OpenModel();
        var home = Parts.Select(n => P(n).localPosition).ToArray();
        var c = new Vector3(0, 0.3f, 0);                   // centre of the parts
        Press("BottomBar/Explode"); Host.Seconds(1);
        // Each part ends twice as far from the centre: a part at (0, 1.3, 0), where Reset puts the
        // Aorta, goes to (0, 0.3, 0) + (0, 1, 0) × 2 = (0, 2.3, 0).
        for (int i = 0; i < 5; i++) Assert.Equal(c + (home[i] - c) * 2, P(Parts[i]).localPosition, new V3(1e-3f));
        Press("Titles");
        // Titles is refused on an exploded model: the message shows, the action stays ROTATE and
        // the toggle stays off.
        Assert.Equal("Titles will not work on exploded model.", Msg);
        Assert.Equal(CMainController.ActionMode.ROTATE, G.mainController.activeAction);
        Assert.False(G.tglTitles.isOn);
        Press("BottomBar/Implode"); Host.Seconds(1);
        for (int i = 0; i < 5; i++) Assert.Equal(home[i], P(Parts[i]).localPosition, new V3(1e-3f));
    }

    [Fact]
    public void AnalyzeIsolatesAPartAndEscapeRestoresTheView()
    {
        OpenModel();
        Do("drag 100 100 300 100");                        // yaw 50
        Press("Analyze");
        Tap("Aorta");
        var cam = Camera.main;
        Assert.Equal(8, P("Aorta").gameObject.layer);
        // The culling mask has one bit per layer: 256 is 1 << 8, so the camera draws only layer 8,
        // where the analyzed part now sits; the -1 checked later sets every bit.
        Assert.Equal(256, cam.cullingMask);
        Assert.Same(P("Aorta").gameObject, G.analyzingObject);
        var e = cam.transform.eulerAngles;                  // still looking at the part: yaw 50, pitch up to it
        Assert.Equal(50f, e.y, 1);
        // DeltaAngle turns a raw pitch such as 357.9 into -2.1, so the check does not depend on
        // how the angle wraps.
        Assert.Equal(-2.1f, Mathf.DeltaAngle(0, e.x), 1);
        // While analyzing, drags leave the orbit's yaw at 50.
        Do("drag 100 100 300 100");
        Assert.Equal(50f, Yaw);
        Assert.True(G.AnalyzingZoomer.enabled);
        // Two fingers 200 pixels apart spread to 300, then the bare "touch" lifts them; this
        // spread brings the zoomer's distance below 8.
        Do("touch 500 300 700 300", "touch 450 300 750 300", "touch");
        Assert.True(G.AnalyzingZoomer.distance < 8f);
        // Changed so that the restore to 60 on Escape can be seen.
        cam.fieldOfView = 30;
        Host.SetKey(KeyCode.Escape, true); Host.Seconds(1);
        Assert.Equal(0, P("Aorta").gameObject.layer);
        Assert.Equal(-1, cam.cullingMask);
        Assert.Equal(60f, cam.fieldOfView);
        Assert.False(G.AnalyzingZoomer.enabled);
        // After Escape the orbit resumes from the yaw it had: 50 + 50 = 100.
        Do("drag 100 100 300 100");
        Assert.Equal(100f, Yaw);
    }

    [Fact]
    public void HighlightBoxesAndUnboxesParts()
    {
        OpenModel();
        Press("Highlight");
        Tap("Aorta");
        Assert.True(P("Aorta").GetComponent<CBoundingBox>().drawn);
        // The box is four children named after the part with 1 to 4 appended.
        Assert.Equal(new[] { "Aorta1", "Aorta2", "Aorta3", "Aorta4" }, Enumerable.Range(0, 4).Select(i => P("Aorta").GetChild(i).name));
        Tap("Aorta");                                       // single-click undo
        Assert.Null(P("Aorta").GetComponent<CBoundingBox>());
        Assert.Equal(0, P("Aorta").childCount);
        Tap("Aorta"); Tap("Left_Atrium");
        // One frame passes before the children are counted, since Unity carries out Destroy at the
        // end of a frame.
        Press("HighlightUndo"); Host.Frames(1);
        Assert.All(Parts, n => Assert.Equal(0, P(n).childCount));
    }

    [Fact]
    public void TitlesShowAndClear()
    {
        OpenModel();
        Press("Titles");
        Tap("Left_Atrium");
        Assert.Equal("Left Atrium", Get<UnityEngine.UI.Text>("/TITLER/Title_Left_Atrium").text);
        Press("ClearTitles"); Host.Frames(1);
        Assert.Equal(0, Find("/TITLER").transform.childCount);
    }

    [Fact]
    public void DrawModeHidesBarsFreezesOrbitAndDraws()
    {
        OpenModel();
        Press("BottomBar/Draw");
        Assert.True(Active("/PanelsCanvas/PaintBar"));
        Assert.DoesNotContain(new[] { "LeftBar", "RightBar", "TopBar", "BottomBar" }, b => Active("/PanelsCanvas/" + b));
        Do("drag 100 100 300 200");
        Assert.Equal(0f, Yaw);
        Assert.NotNull(Find("/Drawing0"));
        Press("PaintBar/Done");
        // Done leaves drawing mode, hides the paint bar and brings the right bar back, after which
        // drags orbit again.
        Assert.False(G.IsInDrawingMode || Active("/PanelsCanvas/PaintBar") || !Active("/PanelsCanvas/RightBar"));
        Do("drag 100 100 300 100");
        Assert.NotEqual(0f, Yaw);
    }

    [Fact]
    public void ToolsRefusedInARAndOnAnimatedModel()
    {
        OpenModel();
        // One webcam must be present before AR, and the answer "No" takes the path without the
        // image target.
        Host.WebCams = 1;
        Press("LeftBar/AR"); Do("click No");
        Assert.True(Until(() => G.selectedMode == GUIController.EnumSelectionMode.ARMode));
        Do("drag 100 100 300 100");
        Assert.Equal(0f, Yaw);
        Press("BottomBar/Draw");
        Assert.StartsWith("This feature is not available in AR mode!", Msg);
        Assert.False(G.IsInDrawingMode);
        // Set straight on the controller, the animated flag makes Peel refuse with a message and
        // keeps the action at ROTATE.
        G.IsAnimatedModel = true;
        Press("Peel");
        Assert.Equal("Cannot perform this action on\nAnimated Object!", Msg);
        Assert.Equal(CMainController.ActionMode.ROTATE, G.mainController.activeAction);
    }

    [Fact]
    public void ResetUndoesEveryTool()
    {
        OpenModel();
        Press("Glassy"); Tap("Left_Atrium");
        Press("Titles"); Tap("Aorta");
        Press("Highlight"); Tap("Right_Ventricle");
        Press("Hide"); Tap("Aorta");
        Press("BottomBar/Draw"); Do("drag 100 100 300 200"); Press("PaintBar/Done");
        Press("BottomBar/Explode"); Do("drag 100 100 300 100");
        // Before Reset a drawing, a bounding box and a fade are all present, so their removal
        // below is a real change.
        Assert.True(Find("/Drawing0") && P("Right_Ventricle").GetComponent<CBoundingBox>() && Alpha("Left_Atrium") < 1);
        Press("BottomBar/Reset"); Host.Seconds(3);
        Assert.All(Parts, n => Assert.True(P(n).gameObject.activeSelf && Alpha(n) == 1 && P(n).childCount == 0));
        Assert.Equal(new Vector3(0, 1.3f, 0), P("Aorta").localPosition, new V3(1e-3f));
        Assert.Equal(0, Find("/TITLER").transform.childCount);
        Assert.Null(Find("/Drawing0"));
        Assert.Equal(CMainController.ActionMode.ROTATE, G.mainController.activeAction);
        // The camera returns to 8.2 units in front of (0, 1, 0) with no rotation, the same
        // distance the orbit keeps in the Peel test.
        Assert.Equal(new Vector3(0, 1, -8.2f), Camera.main.transform.position, new V3(1e-3f));
        Assert.Equal(Quaternion.identity, Camera.main.transform.rotation);
    }
}

/// <summary>
/// Vector comparer for xUnit's Assert.Equal that matches within distance e; the hash is constant
/// because a tolerance match is not transitive, so every vector falls in one bucket and only Equals
/// decides.
/// </summary>
class V3 : System.Collections.Generic.IEqualityComparer<Vector3>
{
    readonly float e;
    public V3(float e) { this.e = e; }
    public bool Equals(Vector3 a, Vector3 b) => Vector3.Distance(a, b) <= e;
    public int GetHashCode(Vector3 v) => 0;
}
