// Stand-in for the Unity engine: Camera projection, Physics raycasts over collider bounds, GeometryUtility, LayerMask, meshes, colliders, renderers, materials, shaders, lights, skybox.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

/// <summary>
/// Imitates Unity camera projection, bounds-based raycasts, frustum tests, layers, and material and
/// renderer handling. A ray or frustum tests the world box that Collider.World builds from the
/// eight corners of the mesh bounds. When there is no mesh, that box is a unit cube. The checks use
/// this box, not the object's real shape.
/// </summary>
public enum RenderingPath { UsePlayerSettings = -1, VertexLit, Forward, DeferredLighting, DeferredShading }

public class Camera : Behaviour
{
	public float fieldOfView { get; set; } = 60;
	public float nearClipPlane { get; set; } = 0.3f;
	public float farClipPlane { get; set; } = 1000;
	public float aspect { get; set; } = 1280f / 720;
	public int cullingMask { get; set; } = -1;
	public RenderingPath renderingPath { get; set; } = RenderingPath.UsePlayerSettings;
	public static Camera main => Engine.SceneObjects().Where(g => g.activeInHierarchy && g.tag == "MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
	public void CopyFrom(Camera o)
	{
		fieldOfView = o.fieldOfView; nearClipPlane = o.nearClipPlane; farClipPlane = o.farClipPlane; aspect = o.aspect;
		cullingMask = o.cullingMask; renderingPath = o.renderingPath;
		transform.position = o.transform.position; transform.rotation = o.transform.rotation;
	}
	float Tan => Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2);
	// camera space (x right, y up, z forward) of a screen point at depth z
	Vector3 Local(Vector3 s, float z)
	{
		float nx = s.x / Screen.width * 2 - 1, ny = s.y / Screen.height * 2 - 1;
		return new Vector3(nx * Tan * aspect * z, ny * Tan * z, z);
	}
	public Ray ScreenPointToRay(Vector3 s)
	{
		var a = Local(s, nearClipPlane);
		return new Ray(transform.position + transform.rotation * a, transform.rotation * a);
	}
	public Vector3 ScreenToWorldPoint(Vector3 s) => transform.position + transform.rotation * Local(s, s.z);
	public Vector3 WorldToScreenPoint(Vector3 w)
	{
		var l = Quaternion.Inverse(transform.rotation) * (w - transform.position);
		return new Vector3((l.x / (Tan * aspect * l.z) + 1) / 2 * Screen.width, (l.y / (Tan * l.z) + 1) / 2 * Screen.height, l.z);
	}
}

public struct RaycastHit
{
	public Collider collider { get; internal set; }
	public Transform transform => collider?.transform;
	public float distance { get; internal set; }
}

public static class Physics
{
	public const int DefaultRaycastLayers = ~4;
	// the nearest enabled collider of an active object on the mask whose world bounds the ray crosses
	public static bool Raycast(Ray r, out RaycastHit hit, float max = float.PositiveInfinity, int mask = DefaultRaycastLayers)
	{
		// Unity tests each collider's own shape. Here only the axis-aligned box counts, so a ray
		// that passes through an empty corner of a rotated or round object still hits it.
		hit = Engine.SceneObjects().Where(g => g.activeInHierarchy && (mask & 1 << g.layer) != 0).SelectMany(g => g.comps.OfType<Collider>())
			.Select(c => c.enabled && c.bounds.IntersectRay(r, out float d) && d <= max ? new RaycastHit { collider = c, distance = d } : default)
			.Where(h => h.collider != null).OrderBy(h => h.distance).FirstOrDefault();
		return hit.collider != null;
	}
}

public static class GeometryUtility
{
	// left, right, bottom, top, near, far; normals point inwards
	public static Plane[] CalculateFrustumPlanes(Camera c)
	{
		var t = c.transform; Vector3 p = t.position, f = t.forward, r = t.right, u = t.up;
		float tv = Mathf.Tan(c.fieldOfView * Mathf.Deg2Rad / 2), th = tv * c.aspect;
		var pl = new[] { new Plane(Vector3.Cross(f - r * th, u), p), new Plane(Vector3.Cross(f + r * th, u), p), new Plane(Vector3.Cross(f - u * tv, r), p),
			new Plane(Vector3.Cross(f + u * tv, r), p), new Plane(f, p + f * c.nearClipPlane), new Plane(-f, p + f * c.farClipPlane) };
		for (int i = 0; i < 4; i++) if (pl[i].GetDistanceToPoint(p + f) < 0) { pl[i].normal = -pl[i].normal; pl[i].distance = -pl[i].distance; }
		return pl;
	}
	public static bool TestPlanesAABB(Plane[] planes, Bounds b) => planes.All(pl =>
		pl.GetDistanceToPoint(new Vector3(pl.normal.x >= 0 ? b.max.x : b.min.x, pl.normal.y >= 0 ? b.max.y : b.min.y, pl.normal.z >= 0 ? b.max.z : b.min.z)) >= 0);
}

