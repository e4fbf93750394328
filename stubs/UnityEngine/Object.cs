// Stand-in for the Unity engine: object model (Object with fake null, GameObject, Component, Behaviour, MonoBehaviour, Transform), yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
public enum Space { World, Self }
[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }

public class Object
{
	static int lastId;
	int id = ++lastId;
	string nm = "";
	internal bool m_Destroyed;
	public string name { get => this is Component c && c.m_Go != null ? c.m_Go.name : nm; set { if (this is Component c && c.m_Go != null) c.m_Go.name = value; else nm = value; } }
	public override string ToString() => name + " (" + GetType().FullName + ")";
	public override bool Equals(object o) => o is Object x ? this == x : o == null && m_Destroyed;
	public override int GetHashCode() => id;
	static bool Dead(Object o) => ReferenceEquals(o, null) || o.m_Destroyed;
	public static bool operator ==(Object a, Object b) { bool da = Dead(a), db = Dead(b); return da || db ? da && db : ReferenceEquals(a, b); }
	public static bool operator !=(Object a, Object b) => !(a == b);
	public static implicit operator bool(Object o) => !Dead(o);
	internal Object CloneRaw() { var o = (Object)MemberwiseClone(); o.id = ++lastId; return o; }
	internal virtual void OnCloned() { }

	public static void Destroy(Object o, float t = 0) { if (!Dead(o)) Engine.DestroyLater(o, t); }
	public static void DestroyImmediate(Object o) { if (!Dead(o)) Engine.DestroyNow(o); }
	/// <summary>
	/// For a child object this marks its root to be kept, where Unity logs that DontDestroyOnLoad
	/// only works for root GameObjects and does not apply it.
	/// </summary>
	public static void DontDestroyOnLoad(Object o) { var g = o as GameObject ?? (o as Component)?.gameObject; if (g != null) g.transform.root.gameObject.keep = true; }
	public static Object FindObjectOfType(Type t) => FindObjectsOfType(t).FirstOrDefault();
	public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
	public static Object[] FindObjectsOfType(Type t) => Engine.SceneObjects().Where(g => g.activeInHierarchy)
		.SelectMany(g => g.comps.Prepend<Object>(g)).Where(c => t.IsInstanceOfType(c) && !(c is Behaviour b && !b.enabled)).ToArray();
	public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
	public static Object Instantiate(Object o, Transform parent) => Engine.Clone(o, parent);
}

public sealed class GameObject : Object
{
	internal List<Component> comps = new List<Component>();
	internal bool self = true, scene, keep;
	/// <summary>
	/// Any string is accepted as a tag in this stub, where Unity throws when the tag is not defined
	/// in the project's tag list.
	/// </summary>
	public string tag { get; set; } = "Untagged";
	public int layer { get; set; }
	public GameObject() : this("New Game Object") { }
	public GameObject(string name) : this(name, true) { }
	public GameObject(string name, params Type[] types) : this(name, true) { foreach (var t in types) AddComponent(t); }
	internal GameObject(string name, bool inScene)
	{
		this.name = name; scene = inScene;
		var t = new Transform { m_Go = this }; comps.Add(t);
		if (inScene) Engine.roots.Add(t);
	}
	public Transform transform => (Transform)comps[0];
	public GameObject gameObject => this;
	public bool activeSelf => self;
	public bool activeInHierarchy => !m_Destroyed && self && (transform.parent != null ? transform.parent.gameObject.activeInHierarchy : scene);
	public void SetActive(bool v)
	{
		if (self == v) return;
		bool was = activeInHierarchy; self = v;
		if (was != activeInHierarchy) Engine.Activate(this, !was);
	}
	public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
	public Component AddComponent(Type t)
	{
		var c = (Component)Activator.CreateInstance(t, true);
		c.m_Go = this; comps.Add(c);
		if (activeInHierarchy) Engine.Wake(c);
		return c;
	}
	public Component GetComponent(Type t) => comps.FirstOrDefault(t.IsInstanceOfType);
	public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
	public T[] GetComponents<T>() => comps.OfType<T>().ToArray();
	internal IEnumerable<GameObject> Tree(bool inactive) { if (inactive || activeInHierarchy) { yield return this; foreach (var k in transform.kids.ToArray()) foreach (var g in k.gameObject.Tree(inactive)) yield return g; } }
	public T[] GetComponentsInChildren<T>(bool inactive = false) => Tree(inactive || !transform.root.gameObject.scene).SelectMany(g => g.comps).OfType<T>().ToArray();
	public void SendMessage(string m, object a = null, SendMessageOptions o = SendMessageOptions.RequireReceiver) => Engine.Send(new[] { this }, m, a, o);
	public void SendMessage(string m, SendMessageOptions o) => SendMessage(m, null, o);
	// "/A/B" from a root, "A/B" or "B" anywhere; active objects only
	public static GameObject Find(string path)
	{
		bool abs = path.StartsWith("/"); var parts = path.Split('/');
		var cands = abs ? Engine.roots.Select(t => t.gameObject).Where(g => g.name == parts[1]) : Engine.SceneObjects().Where(g => g.name == parts[0]);
		foreach (var g in cands)
		{
			var t = g.transform;
			for (int i = abs ? 2 : 1; i < parts.Length && t != null; i++) t = t.Find(parts[i]);
			if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
		}
		return null;
	}
}

