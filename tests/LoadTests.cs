/*
 * End-to-end tests of opening the Heart model from the home screen. A first open downloads a zip,
 * shows progress in the message box and unzips into a cache folder, then places the model under
 * /ARObject. Later opens reuse that folder. The other tests cover a damaged cache, an unknown
 * asset id, a cancelled download, the AR and DT previews, and closing a project. Each test starts
 * the scene through World and waits on logged lines or scene state, then checks the camera, the
 * panels and the cache folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static World;

public class LoadTests
{
    const string Cam = "/Main Camera", Msg = "/MsgBoxCanvas", Heart = "press /HomeCanvas/ModelsPanel/Content/Heart";
    /// <summary>
    /// The cache folder is named by the lowercase hex MD5 of the model's download URL, under ELAB
    /// in persistentDataPath.
    /// </summary>
    static string Cache => Path.Combine(Application.persistentDataPath, "ELAB", Convert.ToHexStringLower(
        MD5.HashData(Encoding.UTF8.GetBytes("http://api.example/models/Sectional_View_of_Heart.zip"))));
    static string MsgText => Get<Text>(Msg + "/Text").text;
    /// <summary>
    /// The number of children of /ARObject is the test's measure of how much model is in the scene.
    /// </summary>
    static int Parts => Find("/ARObject").transform.childCount;
    /// <summary>
    /// Takes the first 8 hex characters of a new Guid, so each call gives a fresh folder name.
    /// </summary>
    static string NewFolder() => Path.Combine(Path.GetTempPath(), "load-" + Guid.NewGuid().ToString("N").Substring(0, 8));
    static void Home() { Start(); Assert.True(Until(() => Active("/HomeCanvas"))); }

    [Fact]
    public void OpenDownloadsUnzipsAndShowsTheModel()
    {
        Home();
        Do(Heart);
        Assert.True(Until(() => Logged("zippath made")));
        // Progress is checked while the download runs: the bar has moved, the message says it is
        // downloading, and nothing is placed yet.
        Assert.True(Until(() => Get<Image>(Msg + "/Progress").fillAmount > 0));
        Assert.True(Active(Msg) && MsgText == "Downloading model..." && Parts == 0);
        Assert.True(Until(() => Active("/PanelsCanvas") && Parts > 0, 30));
        Host.Frames(5);
        // A finished download leaves exactly three files in the cache, one each with .info, .json
        // and .unity3d.
        Assert.Equal(new[] { ".info", ".json", ".unity3d" }, Directory.GetFiles(Cache).Select(Path.GetExtension).OrderBy(e => e));
        Assert.Equal("Heart", ProjectManager.CurrentProject.AssetId);
        Assert.NotNull(GUIController.ProjectAssetBundle);
        var heart = IOManager.GetInstantiatedObject(ProjectManager.CurrentProject.ItemId).transform;
        Assert.Same(Find("/ARObject").transform, heart.parent);
        Assert.Equal(5, heart.childCount);
        Assert.All(Enumerable.Range(0, 5), i => Assert.True(heart.GetChild(i).gameObject.activeInHierarchy));
        // A culling mask of -1 renders every layer; the same value is checked after a failed load.
        Assert.Equal(-1, Get<Camera>(Cam).cullingMask);
        Assert.False(Active(Msg));
        var p = Find(Cam).transform.position;
        // Dragging still moves the camera once the model is shown.
        Do("drag 600 300 700 300");
        Assert.NotEqual(p, Find(Cam).transform.position);
    }

    [Fact]
    public void SecondOpenUsesTheCacheAndABrokenInfoSaysSo()
    {
        var folder = NewFolder();
        OpenModel(folder);
        OpenModel(folder);
        // The second open finds the cache and skips the download.
        Assert.True(Logged("NEED DOWNLOAD: False"));
        Assert.False(Logged("zippath made"));
        // The complete cache is set aside so that a cancelled download can be run, and is then put
        // back to show that the cached model still opens.
        Directory.Move(Cache, folder + "/aside");           // a cancelled download, then the cached model opens
        Start("main", folder);
        Assert.True(Until(() => Active("/HomeCanvas")));
        Do(Heart);
        Assert.True(Until(() => Logged("zippath made")));
        Do("press " + Msg + "/Cancel");
        Assert.True(Until(() => Logged("RETURNED FROM DownloadAndUnzip")));
        Directory.Delete(Cache, true);
        Directory.Move(folder + "/aside", Cache);
        Do(Heart);
        Assert.True(Until(() => Parts > 0));
        // A damaged .info file makes the next open fail with an error message, leaving no parts,
        // no current project and the full culling mask.
        File.WriteAllText(Path.Combine(Cache, "Heart.info"), "garbage");
        Start("main", folder);
        Assert.True(Until(() => Active("/HomeCanvas")));
        Do(Heart);
        Assert.True(Until(() => Logged("Error loading model!")));
        Host.Frames(30);
        Assert.True(Active(Msg) && MsgText == "Error loading model!");
        Assert.Equal(0, Parts);
        Assert.Null(ProjectManager.CurrentProject);
        Assert.Equal(-1, Get<Camera>(Cam).cullingMask);
    }

    [Fact]
    public void UnknownAssetAndCancelLoadNothing()
    {
        Home();
        // An unknown asset id is reported through the native message and stops the open before the
        // download check.
        Do("set /ElabController CElabController.ASSET_ID Nope", Heart);
        Assert.True(Until(() => Logged("MobileNativeMessage: Error: Model not found for asset id Nope")));
        Host.Frames(120);
        Assert.False(Logged("NEED DOWNLOAD"));
        Assert.Equal(0, Parts);

        Home();
        Do(Heart);
        Assert.True(Until(() => Logged("zippath made")));
        Do("press " + Msg + "/Cancel");
        Assert.True(Until(() => Logged("RETURNED FROM DownloadAndUnzip")));
        Host.Frames(120);
        // Cancelling leaves the cache folder empty and closes the message box without showing the
        // panels or setting a project.
        Assert.True(Logged("Cancelled: True"));
        Assert.Equal(0, Parts);
        Assert.Empty(Directory.GetFiles(Cache));
        Assert.False(Active(Msg) || Active("/PanelsCanvas"));
        Assert.Null(ProjectManager.CurrentProject);
    }

    [Fact]
    public void PreviewsRestoreTheCameraPose()
    {
        OpenModel();
        Do("drag 600 300 700 350");
        var t = Find(Cam).transform;
        // The pose is saved after a drag so the test can see whether the previews restore it
        // exactly.
        var (p, r) = (t.localPosition, t.localRotation);
        var g = GUIController.Instance;

        Do("call - LoadPreview.AR_Preview", "frames 2");
        // The AR preview adds the camera background plane, turns off the skybox and switches the
        // mode to ARPLAYER.
        Assert.True(Find("/CamBGPlane") != null && !Get<Skybox>(Cam).enabled && g.opMode == OperationMode.ARPLAYER);
        // The camera is moved during the preview; closing must still bring back the saved local
        // pose and the DTPLAYER mode.
        Do("set \"/Main Camera\" Transform.position 5,5,5", "drag 600 300 700 350");
        Assert.Equal(new Vector3(5, 5, 5), t.position);
        Do("call - LoadPreview.Close_AR_Preview", "frames 2");
        Assert.True(t.localPosition == p && t.localRotation == r);
        Assert.True(Find("/CamBGPlane") == null && Get<Skybox>(Cam).enabled && g.opMode == OperationMode.DTPLAYER);

        Do("call - LoadPreview.DT_Preview", "frames 2", "set \"/Main Camera\" Transform.position 5,5,5");
        Do("call - LoadPreview.Close_DT_Preview", "frames 2");
        // Closing the DT preview also restores the pose, but leaves the mode at NONE.
        Assert.True(t.localPosition == p && t.localRotation == r && g.opMode == OperationMode.NONE);
        // Camera control must still work after both previews.
        Do("drag 600 300 700 350");
        Assert.NotEqual(p, t.localPosition);
    }

    [Fact]
    public void CloseProjectFlushesTheObjects()
    {
        OpenModel();
        var loaded = ProjectManager.CurrentProject;
        // A new project replaces the loaded one before closing, and closing removes the loaded
        // model's instance as well.
        Do("call - ProjectManager.NewProject 3");
        Assert.NotSame(loaded, ProjectManager.CurrentProject);
        Assert.NotNull(ProjectManager.CurrentProject);
        Do("call - ProjectManager.CloseProject", "frames 1");
        Assert.Null(ProjectManager.CurrentProject);
        Assert.Equal(0, Parts);
        Assert.Null(IOManager.GetInstantiatedObject(loaded.ItemId));
    }
}
