// Stand-in for the Unity engine: WWW/WWWForm over HttpClient (system proxy, so http_proxy applies) or file://, on simulated time; AssetBundle in the stand-in's JSON format; Resources; AsyncOperation.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine;

public class AsyncOperation : YieldInstruction { public float progress => 1; }   // nothing makes one

public sealed class WWWForm
{
	readonly List<(string name, string value)> fields = new List<(string, string)>();
	readonly List<(string name, byte[] data)> files = new List<(string, byte[])>();
	public void AddField(string name, string value) => fields.Add((name, value ?? ""));
	public void AddField(string name, int value) => AddField(name, value.ToString());
	public void AddBinaryData(string name, byte[] data) => files.Add((name, data));
	// urlencoded, or multipart when there is binary data
	internal HttpContent Content()
	{
		if (files.Count == 0) return new FormUrlEncodedContent(fields.Select(f => new KeyValuePair<string, string>(f.name, f.value)));
		var m = new MultipartFormDataContent();
		foreach (var f in fields) m.Add(new StringContent(f.value), f.name);
		foreach (var f in files) m.Add(new ByteArrayContent(f.data), f.name, f.name + ".dat");   // Unity's default file name
		return m;
	}
}

// The request starts at construction; it is done 0.5 simulated seconds later (progress grows until then),
// when the engine waits for the real answer. Cancelled by Dispose before that.
public class WWW : IDisposable
{
	static readonly HttpClient http = new HttpClient();
	readonly double start;
	readonly Task<(byte[] body, string error, Dictionary<string, string> headers)> task;
	readonly CancellationTokenSource cts = new CancellationTokenSource();
	byte[] body = new byte[0]; string err; Dictionary<string, string> hdr = new Dictionary<string, string>(); bool fetched; AssetBundle bundle;
	public string url { get; }
	public WWW(string url) : this(url, (HttpContent)null) { }
	public WWW(string url, WWWForm form) : this(url, form.Content()) { }
	WWW(string url, HttpContent post)
	{
		this.url = url; start = Time.t;
		task = url.StartsWith("file://") ? Task.FromResult(ReadFile(Uri.UnescapeDataString(url.Substring(7)))) : Fetch(url, post, cts.Token);
	}
	static (byte[], string, Dictionary<string, string>) ReadFile(string path)
	{
		try { return (File.ReadAllBytes(path), null, new Dictionary<string, string>()); }
		catch (Exception e) { return (new byte[0], "Couldn't open file " + path + ": " + e.Message, new Dictionary<string, string>()); }
	}
	static async Task<(byte[], string, Dictionary<string, string>)> Fetch(string url, HttpContent post, CancellationToken ct)
	{
		try
		{
			using var res = post == null ? await http.GetAsync(url, ct) : await http.PostAsync(url, post, ct);
			var b = await res.Content.ReadAsByteArrayAsync(ct);
			var h = new Dictionary<string, string> { { "STATUS", "HTTP/" + res.Version + " " + (int)res.StatusCode + " " + res.ReasonPhrase } };
			foreach (var p in res.Headers.Concat(res.Content.Headers)) h[p.Key.ToUpperInvariant()] = string.Join(", ", p.Value);
			return (b, res.IsSuccessStatusCode ? null : (int)res.StatusCode + " " + res.ReasonPhrase, h);
		}
		catch (Exception e) { return (new byte[0], e is OperationCanceledException ? "Cancelled" : e.InnerException?.Message ?? e.Message, new Dictionary<string, string>()); }
	}
	public bool isDone
	{
		get
		{
			if (!fetched && Time.t >= start + 0.5 - 1e-6) { (body, err, hdr) = task.Result; fetched = true; }
			return fetched;
		}
	}
	public float progress => isDone ? 1 : (float)((Time.t - start) / 0.5);
	public string text => isDone ? Encoding.UTF8.GetString(body) : "";
	public string error => isDone ? err : null;
	public Dictionary<string, string> responseHeaders => isDone ? hdr : new Dictionary<string, string>();
	public AssetBundle assetBundle => isDone && err == null ? bundle ??= AssetBundle.LoadFromMemory(body) : null;
	public void Dispose() { if (!fetched) cts.Cancel(); }
}