public struct LayerMask
{
	public int value;
	static readonly Dictionary<int, string> names = new Dictionary<int, string> { { 0, "Default" }, { 1, "TransparentFX" }, { 2, "Ignore Raycast" }, { 4, "Water" }, { 5, "UI" }, { 8, "Analyzing" } };
	public static int NameToLayer(string n) { foreach (var p in names) if (p.Value == n) return p.Key; return -1; }
	public static implicit operator int(LayerMask m) => m.value;
	public static implicit operator LayerMask(int i) => new LayerMask { value = i };
}

public class Mesh : Object { public Bounds bounds { get; set; } }
public class MeshFilter : Component { public Mesh mesh { get; set; } }

public class Collider : Component
{
	public bool enabled { get; set; } = true;
	// world box around the object's mesh bounds (a unit box without a mesh)
	public Bounds bounds => World(this);
	internal static Bounds World(Component c)
	{
		var m = c.GetComponent<MeshFilter>()?.mesh; var l = m != null ? m.bounds : new Bounds(Vector3.zero, Vector3.one);
		Bounds? w = null;
		for (int i = 0; i < 8; i++)
		{
			var p = c.transform.TransformPoint(new Vector3((i & 1) == 0 ? l.min.x : l.max.x, (i & 2) == 0 ? l.min.y : l.max.y, (i & 4) == 0 ? l.min.z : l.max.z));
			if (w is Bounds b) { b.Encapsulate(p); w = b; } else w = new Bounds(p, Vector3.zero);
		}
		return w.Value;
	}
}
public class BoxCollider : Collider { }

public class Shader : Object
{
	static readonly Dictionary<string, Shader> all = new Dictionary<string, Shader>();
	/// <summary>
	/// An unknown name gives a new shader in this stub and is cached under that name. Unity's
	/// Shader.Find returns null when no shader has that name.
	/// </summary>
	public static Shader Find(string n) { return all.TryGetValue(n, out var s) ? s : all[n] = new Shader { name = n }; }
}

public class Material : Object
{
	public Shader shader { get; set; }
	public Color color { get; set; } = Color.white;
	public Material(Shader s) { shader = s; }
	public Material(Material m) { CopyPropertiesFromMaterial(m); shader = m.shader; name = m.name; }
	/// <summary>
	/// Only the color is copied here. Unity's CopyPropertiesFromMaterial copies every property of
	/// the material.
	/// </summary>
	public void CopyPropertiesFromMaterial(Material m) { color = m.color; }
	public override string ToString() => name + " (" + shader?.name + ", " + color + ")";
}

public class Renderer : Component
{
	Material[] mats = new Material[0]; bool[] own = new bool[0];
	public bool enabled { get; set; } = true;
	public Material sharedMaterial { get => mats.FirstOrDefault(); set => sharedMaterials = new[] { value }; }
	public Material[] sharedMaterials { get => (Material[])mats.Clone(); set { mats = (Material[])value.Clone(); own = new bool[mats.Length]; } }
	// like Unity, the first read of .material/.materials gives this renderer its own copies
	public Material material { get { Own(0); return mats.FirstOrDefault(); } set { sharedMaterial = value; own[0] = true; } }
	public Material[] materials { get { for (int i = 0; i < mats.Length; i++) Own(i); return (Material[])mats.Clone(); } set { sharedMaterials = value; Array.Fill(own, true); } }
	void Own(int i)
	{
		if (i >= mats.Length || own[i] || mats[i] == null) return;
		mats[i] = new Material(mats[i]) { name = mats[i].name + " (Instance)" }; own[i] = true;
	}
	internal override void OnCloned() => own = new bool[mats.Length];
	public Bounds bounds => Collider.World(this);
}
public class MeshRenderer : Renderer { }

public class Skybox : Behaviour { public Material material { get; set; } }
public class Light : Behaviour { }
