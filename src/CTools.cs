/*
 * Static helpers: picking the active camera and raycasting from it, tween and quality switches,
 * the config file in persistent data, and comma-separated text forms of colours, vectors and
 * quaternions.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

public static class CTools
{
	internal const string KEY_QUALITY = "KEY_QUALITY";

	/// <summary>
	/// Read by CMainController.MoveTo. When false, moves are instant.
	/// </summary>
	private static bool activityTweensEnabled = true;

	private static string ConfigPath
	{
		get { return Application.persistentDataPath + "/config.json"; }
	}

	public static Camera GetMainCamera()
	{
		return Camera.main;
	}

	// The AR camera while it is active (AR view), else the main camera.
	public static Camera GetActiveCamera()
	{
		GUIController gui = GUIController.Instance;
		// Falls back to the main camera when GUIController has no instance yet, or when its AR
		// camera is missing or inactive.
		if (gui != null && gui.ARCamera != null && gui.ARCamera.activeInHierarchy)
		{
			return gui.mainARCamera;
		}
		return Camera.main;
	}

	public static GameObject GetHitObject(Vector2 pos)
	{
		Camera cam = GetActiveCamera();
		// Returns null when there is no camera.
		return cam == null ? null : Raycast(cam.ScreenPointToRay(new Vector3(pos.x, pos.y, 0f)));
	}

	public static GameObject GetLaserHitObject()
	{
		Camera cam = GetActiveCamera();
		// This ray goes through the centre of the view whatever the tap point.
		return cam == null ? null : Raycast(new Ray(cam.transform.position, cam.transform.forward));
	}

	private static GameObject Raycast(Ray ray)
	{
		RaycastHit hit;
		// The ray has no distance limit and takes the first hit. When nothing is hit, the result
		// is null.
		return Physics.Raycast(ray, out hit) ? hit.transform.gameObject : null;
	}

	public static void FreezeDragOrbit(GameObject go, bool freeze)
	{
		go.GetComponent<TBDragOrbit>().Freeze(freeze);
	}

	public static bool IsInternetConnected()
	{
		return Application.internetReachability != NetworkReachability.NotReachable;
	}

	public static string MD5(string text)
	{
		// The UTF-8 bytes of the text are hashed, giving 32 lowercase hex characters.
		return Convert.ToHexStringLower(System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(text)));
	}

	public static string GetDeviceID()
	{
		return SystemInfo.deviceUniqueIdentifier;
	}

	public static string GetUniqueId()
	{
		return GetDeviceID();
	}

	public static void LogException(Exception ex)
	{
		Debug.LogException(ex);
	}

	public static bool ActivityTweensEnabled()
	{
		return activityTweensEnabled;
	}

	public static void SetActivityTweensEnabled(bool flag)
	{
		activityTweensEnabled = flag;
	}

	public static bool WebcamConnected()
	{
		return WebCamTexture.devices.Length > 0;
	}

	// Sets the quality level of that name and keeps it for the next start (CSettings.Init).
	public static void SetQualitySetting(string name)
	{
		int level = Array.IndexOf(QualitySettings.names, name);
		if (level < 0)
		{
			// An unknown name changes neither the quality level nor the saved name.
			Debug.LogError("Unknown quality level: " + name);
			return;
		}
		QualitySettings.SetQualityLevel(level);
		// The name is saved only after it was applied, so CSettings.Init restores only names that
		// were valid when saved.
		PlayerPrefs.SetString(KEY_QUALITY, name);
		Debug.Log("Quality level: " + name);
	}

	#region Config file
	public static IEnumerator ConfigExists(Action<bool> result)
	{
		// These coroutines call back during their first step, before any yield.
		result(File.Exists(ConfigPath));
		yield break;
	}

	public static IEnumerator GetConfigContents(Action<string> result)
	{
		// A missing file yields an empty string instead of an error.
		result(File.Exists(ConfigPath) ? File.ReadAllText(ConfigPath) : string.Empty);
		yield break;
	}

	public static IEnumerator GenerateConfig(string contents)
	{
		// Any existing file is overwritten.
		File.WriteAllText(ConfigPath, contents);
		yield break;
	}
	#endregion

	#region Serializers (invariant "a,b,c" text)
	private static string Join(params float[] values)
	{
		// The invariant culture keeps the decimal point whatever the device locale. For example,
		// Vector2(1.5, 2) becomes "1.5,2".
		return string.Join(",", Array.ConvertAll(values, v => v.ToString(CultureInfo.InvariantCulture)));
	}

	private static float[] Split(string text)
	{
		// Text that is not a number throws FormatException. Too few values make the deserializers
		// fail on the index.
		return Array.ConvertAll(text.Split(','), s => float.Parse(s, CultureInfo.InvariantCulture));
	}

	public static string ColorSerializer(object o)
	{
		Color c = (Color)o;
		return Join(c.r, c.g, c.b, c.a);
	}

	public static object ColorDeserializer(string s)
	{
		float[] f = Split(s);
		return new Color(f[0], f[1], f[2], f[3]);
	}

	public static string Vector2Serializer(object o)
	{
		Vector2 v = (Vector2)o;
		return Join(v.x, v.y);
	}

	public static object Vector2Deserializer(string s)
	{
		float[] f = Split(s);
		return new Vector2(f[0], f[1]);
	}

	public static string Vector3Serializer(object o)
	{
		Vector3 v = (Vector3)o;
		return Join(v.x, v.y, v.z);
	}

	public static object Vector3Deserializer(string s)
	{
		float[] f = Split(s);
		return new Vector3(f[0], f[1], f[2]);
	}

	public static string QuaternionSerializer(object o)
	{
		Quaternion q = (Quaternion)o;
		return Join(q.x, q.y, q.z, q.w);
	}

	public static object QuaternionDeserializer(string s)
	{
		float[] f = Split(s);
		// The order is x, y, z, w, the same as QuaternionSerializer.
		return new Quaternion(f[0], f[1], f[2], f[3]);
	}
	#endregion
}