// A bundle is a JSON object: asset name -> node tree { "name", "position", "rotation", "scale", "size", "shader", "color", "clips", "children" };
// a node with a size is a box part (MeshFilter bounds of that size, BoxCollider, MeshRenderer with one material).
public class AssetBundle : Object
{
	JsonElement root; readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
	public static AssetBundle LoadFromMemory(byte[] data)
	{
		try { var e = JsonDocument.Parse(data).RootElement; if (e.ValueKind == JsonValueKind.Object) return new AssetBundle { root = e, name = "bundle" }; }
		catch (JsonException) { }
		Debug.LogError("The AssetBundle can't be loaded because it is not a valid AssetBundle.");
		return null;
	}
	// the asset is a prefab: outside the scene (never updated or found), to be Instantiated
	public Object LoadAsset(string n)
	{
		if (m_Destroyed || !root.TryGetProperty(n, out var e)) return null;
		return loaded.TryGetValue(n, out var o) ? o : loaded[n] = Build(n, e, null);
	}
	public void Unload(bool unloadAllLoadedObjects)
	{
		if (unloadAllLoadedObjects) foreach (var o in loaded.Values) DestroyImmediate(o);
		m_Destroyed = true;
	}
	static Vector3 V(JsonElement e, string k, Vector3 d) => e.TryGetProperty(k, out var a) ? new Vector3(a[0].GetSingle(), a[1].GetSingle(), a[2].GetSingle()) : d;
	static GameObject Build(string name, JsonElement e, Transform parent)
	{
		var g = new GameObject(e.TryGetProperty("name", out var nm) ? nm.GetString() : name, false);
		var t = g.transform; t.p = parent; parent?.kids.Add(t);
		t.lp = V(e, "position", Vector3.zero); t.lr = Quaternion.Euler(V(e, "rotation", Vector3.zero)); t.ls = V(e, "scale", Vector3.one);
		if (e.TryGetProperty("size", out _))
		{
			g.AddComponent<MeshFilter>().mesh = new Mesh { name = g.name, bounds = new Bounds(Vector3.zero, V(e, "size", Vector3.one)) };
			g.AddComponent<BoxCollider>();
			var c = e.TryGetProperty("color", out var k) ? new Color(k[0].GetSingle(), k[1].GetSingle(), k[2].GetSingle(), k.GetArrayLength() > 3 ? k[3].GetSingle() : 1) : Color.white;
			g.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find(e.TryGetProperty("shader", out var s) ? s.GetString() : "Diffuse")) { name = g.name, color = c };
		}
		if (e.TryGetProperty("clips", out var clips))
		{
			var a = g.AddComponent<Animation>();
			foreach (var c in clips.EnumerateArray())   // "name" or { "name", "length", "loop" }
			{
				var clip = c.ValueKind == JsonValueKind.String ? new AnimationClip { name = c.GetString() } : new AnimationClip { name = c.GetProperty("name").GetString(),
					length = c.TryGetProperty("length", out var l) ? l.GetSingle() : 1, wrapMode = c.TryGetProperty("loop", out var lp) && lp.GetBoolean() ? WrapMode.Loop : WrapMode.Default };
				a.AddClip(clip, clip.name);
			}
		}
		if (e.TryGetProperty("children", out var kids)) foreach (var k in kids.EnumerateArray()) Build("", k, t);
		return g;
	}
}

public static class Resources
{
	// a Material gives a blank one named after the path's last part (skyboxes); nothing else is packed
	public static Object Load(string path, Type t) => t == typeof(Material) ? new Material(Shader.Find("Skybox/6 Sided")) { name = path.Split('/').Last() } : null;
}
