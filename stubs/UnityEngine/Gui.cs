// Stand-in for the Unity engine: immediate-mode GUI (GUI, GUILayout, GUIContent, GUISkin). Nothing is drawn: each OnGUI pass
// records its controls into Host.Controls; a click (by text) and slider values set by the Host count in the next pass.
using System;
using System.Collections.Generic;

namespace UnityEngine;

/// <summary>
/// Records the controls that OnGUI draws instead of drawing them. Clicks and slider values are
/// matched to controls by their text and by the order in which sliders are drawn.
/// </summary>
public class GUIContent { }
public sealed class GUISkin : Object { }
public sealed class GUILayoutOption { }

public class GUI
{
	public delegate void WindowFunction(int id);
	internal static string click; internal static Dictionary<int, float> slides = new Dictionary<int, float>();
	static string passClick; static int slider; static List<GuiControl> rec = new List<GuiControl>();
	public static GUISkin skin { get; set; }
	public static bool enabled { get; set; } = true;
	public static bool changed { get; set; }
	internal static void Clear() { click = null; slides.Clear(); skin = null; }
	internal static void BeginPass() { passClick = click; click = null; slider = 0; rec = new List<GuiControl>(); changed = false; }
	internal static void EndPass() { Host.Controls.Clear(); Host.Controls.AddRange(rec); }
	internal static void Rec(string kind, string text, object v = null) => rec.Add(new GuiControl { Kind = kind, Text = text ?? "", Value = v });
	static bool Hit(string text)
	{
		if (!enabled || passClick == null || passClick != (text ?? "")) return false;
		passClick = null; changed = true; return true;
	}
	internal static bool Press(string text) { Rec("Button", text); return Hit(text); }
	internal static bool Tog(bool v, string text) { Rec("Toggle", text, v); return Hit(text) ? !v : v; }
	internal static int Choose(string kind, int sel, string[] items)
	{
		Rec(kind, string.Join("|", items), sel);
		for (int i = 0; i < items.Length; i++) if (Hit(items[i])) return i;
		return sel;
	}
	// sliders are numbered in drawing order within a pass
	internal static float Slide(string kind, float v, float a, float b)
	{
		int i = slider++; Rec(kind, "#" + i, v);
		if (!enabled || !slides.Remove(i, out var n)) return v;
		changed = true; return Math.Clamp(n, Math.Min(a, b), Math.Max(a, b));
	}

	public static void Label(Rect r, string t) => Rec("Label", t);
	public static void Box(Rect r, string t) => Rec("Box", t);
	public static bool Button(Rect r, string t) => Press(t);
	public static bool Toggle(Rect r, bool v, string t) => Tog(v, t);
	public static int Toolbar(Rect r, int sel, string[] items) => Choose("Toolbar", sel, items);
	public static int SelectionGrid(Rect r, int sel, string[] items, int xCount) => Choose("SelectionGrid", sel, items);
	public static float VerticalSlider(Rect r, float v, float a, float b) => Slide("VerticalSlider", v, a, b);
	public static Rect Window(int id, Rect r, WindowFunction f, string t) { Rec("Window", t); f(id); return r; }
	/// <summary>
	/// Scroll positions come back unchanged here. In Unity, dragging or the mouse wheel moves them.
	/// </summary>
	public static Vector2 BeginScrollView(Rect r, Vector2 p, Rect view) => p;
	public static void EndScrollView() { }
}

public class GUILayout
{
	public static GUILayoutOption ExpandWidth(bool e) => new GUILayoutOption();
	public static void Label(string t, params GUILayoutOption[] o) => GUI.Rec("Label", t);
	public static bool Button(string t, params GUILayoutOption[] o) => GUI.Press(t);
	public static float HorizontalSlider(float v, float a, float b, params GUILayoutOption[] o) => GUI.Slide("HorizontalSlider", v, a, b);
	public static void Space(float p) { }
	public static void FlexibleSpace() { }
	public static void BeginHorizontal(params GUILayoutOption[] o) { }
	public static void EndHorizontal() { }
	public static void BeginVertical(params GUILayoutOption[] o) { }
	public static void EndVertical() { }
	public static void BeginArea(Rect r) { }
	public static void EndArea() { }
	public static Vector2 BeginScrollView(Vector2 p, params GUILayoutOption[] o) => p;
	public static void EndScrollView() { }
}
