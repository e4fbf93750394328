// Stand-in for the Unity engine: textures (real PNG/JPG decoding and encoding), sprites, web cams, legacy Animation and AudioSource on simulated time, Animator, particles, GUIText/GUITexture.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine;

public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
public enum AnimationPlayMode { Stop, Queue, Mix }

public class Texture : Object
{
	public int width { get; protected set; }
	public int height { get; protected set; }
}

public class Texture2D : Texture
{
	byte[] px;   // RGBA, top row first; a new texture is opaque black
	public Texture2D(int w, int h) { width = w; height = h; px = new byte[w * h * 4]; for (int i = 3; i < px.Length; i += 4) px[i] = 255; }
	public bool LoadImage(byte[] data)
	{
		try { var r = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); width = r.Width; height = r.Height; px = r.Data; return true; }
		catch (Exception) { return false; }
	}
	byte[] Encode(Action<ImageWriter, Stream> w) { var m = new MemoryStream(); w(new ImageWriter(), m); return m.ToArray(); }
	public byte[] EncodeToPNG() => Encode((w, s) => w.WritePng(px, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, s));
	public byte[] EncodeToJPG(int quality = 75) => Encode((w, s) => w.WriteJpg(px, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, s, quality));
}

public class Sprite : Object { }

public struct WebCamDevice { public string name { get; internal set; } }
public class WebCamTexture : Texture
{
	public static WebCamDevice[] devices => Enumerable.Range(0, Host.WebCams).Select(i => new WebCamDevice { name = "Camera " + i }).ToArray();
}

public class TrackedReference { public static implicit operator bool(TrackedReference r) => r != null; }

public class AnimationClip : Object
{
	/// <summary>
	/// In this stub a clip's length is a settable value that starts at 1 second, where Unity
	/// derives it from the clip's animation data and gives no setter.
	/// </summary>
	public float length { get; set; } = 1;
	public WrapMode wrapMode { get; set; }
}

public class AnimationState : TrackedReference
{
	internal Animation owner; internal AnimationClip clip; internal double start; internal bool playing; internal WrapMode wrapMode;
	public string name { get; internal set; }
	internal void Begin(double t) { start = t; playing = true; }
	internal double End => start + clip.length;
	internal bool Loops => (wrapMode == WrapMode.Default ? owner.wrapMode : wrapMode) is WrapMode.Loop or WrapMode.PingPong or WrapMode.ClampForever;
}

// Legacy animation on simulated time: a state plays for its clip's length (or loops); queued states follow; no blending.
public class Animation : Behaviour, IEnumerable
{
	List<AnimationState> states = new List<AnimationState>();
	List<string> queue = new List<string>();
	public WrapMode wrapMode { get; set; }
	internal override void OnCloned()
	{
		var old = states; states = new List<AnimationState>(); queue = new List<string>(queue);
		foreach (var s in old) states.Add(new AnimationState { owner = this, name = s.name, clip = s.clip, wrapMode = s.wrapMode, start = s.start, playing = s.playing });
	}
	internal void Tick()
	{
		for (bool again = true; again;)
		{
			again = false; double end = 0;
			foreach (var s in states) if (s.playing && !s.Loops && Time.t >= s.End) { s.playing = false; end = Math.Max(end, s.End); }
			if (queue.Count > 0 && !states.Any(s => s.playing))
			{
				var q = this[queue[0]]; queue.RemoveAt(0);
				if (q != null) { q.Begin(Math.Max(end, q.start)); again = true; }
			}
		}
	}
	public AnimationState this[string n] => states.FirstOrDefault(s => s.name == n);
	public void AddClip(AnimationClip c, string n)
	{
		states.RemoveAll(s => s.name == n);
		states.Add(new AnimationState { owner = this, name = n, clip = c, wrapMode = c.wrapMode });
	}
	public AnimationClip GetClip(string n) => this[n]?.clip;
	public bool isPlaying { get { Tick(); return states.Any(s => s.playing); } }
	public bool IsPlaying(string n) { Tick(); return this[n]?.playing == true; }
	public bool Play(string n)
	{
		var s = this[n]; if (s == null) { Debug.LogWarning("The animation state " + n + " could not be played because it couldn't be found!"); return false; }
		Stop(); s.Begin(Time.t); return true;
	}
	public bool Play(string n, AnimationPlayMode m)
	{
		if (m == AnimationPlayMode.Stop) return Play(n);
		if (m == AnimationPlayMode.Queue) return CrossFadeQueued(n) != null;
		this[n]?.Begin(Time.t); return this[n] != null;
	}
	/// <summary>
	/// In this stub this does no fade: it stops every state, clears the queue and starts n at once,
	/// where Unity blends into n over 0.3 seconds by default.
	/// </summary>
	public void CrossFade(string n) => Play(n);
	public AnimationState CrossFadeQueued(string n) { var s = this[n]; if (s == null) return null; Tick(); queue.Add(n); Tick(); return s; }
	public void Stop() { foreach (var s in states) s.playing = false; queue.Clear(); }
	public void Stop(string n) { var s = this[n]; if (s != null) s.playing = false; queue.Remove(n); }
	public IEnumerator GetEnumerator() { Tick(); return states.ToList().GetEnumerator(); }
}

public class Avatar : Object { public bool isHuman { get; set; } public bool isValid { get; set; } }
public class Animator : Behaviour { public Avatar avatar { get; set; } }

public class AudioClip : Object
{
	public float length { get; private set; } = 1;   // a placeholder clip (no sound data) lasts 1 s
}
// plays for the clip's length on simulated time (looping keeps it playing); no sound
public class AudioSource : Behaviour
{
	double start = double.NaN, end = double.NaN;
	public AudioClip clip { get; set; }
	public float volume { get; set; } = 1;
	public bool loop { get; set; }
	public bool isPlaying => !double.IsNaN(start) && (Time.t < end || loop && clip != null);
	public void Play() { if (clip == null) return; start = Time.t; end = start + clip.length; }
	/// <summary>
	/// The volume scale v is ignored in this stub, where Unity scales the one-shot sound by it.
	/// </summary>
	public void PlayOneShot(AudioClip c, float v = 1) { if (c == null) return; if (!isPlaying) start = Time.t; end = Math.Max(double.IsNaN(end) ? 0 : end, Time.t + c.length); }
	public void Stop() => start = end = double.NaN;
}

public class ParticleSystem : Component
{
	public bool isPlaying { get; private set; } = true;
	public void Play() => isPlaying = true;
}

public class GUIText : Behaviour { public string text { get; set; } = ""; }
public class GUITexture : Behaviour { public Texture texture { get; set; } }
