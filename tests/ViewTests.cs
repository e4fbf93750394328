/*
 * Checks the view modes on the opened Heart model: AR with or without the image target, anaglyph
 * and TV stereo, and screen capture with share, upload and back. The properties at the top read
 * live scene state, AskAR answers the dialog the AR button raises, and Capture takes one
 * screenshot, checks the file and the hidden panels, and returns the saved path for the share
 * tests.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;
using Xunit;
using static World;

public class ViewTests
{
    const string Help = "/ARHelpCanvas", Panels = "/PanelsCanvas", Left = "press /PanelsCanvas/LeftBar/";
    static Transform Model => GUIController.Instance.markerObject;
    static bool Tracking => TrackerManager.Instance.GetTracker<ObjectTracker>().IsActive;
    /// <summary>
    /// Passing true includes renderers on inactive children, so one disabled renderer anywhere in
    /// the model makes this false.
    /// </summary>
    static bool Shown => Model.GetComponentsInChildren<Renderer>(true).All(r => r.enabled);
    static bool InAR => Active("/ARCamera") && !Get<Camera>("/Main Camera").enabled;
    static s3dCamera S3d => Get<s3dCamera>("/Main Camera");

    static void AskAR(string answer)
    {
        Do(Left + "AR", "frames 2");
        Assert.Contains(Host.Controls, c => c.Text == "Yes");
        Do("click " + answer, "wait 0.3");
    }

    [Fact]
    public void ArWithMarkerShowsHelpThenTracksOnTarget()
    {
        OpenModel();
        Host.WebCams = 1;
        AskAR("Yes");
        Assert.True(Active(Help));
        // The first press turns the help to its second image; the second press and 1.1 s close it
        // and enter AR.
        Do("press /ARHelpCanvas/Image");
        Assert.True(Active(Help));
        Assert.Equal("AR Help 2", Get<Image>("/ARHelpCanvas/Image").overrideSprite.name);
        Do("press /ARHelpCanvas/Image", "wait 1.1");
        Assert.False(Active(Help));
        Assert.True(InAR);
        Assert.Same(Find("/ImageTarget").transform, Model.parent);
        Assert.Equal(0.15f, Model.localScale.x, 3);
        Assert.False(Shown);
        Assert.False(Tracking);
        var arCam = Find("/ARCamera").transform.position;
        Do("drag 100 100 300 100", "wait 1");
        Assert.Equal(arCam, Find("/ARCamera").transform.position);   // the AR camera does not orbit
        Assert.True(Tracking);
        // Moving the target off the origin shows that leaving AR puts the model back at the origin
        // rather than wherever the target was.
        Find("/ImageTarget").transform.position = new Vector3(1, 0, 5);
        Do(Left + "3D", "wait 0.5");
        Assert.False(InAR);
        Assert.Null(Model.parent);
        Assert.Equal(Vector3.zero, Model.position);
        Assert.Equal(Vector3.one, Model.localScale);
        Assert.True(Shown);
    }

    [Fact]
    public void ArWithoutMarkerNeedsACameraThenShowsFullSize()
    {
        OpenModel();
        AskAR("No");
        // Without a webcam the "No" answer only logs that a camera is required and enters neither
        // AR nor help.
        Assert.True(Logged("Camera is required for AR mode to function."));
        Assert.False(InAR || Active(Help));
        Host.WebCams = 1;
        // With a webcam, a press left unanswered for 1.2 s enters AR at full scale, with no help,
        // the model shown and no tracking.
        Do(Left + "AR", "wait 1.2");
        Assert.True(InAR);
        Assert.False(Active(Help));
        Assert.Equal(Vector3.one, Model.localScale);
        Assert.True(Shown && !Tracking);
    }

    [Fact]
    public void ArHelpDontShowAgainIsRemembered()
    {
        // One data folder for both starts, so the DontShow choice saved by the first is read by
        // the second.
        var data = Path.Combine(Path.GetTempPath(), "view-" + Guid.NewGuid().ToString("N").Substring(0, 8));
        OpenModel(data);
        Host.WebCams = 1;
        AskAR("Yes");
        Do("press /ARHelpCanvas/DontShow", "wait 1.1");
        Assert.False(Active(Help));
        Assert.True(InAR);
        OpenModel(data);
        Host.WebCams = 1;
        AskAR("Yes");
        Do("wait 1");
        Assert.False(Active(Help));
        Assert.True(InAR);
    }

    [Fact]
    public void AnaglyphDepthSliderThenStopRestores()
    {
        OpenModel();
        Do(Left + "SBS");
        Assert.True(Active("/SBSTypeCanvas"));
        Assert.False(Active(Panels));
        Do("press /SBSTypeCanvas/Anaglyph");
        // Anaglyph turns the stereo camera on with its shader and an interaxial of 159; the Depth
        // slider writes straight into that value.
        Assert.True(S3d.enabled && S3d.useStereoShader);
        Assert.Equal(mode3D.Anaglyph, S3d.format3D);
        Assert.Equal(159f, S3d.interaxial);
        Assert.True(Active("/SBSGUICanvas"));
        Get<Slider>("/SBSGUICanvas/Depth").value = 200;
        Assert.Equal(200f, S3d.interaxial);
        // Changed so the restore to 60 on Stop can be seen.
        Get<Camera>("/Main Camera").fieldOfView = 30;
        Do("press /SBSGUICanvas/Stop");
        Assert.False(S3d.enabled || Active("/SBSGUICanvas"));
        Assert.Equal(60f, Get<Camera>("/Main Camera").fieldOfView);
        Assert.True(Active(Panels));
        Assert.True(Get<Toggle>("/PanelsCanvas/LeftBar/3D").isOn);
    }

    [Fact]
    public void TvStereoLimitsMouseAndFreesOrbitAfter4s()
    {
        OpenModel();
        Do(Left + "SBS", "press /SBSTypeCanvas/3DTV");
        Assert.True(Active("/SBSHelpCanvas"));
        Assert.False(S3d.enabled);
        var orbit = Get<TBDragOrbit>("/Main Camera");
        // The orbit is frozen before OK; the drags below find it still frozen at 3.5 s and free
        // once 4 s have passed.
        orbit.Freeze(true);
        Do("press /SBSHelpCanvas/OK");
        Assert.False(Active("/SBSHelpCanvas"));
        Assert.Equal(mode3D.sideBySide, S3d.format3D);
        Assert.Equal(120f, S3d.interaxial);
        Assert.True(S3d.sideBySideSqueezed && Get<s3dAutoDepth>("/Main Camera").enabled);
        Assert.True(CMouseLimit.Instance.IsLimiting);
        Assert.Equal(640f, CMouseLimit.Instance.min.x);
        float yaw = orbit.yaw;
        Do("wait 3.5", "drag 700 300 800 300");
        Assert.Equal(yaw, orbit.yaw);
        Do("wait 0.5", "drag 100 360 400 360");              // the pointer stays in the right half
        // Both ends of the 100 to 400 drag are held at x 640, so the pointer does not move and the
        // yaw is unchanged although the orbit is free.
        Assert.Equal(yaw, orbit.yaw);
        Do("drag 700 300 800 300");
        Assert.NotEqual(yaw, orbit.yaw);
        yaw = orbit.yaw;
        // After Stop the limit is lifted, and the same left-half drag now turns the orbit.
        Do("press /SBSGUICanvas/Stop", "drag 100 360 400 360");
        Assert.False(CMouseLimit.Instance.IsLimiting);
        Assert.NotEqual(yaw, orbit.yaw);
    }

    [Fact]
    public void StereoIsRefusedInAr()
    {
        OpenModel();
        Host.WebCams = 1;
        AskAR("No");
        Do("wait 1.2", Left + "SBS");
        Assert.True(Logged("not available in AR mode"));
        Assert.False(Active("/SBSTypeCanvas") || S3d.enabled);
        Assert.False(Get<Toggle>("/PanelsCanvas/LeftBar/SBS").isOn);
        Assert.True(Get<Toggle>("/PanelsCanvas/LeftBar/AR").isOn);
    }

    static string Capture()
    {
        // Cleared so that Single finds exactly one save line.
        Log.Clear();
        Do("press /PanelsCanvas/TopBar/Capture", "frames 1");
        Assert.False(Active(Panels));
        Assert.True(Active("/WaterMarkCanvas/WaterMark"));
        var path = Log.Single(l => l.StartsWith("IMAGE SAVED TO: ")).Substring(16);
        Assert.Equal(new byte[] { 0x89, (byte)'P' }, File.ReadAllBytes(path).Take(2));
        // 0.3 s later the panels are back and the watermark hidden, so the watermark appears only
        // for the shot.
        Do("wait 0.3");
        Assert.True(Active(Panels));
        Assert.False(Active("/WaterMarkCanvas/WaterMark"));
        return path;
    }

    [Fact]
    public void CaptureShareUploadAndBack()
    {
        OpenModel();
        Capture();
        // Answering yes to the question after a capture opens the share canvas with the
        // screenshot, 1280 pixels wide.
        Do("answer yes", "frames 2");
        Assert.True(Active("/ShareCanvas"));
        Assert.Equal(1280, Get<GUITexture>("/ShareCanvas").texture.width);
        File.WriteAllBytes(Capture(), new Texture2D(4, 4).EncodeToPNG());   // a second capture, told apart by its size
        Do("answer yes", "frames 2");
        // The share canvas now shows the 4-pixel-wide image, so it loads the newest saved file.
        Assert.Equal(4, Get<GUITexture>("/ShareCanvas").texture.width);
        // The upload is the one file in Uploads that was not there before, and it decodes to the
        // 4-by-4 image.
        var before = Directory.GetFiles(Uploads);
        Do("press /ShareCanvas/Upload");
        Assert.True(Until(() => Logged("WWW RESPONSE: Image uploaded.")));
        var sent = new Texture2D(2, 2);
        sent.LoadImage(File.ReadAllBytes(Directory.GetFiles(Uploads).Except(before).Single()));
        Assert.Equal(4, sent.width);
        Do("press /ShareCanvas/Share");
        Assert.True(Logged("UM_ShareUtility.ShareMedia: Gallarel App: Hey! this was shared via Gallarel 3D App (image 4x4)"));
        // Back loads a scene with /Tiger and no main camera, where Escape quits.
        Do("press /ShareCanvas/Back", "frames 2");
        Assert.NotNull(Find("/Tiger"));
        Assert.Null(Find("/Main Camera"));
        Do("key Escape");
        Assert.True(Host.QuitRequested);
    }

    [Fact]
    public void CaptureNoThenNoInternet()
    {
        OpenModel();
        Capture();
        Do("answer no", "frames 2");
        Assert.False(Active("/ShareCanvas"));
        File.Delete(Capture());                             // the saved capture is gone: the mock image goes up
        Do("answer yes", "frames 2", "press /ShareCanvas/Upload");
        Assert.True(Until(() => Logged("WWW RESPONSE: Image uploaded.")));
        Assert.Equal("Mock", Get<GUITexture>("/ShareCanvas").texture.name);
        // With the internet off, Upload and Share each log one refusal, neither reaches its own
        // log line, and no file is added to Uploads.
        Host.Internet = false; Log.Clear();
        int n = Directory.GetFiles(Uploads).Length;
        Do("press /ShareCanvas/Upload", "press /ShareCanvas/Share", "wait 1");
        Assert.Equal(2, Log.Count(l => l.Contains("Not connected to internet.")));
        Assert.False(Logged("ShareMedia") || Logged("WWW RESPONSE"));
        Assert.Equal(n, Directory.GetFiles(Uploads).Length);
    }
}
