/*
 * Unit tests for library classes, each mostly checked directly rather than through a scene. They
 * cover the AssetBundleManager cache, account permission flags, the CStore hide stack, JSON
 * parsing of text and animation styles and their modifier values, renderer visibility from a
 * camera, and a purchase refused before billing is set up. The tests that drive a scene call Start
 * first, and they advance simulated time through Host so that coroutines and downloads can finish
 * before the asserts run.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static World;

public class LibraryTests
{
    /// <summary>
    /// Lets the JSON in these tests be written with single quotes, which are turned into double
    /// quotes before parsing.
    /// </summary>
    static string J(string s) => s.Replace('\'', '"');
    /// <summary>
    /// Shared modifier JSON: one Bend modifier with Order 2, Offset (1,2,3) and an angle field of
    /// "float:2.5", checked by AssertMods wherever it is embedded.
    /// </summary>
    const string Mods = "'mega_modify_object':true,'mega_modifiers':[{'modifier_name':'Bend','common_values':{'Order':2,'Offset':{'x':1,'y':2,'z':3}},'modifier_values':[{'field_name':'angle','field_value':'float:2.5'}]}]";

    /// <summary>
    /// Starts a download of version 1 and runs one simulated second; the stub WWW finishes 0.5
    /// simulated seconds after it is made, so one second leaves time for the download coroutine to
    /// finish.
    /// </summary>
    static void Fetch(string url)
    {
        GUIController.Instance.StartCoroutine(AssetBundleManager.DownloadAssetBundle(url, 1));
        Host.Seconds(1);
    }

    /// <summary>
    /// The cache key is the file name plus the version, not the full URL: a different folder with
    /// the same name finds the same bundle, and version 2 finds nothing.
    /// </summary>
    [Fact]
    public void BundleCachedByFileNameAndVersion()
    {
        Start();
        var dir = Directory.CreateTempSubdirectory().FullName;
        File.WriteAllText(dir + "/lib.unity3d", J("{'Cube':{'size':[1,1,1]}}"));
        string url = "file://" + dir + "/lib.unity3d";
        // A path that does not exist fails to load, so nothing is cached under lib.unity3d yet.
        Fetch("file:///nowhere/lib.unity3d");
        Assert.Null(AssetBundleManager.GetAssetBundle(url, 1));
        Fetch(url);
        var b = AssetBundleManager.GetAssetBundle(url, 1);
        Assert.NotNull(b);
        // A second failed fetch of the same name leaves the cached bundle in place.
        Fetch("file:///nowhere/lib.unity3d");
        Assert.Same(b, AssetBundleManager.GetAssetBundle("file:///elsewhere/lib.unity3d", 1));
        Assert.Null(AssetBundleManager.GetAssetBundle(url, 2));
        var cube = b.LoadAsset("Cube");
        // Unloading with true goes through the name and version again, and also destroys the
        // assets already loaded, so the Cube prefab compares equal to null afterwards.
        AssetBundleManager.Unload("file:///x/lib.unity3d", 1, true);
        Assert.Null(AssetBundleManager.GetAssetBundle(url, 1));
        Assert.True(cube == null);
        Fetch(url);
        // UnloadAllObjects(false) keeps the cached bundles, while true drops them.
        AssetBundleManager.UnloadAllObjects(false);
        Assert.NotNull(AssetBundleManager.GetAssetBundle(url, 1));
        AssetBundleManager.UnloadAllObjects(true);
        Assert.Null(AssetBundleManager.GetAssetBundle(url, 1));
    }

    [Fact]
    public void AccountPermissions()
    {
        // Right after Init only NONE passes; the full set is only asked for or granted after one
        // frame.
        Start("robot");
        Assert.True(CAccountManager.Init());
        Assert.False(CAccountManager.HasPermission(CAccountManager.EnumPermissions.SBS));
        Assert.True(CAccountManager.HasPermission(CAccountManager.EnumPermissions.NONE));
        Host.Frame();
        // 31 sets the five lowest bits, and here it is the whole set that GetPermissions returns
        // after that frame.
        var all = (CAccountManager.EnumPermissions)31;
        Assert.Equal(all, CAccountManager.GetPermissions());
        Assert.True(CAccountManager.HasPermission(all));
        Assert.False(CAccountManager.UserValidated());
        CAccountManager.Instance.permissions = CAccountManager.EnumPermissions.HD;
        // With only HD granted, asking for HD|AR fails, so every requested bit must be held.
        Assert.False(CAccountManager.HasPermission(CAccountManager.EnumPermissions.HD | CAccountManager.EnumPermissions.AR));
    }

    /// <summary>
    /// HidingData is a stack, so Unhide reactivates the last pushed object first.
    /// </summary>
    [Fact]
    public void StoreUnhidesInReverse()
    {
        Start("robot");
        CStore.Init();
        var p = new[] { "a", "b", "c" }.Select(n => new GameObject(n)).ToArray();
        // Hiding zeroes the scale as well, so the test can see whether unhiding restores it.
        void Hide() { foreach (var g in p) { g.SetActive(false); g.transform.localScale = Vector3.zero; CStore.HidingData.Push(g); } }
        Hide();
        CStore.Unhide();
        Assert.Equal(new[] { false, false, true }, p.Select(g => g.activeSelf));
        // UnhideAll reactivates everything and empties the stack at once, while the scale reaches
        // one only after time passes, here 1.5 seconds.
        CStore.Instance.StartCoroutine(CStore.UnhideAll());
        Assert.True(p.All(g => g.activeSelf) && CStore.HidingData.Count == 0);
        Host.Seconds(1.5f);
        Assert.True(p[0].transform.localScale == Vector3.one);
        Hide();
        CStore.UnhideAllImmediate();
        Assert.True(p.All(g => g.activeSelf && g.transform.localScale == Vector3.one));
        // Unhide on an empty stack only logs the count.
        CStore.Unhide();
        Assert.True(Logged("HidingData.Count = 0"));
        p[0].SetActive(false);
        CStore.HidingData.Push(p[0]);
        // A null on top is popped and logged, and Unhide stops there: p[0] below it stays hidden
        // and is the only entry left.
        CStore.HidingData.Push(null);
        CStore.Unhide();
        Assert.True(Logged("Popped Object is NULL"));
        Assert.False(p[0].activeSelf);
        Assert.Single(CStore.HidingData);
    }

    [Fact]
    public void TextStyleParse()
    {
        var s = CTextStyle.Parse(J("{'font_name':'Arial','font_size':12,'extrusion':{'extrusion_depth':0.5,'bevel_force':2,'steps':3,'bevel_depth_percentage':10},"
            + "'texture_mapping':{'split_sides':true,'normalize':true,'uv_scaling':{'x':2,'y':3,'z':4}}," + Mods + "}"));
        Assert.Equal(("Arial", 12f), (s.FontName, s.FontSize));
        Assert.Equal((0.5f, 2f, 3, 10f), (s.Extrusion.ExtrusionDepth, s.Extrusion.BevelForce, s.Extrusion.Steps, s.Extrusion.BevelDepthPercentage));
        Assert.True(s.TextureMapping.SplitSides && s.TextureMapping.Normalize);
        Assert.Equal(new Vector3(2, 3, 4), s.TextureMapping.UVScaling);
        AssertMods(s.ModifierArray);
        // With empty sections, an empty mega_modifiers list gives a null ModifierArray rather than
        // an empty one, and UV scaling falls back to one.
        var d = CTextStyle.Parse(J("{'extrusion':{},'texture_mapping':{},'mega_modifiers':[]}"));
        Assert.Null(d.ModifierArray);
        Assert.Equal(Vector3.one, d.TextureMapping.UVScaling);
    }

    static void AssertMods(CModifier[] m)
    {
        var c = m.Single().CommonValues;
        Assert.Equal("Bend", m[0].ModifierName);
        // gizmoScale is not in the JSON, so it must default to one.
        Assert.Equal((2, new Vector3(1, 2, 3), Vector3.one), (c.Order, c.Offset, c.gizmoScale));
        Assert.Equal(2.5f, m[0].ModifierValuesArray.Single().GetAppropriateValue());
    }

    /// <summary>
    /// Field values are "type:value": an int parses as a number, a bool is true for any nonzero
    /// number (3 gives true), and an unknown type such as text gives null.
    /// </summary>
    [Theory]
    [InlineData("int:7", 7)]
    [InlineData("bool:0", false)]
    [InlineData("bool:3", true)]
    [InlineData("text:x", null)]
    public void ModifierValue(string v, object want) => Assert.Equal(want, new CModifierValue { FieldValue = v }.GetAppropriateValue());

    [Fact]
    public void ModifierVector() => Assert.Equal(new Vector3(1, 2, 3), new CModifierValue { FieldValue = "vector3:1-2-3" }.GetAppropriateValue());

    [Fact]
    public void AnimationStyle()
    {
        // ApplyAnimation still returns the parsed style when both of its first arguments are null.
        var a = CAnimationStyle.ApplyAnimation(null, null, J("{'bundle_name':'b','animation_type':'NONE','clip_name':'walk','animation_object':true,'root_pos':{'x':1,'y':2,'z':3}," + Mods + "}"));
        Assert.Equal(("b", EnumAnimationType.NONE, "walk", new Vector3(1, 2, 3)), (a.BundleName, a.AnimationType, a.ClipName, a.RootPos));
        Assert.True(a.HasAnimationObject && a.HasModifyObject);
        AssertMods(a.ModifierArray);
    }

    [Fact]
    public void VisibleOnlyInFront()
    {
        // A renderer is visible only when it is in front of the camera and inside its view: moving
        // it behind to z -20, or far to the side to x 100, hides it.
        Start("zoom");
        var r = Find("/Part").AddComponent<MeshRenderer>();
        var cam = Get<Camera>("/Main Camera");
        Assert.True(r.IsVisibleFrom(cam));
        r.transform.position = new Vector3(0, 0, -20);
        Assert.False(r.IsVisibleFrom(cam));
        r.transform.position = new Vector3(100, 0, 0);
        Assert.False(r.IsVisibleFrom(cam));
    }
}

public class PurchaseTests
{
    [Fact]
    public void BuyBeforeBillingIsReadyIsRefused()
    {
        Start("robot");
        PurchaseManager.init();
        PurchaseManager.subscribeItem("full_access_heart");
        Assert.True(Logged("Google In-App Billing was not initialized"));
        Assert.False(Logged("subscribe"));
    }
}