public class Component : Object
{
	internal GameObject m_Go;
	public GameObject gameObject => m_Go;
	public Transform transform => m_Go?.transform;
	public T GetComponent<T>() => m_Go.GetComponent<T>();
	public T[] GetComponentsInChildren<T>(bool inactive = false) => m_Go.GetComponentsInChildren<T>(inactive);
	public void SendMessage(string m, object a = null, SendMessageOptions o = SendMessageOptions.RequireReceiver) => m_Go.SendMessage(m, a, o);
	public void SendMessage(string m, SendMessageOptions o) => m_Go.SendMessage(m, o);
}

public class Behaviour : Component
{
	bool on = true;
	public bool enabled { get => on; set { if (on == value) return; on = value; if (this is MonoBehaviour m) Engine.EnabledChanged(m); } }
	public bool isActiveAndEnabled => on && m_Go != null && m_Go.activeInHierarchy;
}

public class MonoBehaviour : Behaviour
{
	internal bool m_Awoken, m_Started, m_Live;
	public static void print(object m) => Debug.Log(m);
	public Coroutine StartCoroutine(IEnumerator e) => Engine.StartCoroutine(this, e);
	public void Invoke(string m, float t) => Engine.invokes.Add(new Engine.Inv { mb = this, name = m, at = Time.time + t });
	public void CancelInvoke() => Engine.invokes.RemoveAll(i => i.mb == (object)this);
	public void CancelInvoke(string m) => Engine.invokes.RemoveAll(i => i.mb == (object)this && i.name == m);
}

public class Transform : Component, IEnumerable
{
	internal Vector3 lp, ls = Vector3.one;
	internal Quaternion lr = Quaternion.identity;
	internal Transform p;
	internal List<Transform> kids = new List<Transform>();
	public Vector3 localPosition { get => lp; set => lp = value; }
	public Quaternion localRotation { get => lr; set => lr = value; }
	public Vector3 localScale { get => ls; set => ls = value; }
	public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }
	public Vector3 position { get => p == null ? lp : p.TransformPoint(lp); set => lp = p == null ? value : p.InverseTransformPoint(value); }
	public Quaternion rotation { get => p == null ? lr : p.rotation * lr; set => lr = p == null ? value : Quaternion.Inverse(p.rotation) * value; }
	public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
	public Vector3 lossyScale => p == null ? ls : Vector3.Scale(p.lossyScale, ls);
	public Vector3 forward => rotation * Vector3.forward;
	public Vector3 right => rotation * Vector3.right;
	public Vector3 up => rotation * Vector3.up;
	public Transform parent { get => p; set => SetParent(value, true); }
	public Transform root => p == null ? this : p.root;
	public int childCount => kids.Count;
	public void SetParent(Transform np, bool worldStays = true)
	{
		if (np == p) return;
		bool was = m_Go.activeInHierarchy;
		Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
		if (p != null) p.kids.Remove(this); else Engine.roots.Remove(this);
		p = np;
		if (p != null) p.kids.Add(this); else { m_Go.scene = true; Engine.roots.Add(this); }
		if (worldStays)
		{
			position = wp; rotation = wr;
			var s = p == null ? Vector3.one : p.lossyScale;
			ls = new Vector3(s.x != 0 ? ws.x / s.x : 0, s.y != 0 ? ws.y / s.y : 0, s.z != 0 ? ws.z / s.z : 0);
		}
		if (was != m_Go.activeInHierarchy) Engine.Activate(m_Go, !was);
	}
	public Vector3 TransformPoint(Vector3 v) { var r = lp + lr * Vector3.Scale(ls, v); return p == null ? r : p.TransformPoint(r); }
	public Vector3 InverseTransformPoint(Vector3 v)
	{
		if (p != null) v = p.InverseTransformPoint(v);
		v = Quaternion.Inverse(lr) * (v - lp);
		return new Vector3(ls.x != 0 ? v.x / ls.x : 0, ls.y != 0 ? v.y / ls.y : 0, ls.z != 0 ? v.z / ls.z : 0);
	}
	public void Translate(Vector3 v, Space s = Space.Self) => position += s == Space.Self ? rotation * v : v;
	public void Rotate(Vector3 axis, float angle, Space s = Space.Self) { var q = Quaternion.AngleAxis(angle, axis); if (s == Space.Self) lr = lr * q; else rotation = q * rotation; }
	public void RotateAround(Vector3 point, Vector3 axis, float angle)
	{
		var q = Quaternion.AngleAxis(angle, axis);
		position = point + q * (position - point); rotation = q * rotation;
	}
	public void LookAt(Transform t) => LookAt(t.position);
	public void LookAt(Vector3 w) { var d = w - position; if (d != Vector3.zero) rotation = Quaternion.LookRotation(d); }
	public Transform Find(string path)
	{
		Transform t = this;
		foreach (var n in path.Split('/')) { t = t.kids.FirstOrDefault(k => k.name == n); if (t == null) return null; }
		return t;
	}
	public Transform FindChild(string path) => Find(path);
	public Transform GetChild(int i) => kids[i];
	public IEnumerator GetEnumerator() => kids.ToList().GetEnumerator();
}

public class YieldInstruction { }
public class Coroutine : YieldInstruction
{
	internal MonoBehaviour owner;
	internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
	internal object wait; internal double until; internal int frame; internal bool done;
}
public sealed class WaitForSeconds : YieldInstruction { internal float s; public WaitForSeconds(float seconds) { s = seconds; } }
public sealed class WaitForEndOfFrame : YieldInstruction { }
