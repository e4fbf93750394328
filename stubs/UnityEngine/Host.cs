// Stand-in for the Unity engine: the host entry (frames, input, device settings, reset), Debug, Time, Application, PlayerPrefs, SystemInfo, Screen, QualitySettings, Handheld, Android bridge.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine;

/// <summary>
/// Drives the engine from outside. Reset clears all state and picks a data folder, then input,
/// clicks and slider values are set and frames are advanced with Frame, Frames or Seconds. Controls
/// holds what the last OnGUI pass recorded.
/// </summary>
public class GuiControl { public string Kind, Text; public object Value; }

public static class Host
{
	static string folder; static bool chosen;
	public static string DataFolder { get => folder; set { folder = value; chosen = value != null; } }
	public static bool QuitRequested { get; internal set; }
	public static Action<string> LoadLevel;
	public static Action<string> Log = Console.WriteLine;
	public static event Action Resetting;
	public static bool PointerOverUI;
	public static bool Internet = true;
	public static RuntimePlatform Platform = RuntimePlatform.Android;
	public static int WebCams;
	public static List<GuiControl> Controls { get; } = new List<GuiControl>();

	public static void Reset()
	{
		Engine.Reset();
		if (!chosen) folder = Path.Combine(Path.GetTempPath(), "unity-host-" + Guid.NewGuid().ToString("N").Substring(0, 8));
		Directory.CreateDirectory(Application.persistentDataPath); Directory.CreateDirectory(Application.temporaryCachePath);
		Time.t = 0; Input.Clear(); GUI.Clear(); Controls.Clear(); PlayerPrefs.Load();
		QualitySettings.level = 5; PointerOverUI = false; Internet = true; Platform = RuntimePlatform.Android; WebCams = 0; QuitRequested = false;
		Resetting?.Invoke();
	}
	public static void Frame() => Engine.Frame();
	public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }
	public static void Seconds(float s) => Frames((int)Math.Ceiling(s * 60 - 1e-4));
	public static void SetKey(KeyCode key, bool held) => Input.SetKey(key, held);
	public static void SetMouse(Vector2 position, bool leftButton) => Input.SetMouse(position, leftButton);
	public static void Scroll(float delta) => Input.scrollNext += delta;
	public static void SetTouches(params Touch[] touches) => Input.touchNext = touches ?? new Touch[0];
	public static void Click(string text) => GUI.click = text;
	public static void Slide(int index, float value) => GUI.slides[index] = value;
}

public static class Debug
{
	static string S(object o) => o == null ? "Null" : o.ToString();
	public static void Log(object m) => Host.Log?.Invoke(S(m));
	public static void LogWarning(object m) => Host.Log?.Invoke("WARNING: " + S(m));
	public static void LogError(object m) => Host.Log?.Invoke("ERROR: " + S(m));
	public static void LogException(Exception e) => Host.Log?.Invoke("ERROR: " + e);
}

public static class Time
{
	internal static double t;
	public static float time => (float)t;
	/// <summary>
	/// This is always one sixtieth of a second. Unity reports the actual length of the last frame.
	/// </summary>
	public static float deltaTime => 1f / 60;
}

public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

public static class Application
{
	public static string persistentDataPath => Path.Combine(Host.DataFolder, "persistent");
	public static string temporaryCachePath => Path.Combine(Host.DataFolder, "cache");
	public static RuntimePlatform platform => Host.Platform;
	public static NetworkReachability internetReachability => Host.Internet ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
	public static void Quit() { if (!Host.QuitRequested) Debug.Log("Application.Quit"); Host.QuitRequested = true; }
	/// <summary>
	/// This only logs the address. Unity opens it in the browser.
	/// </summary>
	public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
	// like Unity, the level changes at the end of the frame: objects not kept by DontDestroyOnLoad go, then Host.LoadLevel runs
	public static void LoadLevel(string name) => Engine.pendingLevel = name;
	public static void CaptureScreenshot(string file)
	{
		var p = Path.Combine(persistentDataPath, file);   // a rooted file stays as it is
		Directory.CreateDirectory(Path.GetDirectoryName(p));
		// The file is written at once with a new texture's pixels. Unity captures the rendered
		// screen at the end of the frame.
		File.WriteAllBytes(p, new Texture2D(Screen.width, Screen.height).EncodeToPNG());
		Debug.Log("Screenshot: " + p);
	}
}

public static class PlayerPrefs
{
	static Dictionary<string, string> d = new Dictionary<string, string>();
	static string F => Path.Combine(Application.persistentDataPath, "playerprefs.txt");
	static string Esc(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
	static string Unesc(string s) => s.Replace("\\\\", "\0").Replace("\\t", "\t").Replace("\\n", "\n").Replace("\\r", "\r").Replace("\0", "\\");
	internal static void Load()
	{
		d.Clear();
		if (File.Exists(F)) foreach (var l in File.ReadAllLines(F)) { int i = l.IndexOf('\t'); if (i > 0) d[Unesc(l.Substring(0, i))] = Unesc(l.Substring(i + 1)); }
	}
	/// <summary>
	/// Every Set writes the whole file immediately. Unity keeps changes in memory until Save is
	/// called or the application quits.
	/// </summary>
	public static void Save() => File.WriteAllLines(F, d.Select(p => Esc(p.Key) + "\t" + Esc(p.Value)));
	static void Set(string k, string v) { d[k] = v; Save(); }
	static string Get(string k, char type) => d.TryGetValue(k, out var v) && v[0] == type ? v.Substring(1) : null;
	public static void SetString(string k, string v) => Set(k, "s" + v);
	public static void SetInt(string k, int v) => Set(k, "i" + v);
	public static string GetString(string k, string def = "") => Get(k, 's') ?? def;
	public static int GetInt(string k, int def = 0) => Get(k, 'i') is string v ? int.Parse(v) : def;
}

public static class SystemInfo
{
	// made once per data folder and kept there
	public static string deviceUniqueIdentifier
	{
		get
		{
			var f = Path.Combine(Host.DataFolder, "device-id.txt");
			if (!File.Exists(f)) File.WriteAllText(f, Guid.NewGuid().ToString("N"));
			return File.ReadAllText(f).Trim();
		}
	}
}

public static class Screen
{
	/// <summary>
	/// This is fixed at 1280 by 720, unlike Unity, which reports the real display size.
	/// </summary>
	public static int width => 1280;
	public static int height => 720;
	public static int sleepTimeout { get; set; }
}
public sealed class SleepTimeout { public const int NeverSleep = -1; }

public static class QualitySettings
{
	internal static int level = 5;
	public static string[] names => new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
	public static int GetQualityLevel() => level;
	public static void SetQualityLevel(int i, bool applyExpensiveChanges = true) => level = Math.Clamp(i, 0, 5);
}

public static class Handheld
{
	public static void StartActivityIndicator() => Debug.Log("Handheld: activity indicator on");
	public static void StopActivityIndicator() => Debug.Log("Handheld: activity indicator off");
}

// Unity throws off a device (no JNI); so does the stand-in.
public class AndroidJavaObject : IDisposable
{
	public AndroidJavaObject(string className, params object[] args) => throw new Exception("JNI: no Java VM off an Android device (" + className + ")");
	protected AndroidJavaObject() { }
	public T CallStatic<T>(string m, params object[] a) => default;
	public T GetStatic<T>(string f) => default;
	public void Dispose() { }
}
public class AndroidJavaClass : AndroidJavaObject
{
	public AndroidJavaClass(string className) => throw new Exception("JNI: no Java VM off an Android device (" + className + ")");
}
