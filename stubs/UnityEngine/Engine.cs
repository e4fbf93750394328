// Stand-in for the Unity engine: the player loop (lifecycle messages, coroutines, Invoke, SendMessage, Destroy, Instantiate).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

/// <summary>
/// Runs a Unity-like player loop at a fixed 60 frames a second. Messages are found by reflection
/// and cached per type, name and argument count. Each Frame runs these steps in order: Start,
/// Update, due Invokes, coroutines, LateUpdate, a single OnGUI pass, end-of-frame coroutines, due
/// destroys, then any pending level change and quit messages. Instantiate deep-copies an object
/// tree and repoints fields at the copy's own objects.
/// </summary>
internal static class Engine
{
	internal class Inv { public MonoBehaviour mb; public string name; public float at; }
	internal static List<Transform> roots = new List<Transform>();
	internal static List<Inv> invokes = new List<Inv>();
	internal static List<Coroutine> coroutines = new List<Coroutine>();
	static List<(Object o, float at)> doomed = new List<(Object, float)>();
	internal static string pendingLevel;
	internal static int frame;
	static bool quitSent;
	static Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();
	static readonly object NoArg = new object();

	internal static void Reset()
	{
		foreach (var t in roots.ToArray()) DestroyNow(t.gameObject);
		roots.Clear(); invokes.Clear(); coroutines.Clear(); doomed.Clear();
		pendingLevel = null; frame = 0; quitSent = false;
	}
	internal static IEnumerable<GameObject> SceneObjects() => roots.ToArray().SelectMany(t => t.gameObject.Tree(true));
	static List<MonoBehaviour> Live() => SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.comps).OfType<MonoBehaviour>().Where(m => m.m_Live).ToList();

	// ---- messages: methods found by name at any access level, cached per type
	static MethodInfo Find(Type t, string name, int args)
	{
		if (cache.TryGetValue((t, name, args), out var m)) return m;
		for (var x = t; x != null && m == null; x = x.BaseType)
			m = x.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
				.FirstOrDefault(i => i.Name == name && i.GetParameters().Length == args && !i.IsGenericMethodDefinition);
		return cache[(t, name, args)] = m;
	}
	static object Call(object o, string name) => Call(o, name, NoArg, out _);
	static object Call(object o, string name, object arg, out bool found)
	{
		var m = arg != NoArg ? Find(o.GetType(), name, 1) : null;
		if (m != null && arg != null && !m.GetParameters()[0].ParameterType.IsInstanceOfType(arg)) m = null;
		var a = m != null ? new[] { arg } : null;
		m ??= Find(o.GetType(), name, 0);
		found = m != null;
		try { return m?.Invoke(o, a); }
		catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
	}
	internal static void Send(GameObject[] gos, string name, object arg, SendMessageOptions opt)
	{
		bool any = false;
		foreach (var g in gos)
			foreach (var c in g.comps.OfType<MonoBehaviour>().ToArray())
			{
				if (c.m_Destroyed) continue;
				var r = Call(c, name, arg, out bool f);
				any |= f;
				if (r is IEnumerator e) StartCoroutine(c, e);
			}
		if (!any && opt == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + name + " has no receiver!");
	}
	static void Msg(MonoBehaviour m, string name)
	{
		if (Call(m, name) is IEnumerator e && m.m_Go.activeInHierarchy) StartCoroutine(m, e);
	}

	// ---- lifecycle
	internal static void Wake(Component c)
	{
		if (!(c is MonoBehaviour m) || m.m_Destroyed) return;
		if (!m.m_Awoken) { m.m_Awoken = true; Msg(m, "Awake"); }
		if (m.enabled && !m.m_Live && !m.m_Destroyed && m.m_Go.activeInHierarchy) { m.m_Live = true; Msg(m, "OnEnable"); }
	}
	internal static void Activate(GameObject g, bool on)
	{
		if (on) { foreach (var o in g.Tree(false).ToList()) foreach (var c in o.comps.ToArray()) if (o.activeInHierarchy) Wake(c); }
		else foreach (var o in g.Tree(true).ToList()) foreach (var m in o.comps.OfType<MonoBehaviour>().ToArray()) Sleep(m);
	}
	static void Sleep(MonoBehaviour m)
	{
		if (m.m_Live) { m.m_Live = false; Msg(m, "OnDisable"); }
		coroutines.RemoveAll(c => c.owner == (object)m);   // deactivation stops them, also on a disabled component
	}
	internal static void EnabledChanged(MonoBehaviour m)
	{
		if (m.m_Go == null || !m.m_Go.activeInHierarchy) return;
		if (m.enabled) Wake(m); else if (m.m_Live) { m.m_Live = false; Msg(m, "OnDisable"); }
	}
	internal static void DestroyLater(Object o, float t) { if (!doomed.Any(d => d.o == (object)o)) doomed.Add((o, Time.time + t)); }
	internal static void DestroyNow(Object o)
	{
		if (o.m_Destroyed) return;
		if (o is GameObject g)
		{
			var all = g.Tree(true).ToList();
			foreach (var x in all) foreach (var m in x.comps.OfType<MonoBehaviour>().ToArray()) { Sleep(m); if (m.m_Awoken && !m.m_Destroyed) Msg(m, "OnDestroy"); }
			var t = g.transform;
			if (t.p != null) t.p.kids.Remove(t); else roots.Remove(t);
			foreach (var x in all) { x.m_Destroyed = true; foreach (var c in x.comps) c.m_Destroyed = true; }
		}
		else if (o is Transform) Debug.LogError("Destroying the transform component is not allowed.");
		else if (o is Component c)
		{
			if (c is MonoBehaviour m) { Sleep(m); if (m.m_Awoken) Msg(m, "OnDestroy"); }
			c.m_Go.comps.Remove(c); c.m_Destroyed = true;
		}
		else o.m_Destroyed = true;
		invokes.RemoveAll(i => i.mb.m_Destroyed);
		coroutines.RemoveAll(c => c.owner.m_Destroyed);
	}

	// ---- Instantiate: deep copy; references to the original's own objects point to the copy's
	internal static Object Clone(Object o, Transform parent)
	{
		if (o == null) throw new ArgumentException("The Object you want to instantiate is null.");
		if (!(o is GameObject) && !(o is Component)) { var k = o.CloneRaw(); k.name = o.name + "(Clone)"; return k; }
		var src = o as GameObject ?? ((Component)o).gameObject;
		var map = new Dictionary<object, object>();
		var copy = CloneTree(src, map);
		foreach (var c in map.Values.OfType<Component>().Where(c => !(c is Transform)).ToList()) Remap(c, map);
		copy.name = src.name + "(Clone)";
		copy.scene = true; roots.Add(copy.transform);
		var t = copy.transform;
		if (parent != null) t.SetParent(parent, false);
		else { t.lp = src.transform.position; t.lr = src.transform.rotation; }
		if (copy.activeInHierarchy) Activate(copy, true);
		return (Object)map[o];
	}
	static GameObject CloneTree(GameObject s, Dictionary<object, object> map)
	{
		var g = new GameObject(s.name, false) { tag = s.tag, layer = s.layer, self = s.self };
		var t = g.transform; t.lp = s.transform.lp; t.lr = s.transform.lr; t.ls = s.transform.ls;
		map[s] = g; map[s.transform] = t;
		foreach (var c in s.comps.Skip(1))
		{
			var k = (Component)c.CloneRaw(); k.m_Go = g;
			if (k is MonoBehaviour m) m.m_Awoken = m.m_Started = m.m_Live = false;
			k.OnCloned(); g.comps.Add(k); map[c] = k;
		}
		foreach (var kid in s.transform.kids) { var kg = CloneTree(kid.gameObject, map); kg.transform.p = t; t.kids.Add(kg.transform); }
		return g;
	}
	static void Remap(Component c, Dictionary<object, object> map)
	{
		object R(object v) => v != null && map.TryGetValue(v, out var n) ? n : v;
		for (var t = c.GetType(); t != typeof(Component); t = t.BaseType)
			foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				var v = f.GetValue(c);
				if (v == null || f.IsInitOnly) continue;
				if (v is Object) f.SetValue(c, R(v));
				else if (v is Array a && a.Rank == 1) { var b = (Array)a.Clone(); for (int i = 0; i < b.Length; i++) if (b.GetValue(i) is Object x) b.SetValue(R(x), i); f.SetValue(c, b); }
				else if (v is IList l && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
				{ var n = (IList)Activator.CreateInstance(v.GetType()); foreach (var x in l) n.Add(R(x)); f.SetValue(c, n); }
				else if (v is Events.UnityEventBase ue) f.SetValue(c, ue.Copy());
			}
	}

	// ---- coroutines and invokes
	internal static Coroutine StartCoroutine(MonoBehaviour m, IEnumerator e)
	{
		if (e == null) return null;
		if (m.m_Go == null || !m.m_Go.activeInHierarchy) { Debug.LogError("Coroutine couldn't be started because the the game object '" + m.name + "' is inactive!"); return null; }
		var c = new Coroutine { owner = m };
		c.stack.Push(e); coroutines.Add(c);
		Step(c);
		return c;
	}
	static void Step(Coroutine c)
	{
		c.frame = frame; c.wait = null;
		while (c.stack.Count > 0)
		{
			var top = c.stack.Peek(); bool more;
			try { more = top.MoveNext(); }
			catch (Exception ex) { Debug.LogException(ex); more = false; c.stack.Clear(); }
			if (!more) { c.stack.TryPop(out _); continue; }
			var y = top.Current;
			if (y is IEnumerator ie) { c.stack.Push(ie); continue; }
			c.wait = y;
			if (y is WaitForSeconds w) c.until = Time.t + w.s - 1e-6;
			return;
		}
		c.done = true; coroutines.Remove(c);
	}
	static bool Ready(Coroutine c, bool eof)
	{
		var w = c.wait;
		if (w is WaitForEndOfFrame) return eof;
		if (eof || c.frame == frame) return false;
		// Any other yield value resumes after one frame in this stub. Unity waits on some of
		// these, such as an AsyncOperation, until they finish.
		return w switch { WaitForSeconds => Time.t >= c.until, Coroutine o => o.done, WWW x => x.isDone, _ => true };
	}
	static void RunCoroutines(bool eof)
	{
		foreach (var c in coroutines.ToArray())
			if (!c.done && coroutines.Contains(c) && !c.owner.m_Destroyed && c.owner.m_Go.activeInHierarchy && Ready(c, eof)) Step(c);
	}
	static void RunInvokes()
	{
		foreach (var i in invokes.ToArray())
		{
			if (!invokes.Contains(i) || Time.time < i.at - 1e-4f) continue;
			invokes.Remove(i);
			if (Find(i.mb.GetType(), i.name, 0) == null) Debug.LogError("Trying to Invoke method: " + i.mb.GetType().Name + "." + i.name + " couldn't be called.");
			else if (Call(i.mb, i.name) is IEnumerator e) StartCoroutine(i.mb, e);
		}
	}

	// ---- one frame
	internal static void Frame()
	{
		// FixedUpdate is never sent here, unlike Unity. OnGUI runs once per frame, while Unity
		// calls it for each layout, repaint and input event.
		frame++; Time.t = frame / 60.0;
		Input.BeginFrame();
		foreach (var m in Live()) if (m.m_Live && !m.m_Started) { m.m_Started = true; Msg(m, "Start"); }
		foreach (var m in Live()) if (m.m_Live) { if (!m.m_Started) { m.m_Started = true; Msg(m, "Start"); } if (m.m_Live) Msg(m, "Update"); }
		RunInvokes();
		RunCoroutines(false);
		foreach (var m in Live()) if (m.m_Live && m.m_Started) Msg(m, "LateUpdate");
		GUI.BeginPass();
		foreach (var m in Live()) if (m.m_Live && m.m_Started) { GUI.enabled = true; Msg(m, "OnGUI"); }
		GUI.EndPass();
		RunCoroutines(true);
		foreach (var d in doomed.ToArray()) if (Time.time >= d.at - 1e-4f) { doomed.Remove(d); DestroyNow(d.o); }
		if (pendingLevel != null)
		{
			var lv = pendingLevel; pendingLevel = null;
			foreach (var t in roots.ToArray()) if (!t.gameObject.keep) DestroyNow(t.gameObject);
			Host.LoadLevel?.Invoke(lv);
		}
		if (Host.QuitRequested) QuitMessages();
	}
	internal static void QuitMessages()
	{
		if (quitSent) return;
		quitSent = true;
		foreach (var m in SceneObjects().SelectMany(g => g.comps).OfType<MonoBehaviour>().ToList()) Msg(m, "OnApplicationQuit");
	}
}
