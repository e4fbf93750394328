/*
 * Scene tests for separate behaviour scripts. Each test starts a named scene and drives it with
 * clicks, keys, touches, scrolls, settings and simulated time, then checks transforms, playing
 * animations and audio, and the controls the host records. Worked numbers in the asserts give the
 * speeds and limits: about 30 degrees a second, 2 degrees a frame, and a camera distance held at 5
 * and 100.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static World;

public class SceneTests
{
    /// <summary>
    /// The text of every control the host has recorded, joined by ";"; an empty string means no GUI
    /// is shown.
    /// </summary>
    static string Gui => string.Join(";", Host.Controls.Select(c => c.Text));
    static Vector3 Pos(string p) => Find(p).transform.localPosition;
    static Animation Anim(string p) => Get<Animation>(p);
    /// <summary>
    /// The second AudioSource on /AudioManager is the one that plays background music.
    /// </summary>
    static AudioSource Loop => Find("/AudioManager").GetComponents<AudioSource>()[1];

    [Fact]
    public void AnimalAnimations()
    {
        Start("AR_Animals");
        Do("call /Animals AnimationController.ShowRespectiveAnimations @/Tiger", "frames 1");
        Assert.True(Anim("/Tiger").IsPlaying("Tiger_roam"));
        Assert.True(Get<AudioSource>("/Sounds/Tiger/Tiger_roam").isPlaying);
        Assert.Equal("Animations;Tiger_roam|walk|run|sit", Gui);
        Do("click walk");
        // Clicking walk first plays neutral and swaps the sound at once; walk itself plays only
        // after a second of simulated time.
        Assert.True(Anim("/Tiger").IsPlaying("neutral") && !Anim("/Tiger").IsPlaying("walk"));
        Assert.True(Get<AudioSource>("/Sounds/Tiger/walk").isPlaying && !Get<AudioSource>("/Sounds/Tiger/Tiger_roam").isPlaying);
        Host.Seconds(1);
        Assert.True(Anim("/Tiger").IsPlaying("walk"));
        Assert.InRange(Pos("/Tiger").z, 6.4f, 7f);
        Do("click run");
        var z = Pos("/Tiger").z;
        Host.Seconds(0.5f);
        // About 50 units in 0.5 seconds means run moves at about 100 units a second.
        Assert.InRange(Pos("/Tiger").z - z, 49f, 51f);
        Do("click sit", "frames 5");
        Assert.Equal(Vector3.zero, Pos("/Tiger"));
        Do("set /Settings Settings.ShowGUI false", "frames 1");
        Assert.Equal("", Gui);
        // The GUI stays hidden with noWebCam set, even when ShowGUI is true again.
        Do("set /Settings Settings.ShowGUI true", "set /Settings Settings.noWebCam true", "frames 1");
        Assert.Equal("", Gui);
    }

    [Fact]
    public void SoundThemes()
    {
        Start("themes");
        string Clip(AudioThemes.EnumAudioType t) => AudioThemes.GetAudioClip(t)?.name;
        Assert.Equal("classic_Explode", Clip(AudioThemes.EnumAudioType.Explode));
        Do("key Alpha2");
        // A theme switch takes effect only after a delay, so the old clip is still returned until
        // 0.3 seconds have passed.
        Assert.Equal("classic_Explode", Clip(AudioThemes.EnumAudioType.Explode));
        Host.Seconds(0.3f);
        Assert.Equal("soft_Explode", Clip(AudioThemes.EnumAudioType.Explode));
        // The soft theme has no Analyze clip, so that lookup logs the missing child and gives null
        // until the classic theme returns.
        Assert.True(Logged("Failed to find child with name: Analyze"));
        Assert.Null(Clip(AudioThemes.EnumAudioType.Analyze));
        Do("key Keypad1", "wait 0.3");
        Assert.Equal("classic_Analyze", Clip(AudioThemes.EnumAudioType.Analyze));
    }

    [Fact]
    public void BackgroundMusic()
    {
        Start("music");
        Do("click Waves");
        Assert.True(Loop.isPlaying && Loop.loop && Loop.clip.name == "Waves" && Loop.volume == 0.35f);
        Do("slide 0 0.8");
        Assert.Equal(0.8f, Loop.volume);
        // OK hides the GUI and stops the loop.
        Do("click OK", "frames 1");
        Assert.False(Loop.isPlaying);
        Assert.Equal("", Gui);
        Do("call /Music CBGMusicGUI.PlaySelectedBGClip");
        Assert.True(Loop.isPlaying && Loop.clip.name == "Waves");
        Do("call /Music CBGMusicGUI.StopSelectedBGClip");
        Assert.False(Loop.isPlaying);
        // Picking Rain and then ending with either CLEAR CURRENT or Cancel leaves nothing for
        // PlaySelectedBGClip to play.
        foreach (var end in new[] { "CLEAR CURRENT", "Cancel" })
        {
            Do("set /Music CBGMusicGUI._showUI true", "frames 1", "click Rain", "click " + end);
            Assert.False(Loop.isPlaying);
            Do("call /Music CBGMusicGUI.PlaySelectedBGClip");
            Assert.False(Loop.isPlaying);
        }
    }

    [Fact]
    public void SkyboxChooser()
    {
        Start("skybox");
        Do("click Eerie");
        Assert.Equal("Eerie Skybox", Get<Skybox>("/Main Camera").material.name);
        Do("click Starry Night");
        Assert.Equal("StarryNight Skybox", Get<Skybox>("/Main Camera").material.name);
    }

    [Fact]
    public void RotateAxisInteract()
    {
        Start("rotateaxis");
        float Y() => Find("/Globe").transform.localEulerAngles.y;
        Do("click Start Rotation", "wait 1");
        // 29 to 32 degrees after one second means about 30 degrees a second.
        Assert.InRange(Y(), 29f, 32f);
        // Interact freezes the rotation, moves the globe to (0,-1,0) and leaves only the Back
        // control; Back returns the globe to the origin and turns the rotation back on.
        Do("click Interact");
        var y = Y();
        Do("wait 1");
        Assert.Equal(y, Y());
        Assert.Equal(new Vector3(0, -1, 0), Pos("/Globe"));
        Assert.Equal("Back", Gui);
        Do("click Back", "wait 1");
        Assert.Equal(Vector3.zero, Pos("/Globe"));
        Assert.InRange(Y() - y, 29f, 32f);
    }

    [Fact]
    public void RotateAroundOrbit()
    {
        Start("rotatearound");
        var y = Find("/Planet").transform.localEulerAngles.y;
        Do("frames 10");
        // 10 frames take 20 degrees off y, so 2 degrees a frame; adding 360 and taking the
        // remainder of 360 keeps the expected value in [0, 360), as euler angles are.
        Assert.Equal((y - 20 + 360) % 360, Find("/Planet").transform.localEulerAngles.y, 2);
        Assert.True(Anim("/Mangalyaan_only_orbit_new").IsPlaying("Mangalyaan_only_orbit"));
        Assert.False(Settings.Instance.isReplay);
        Do("wait 1");
        // After one second the one-shot orbit clip gives way to the loop clip, and turning on
        // isReplay starts the one-shot clip again.
        Assert.False(Anim("/Mangalyaan_only_orbit_new").IsPlaying("Mangalyaan_only_orbit"));
        Assert.True(Anim("/Mangalyaan_only_orbit_new").IsPlaying("Mangalyaan_orbit_loop"));
        Do("set /Settings Settings.isReplay true", "frames 1");
        Assert.True(Anim("/Mangalyaan_only_orbit_new").IsPlaying("Mangalyaan_only_orbit"));
    }

    [Fact]
    public void RayCasterName()
    {
        Start("raycaster");
        Assert.Equal("Door", Gui);
        Do("set /Door_Left Transform.localPosition 0,5,5", "frames 1");
        // Once the door is moved away, the label becomes a single space rather than empty.
        Assert.Equal(" ", Gui);
    }

    [Fact]
    public void ZoomWheel()
    {
        Start("zoom");
        Do("scroll 1");
        // One step forward puts the camera between -9.8 and -9.5 on z; two steps back put it
        // behind -10.2.
        Assert.InRange(Pos("/Main Camera").z, -9.8f, -9.5f);
        Do("scroll -1", "scroll -1");
        Assert.True(Pos("/Main Camera").z < -10.2f);
        // With no analyzing object, scrolling leaves the camera where it was.
        Do("set /GUI GUIController.analyzingObject null", "scroll 1");
        Assert.True(Pos("/Main Camera").z < -10.2f);
    }

    [Fact]
    public void TouchOrbitPinch()
    {
        Start("touchorbit");
        var cam = Get<TouchOrbit>("/Main Camera");
        Do("touch 600 300", "touch 700 300", "touch");
        // A 100-pixel one-finger drag turns the camera 10 degrees, so 0.1 degrees a pixel.
        Assert.Equal(10f, cam.transform.eulerAngles.y, 2);
        Do("touch 500 300 700 300", "touch 490 300 710 300", "touch");
        // Spreading two fingers from 200 to 220 pixels apart gives a distance of 8.
        Assert.Equal(8f, cam.distance, 2);
        Do("touch 500 300 700 300", "touch 0 300 1280 300", "touch");
        // A large spread lands exactly on 5 and a large pinch exactly on 100, so the distance is
        // held at those bounds; the camera then sits 100 from the origin.
        Assert.Equal(5f, cam.distance);
        Do("touch 0 300 1280 300", "touch 100 300 1180 300", "touch 630 300 650 300", "touch");
        Assert.Equal(100f, cam.distance);
        Assert.Equal(100f, cam.transform.position.magnitude, 2);
    }

    [Fact]
    public void RobotChain()
    {
        Start("robot");
        // The chain as timed by these waits: walking at x near -20 after 4 s, street fight once
        // the run finishes at 8.1 s, a hit at x near 0 at 13.1 s, walking again at 14.2 s, and
        // done at 19.2 s with nothing playing and x at 10.
        Do("call /Robot RobotChainAnimations.StartAnimations", "wait 4");
        Assert.InRange(Pos("/Robot").x, -21f, -19f);
        Assert.True(Anim("/Robot").IsPlaying("loop_walk_funny"));
        Do("wait 4.1");
        Assert.True(Logged("run animation finished") && Anim("/Robot").IsPlaying("cmb_street_fight"));
        Do("wait 5");
        Assert.Equal(0f, Pos("/Robot").x, 1);
        Assert.True(Anim("/Robot").IsPlaying("xhit_body"));
        Do("wait 1.1");
        Assert.True(Anim("/Robot").IsPlaying("loop_walk_funny"));
        Assert.False(Logged("done animation finished"));
        Do("wait 5");
        Assert.True(Logged("done animation finished") && !Anim("/Robot").isPlaying);
        Assert.Equal(10f, Pos("/Robot").x);
    }

    [Fact]
    public void AssetDownload()
    {
        Start("assetdownload");
        var dir = Path.Combine(Root, "stubs", "Player", "scenes", "data") + "/";
        var loader = Get<AssetDownloadManager>("/Loader");
        string Load(string folder, string target)
        {
            string got = null;
            // The callback gets a dictionary of loaded objects, flattened here as "key=name"
            // pairs; an empty string means the callback ran with nothing in it.
            loader.StartCoroutine(loader.DownloadMyAsset(folder, "Car", target, d => got = string.Join(",", d.Select(kv => kv.Key + "=" + kv.Value.name))));
            Host.Seconds(1);
            return got;
        }
        Assert.Equal("Car=Car,Car_Target=Car_Target", Load(dir, "Car_Target"));
        // A target name that is not in the bundle still loads the main asset alone.
        Assert.Equal("Car=Car", Load(dir, "None"));
        Assert.Equal("", Load("/nowhere/", "Car_Target"));
        var other = Directory.CreateTempSubdirectory().FullName + "/";
        // A bundle that lacks the Car asset gives an empty result, with no partial load.
        File.WriteAllText(other + "Car.unity3d", "{\"Truck\":{}}");   // a bundle without the asset
        Assert.Equal("", Load(other, "Car_Target"));
    }
}
