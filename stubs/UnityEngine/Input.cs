// Stand-in for the Unity engine: Input (keys, mouse, scroll, touches set by the Host for the next frame, kept inside the
// system cursor clip), KeyCode, Touch.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
public struct Touch
{
	public int fingerId { get; set; }
	public Vector2 position { get; set; }
	public Vector2 deltaPosition { get; set; }
	public TouchPhase phase { get; set; }
}

public static class Input
{
	static HashSet<KeyCode> next = new HashSet<KeyCode>(), held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
	static Vector2 mouseNext; static bool leftNext, left, leftWas; static Vector3 mouse;
	internal static float scrollNext; static float scroll;
	internal static Touch[] touchNext = new Touch[0]; static Touch[] touch = new Touch[0];
	internal static void Clear()
	{
		next.Clear(); held.Clear(); down.Clear(); up.Clear();
		mouseNext = Vector2.zero; mouse = Vector3.zero; leftNext = left = leftWas = false;
		scrollNext = scroll = 0; touchNext = touch = new Touch[0];
	}
	internal static void SetKey(KeyCode k, bool h) { if (h) next.Add(k); else next.Remove(k); }
	internal static void SetMouse(Vector2 p, bool l) { mouseNext = p; leftNext = l; }
	// keys, buttons and touches stay as set; a scroll counts for one frame
	internal static void BeginFrame()
	{
		down = new HashSet<KeyCode>(next.Except(held)); up = new HashSet<KeyCode>(held.Except(next)); held = new HashSet<KeyCode>(next);
		leftWas = left; left = leftNext; mouse = SystemCursor.Confine(mouseNext);
		scroll = scrollNext; scrollNext = 0;
		touch = touchNext.Select(t => { t.deltaPosition = SystemCursor.Confine(t.position) - SystemCursor.Confine(t.position - t.deltaPosition); t.position = SystemCursor.Confine(t.position); return t; }).ToArray();
	}
	public static bool GetKey(KeyCode k) => held.Contains(k);
	public static bool GetKeyDown(KeyCode k) => down.Contains(k);
	public static bool GetKeyUp(KeyCode k) => up.Contains(k);
	/// <summary>
	/// Only button 0 is tracked here, so buttons 1 and 2 always give false, where Unity reports the
	/// right and middle buttons.
	/// </summary>
	public static bool GetMouseButton(int b) => b == 0 && left;
	public static bool GetMouseButtonDown(int b) => b == 0 && left && !leftWas;
	/// <summary>
	/// Any name other than the scroll wheel gives 0 here, including Unity's default axes such as
	/// Horizontal. Unity returns their values and throws for an axis that is not set up.
	/// </summary>
	public static float GetAxis(string n) => n == "Mouse ScrollWheel" ? scroll : 0;
	public static Vector3 mousePosition => mouse;
	public static int touchCount => touch.Length;
	public static Touch[] touches => touch.ToArray();
	public static Touch GetTouch(int i) => touch[i];
}

public enum KeyCode
{
	None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
	Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
	A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127,
	Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
	UpArrow = 273, DownArrow, RightArrow, LeftArrow, Menu = 319
}
