// Stand-in for the engine's input (not the engine's code): key, mouse and touch state set by the host, read by the game.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Only a handful of keys are defined here, with the same numbers Unity gives them; Unity's
	/// enum has many more.
	/// </summary>
	public enum KeyCode
	{
		None = 0, Space = 32, Plus = 43, Minus = 45,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9, Equals = 61,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		Mouse0 = 323
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public float deltaTime;
		public int tapCount;
		public TouchPhase phase;
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
		static readonly bool[] mouseHeld = new bool[3], mouseDown = new bool[3];
		static Vector3 mouse, mouseDelta;
		static Touch[] touchList = new Touch[0];
		static Dictionary<string, KeyCode> names;

		/// <summary>
		/// Always zero in this stub, whereas Unity reads the device's accelerometer.
		/// </summary>
		public static Vector3 acceleration { get { return Vector3.zero; } }
		public static Vector3 mousePosition { get { return mouse; } }
		public static Touch[] touches { get { return (Touch[])touchList.Clone(); } }
		public static int touchCount { get { return touchList.Length; } }

		static KeyCode Code(string name)
		{
			if (names == null)
			{
				names = new Dictionary<string, KeyCode>();
				foreach (KeyCode k in Enum.GetValues(typeof(KeyCode)))
				{
					string s = k.ToString();
					if (k >= KeyCode.Alpha0 && k <= KeyCode.Alpha9) s = s.Substring(5);
					else if (s.EndsWith("Arrow")) s = s.Substring(0, s.Length - 5);
					else if (k == KeyCode.Equals) s = "=";
					else if (k == KeyCode.Minus) s = "-";
					else if (k == KeyCode.Plus) s = "+";
					else if (k == KeyCode.Mouse0) s = "mouse 0";
					names[s.ToLowerInvariant()] = k;
				}
			}
			KeyCode code;
			if (name == null || !names.TryGetValue(name, out code)) throw new ArgumentException("Input Key named: " + name + " is unknown");
			return code;
		}

		public static void SetKey(KeyCode key, bool pressed)
		{
			if (pressed && held.Add(key)) down.Add(key);
			if (!pressed) held.Remove(key);
		}
		public static void SetKey(string name, bool pressed) { SetKey(Code(name), pressed); }

		public static void SetMouse(Vector2 pos)
		{
			mouseDelta += new Vector3(pos.x - mouse.x, pos.y - mouse.y, 0);
			mouse = new Vector3(pos.x, pos.y, 0);
		}

		public static void SetMouseButton(int button, bool pressed)
		{
			if (pressed && !mouseHeld[button]) mouseDown[button] = true;
			mouseHeld[button] = pressed;
			SetKey(KeyCode.Mouse0 + button, pressed);
		}

		public static void SetTouches(params Touch[] list) { touchList = list ?? new Touch[0]; }

		internal static void EndFrame()
		{
			down.Clear();
			Array.Clear(mouseDown, 0, 3);
			mouseDelta = Vector3.zero;
		}

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKey(string name) { return GetKey(Code(name)); }
		public static bool GetKeyDown(string name) { return GetKeyDown(Code(name)); }
		public static bool GetMouseButton(int button) { return mouseHeld[button]; }
		public static bool GetMouseButtonDown(int button) { return mouseDown[button]; }

		static float Pair(KeyCode neg, KeyCode pos, KeyCode neg2, KeyCode pos2)
		{
			return ((held.Contains(pos) || held.Contains(pos2)) ? 1f : 0f) - ((held.Contains(neg) || held.Contains(neg2)) ? 1f : 0f);
		}

		public static float GetAxisRaw(string axis)
		{
			switch (axis)
			{
				case "Horizontal": return Pair(KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.A, KeyCode.D);
				case "Vertical": return Pair(KeyCode.DownArrow, KeyCode.UpArrow, KeyCode.S, KeyCode.W);
				case "Mouse X": return mouseDelta.x * 0.1f;
				case "Mouse Y": return mouseDelta.y * 0.1f;
			}
			throw new ArgumentException("Input Axis " + axis + " is not setup.");
		}

		/// <summary>
		/// Returns the raw value, so keyboard axes jump straight to -1, 0 or 1, whereas Unity's
		/// GetAxis eases them toward the target using each axis's sensitivity and gravity settings.
		/// </summary>
		public static float GetAxis(string axis) { return GetAxisRaw(axis); }
	}
}
