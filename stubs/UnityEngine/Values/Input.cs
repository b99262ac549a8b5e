// Stand-in for UnityEngine.Input (Unity 4 API): keys, mouse and touches as set by the engine host; Down/Up hold for the frame of the change.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public sealed class Input
	{
		static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
		static Touch[] s_Touches = new Touch[0];
		static Dictionary<string, KeyCode> s_KeyNames;

		public static Vector3 mousePosition { get; private set; }
		public static Vector3 acceleration { get; internal set; }
		public static bool multiTouchEnabled { get; set; } = true;

		public static bool anyKey { get { return s_Held.Count > 0; } }
		public static bool anyKeyDown { get { return s_Down.Count > 0; } }

		public static Touch[] touches { get { return (Touch[])s_Touches.Clone(); } }
		public static int touchCount { get { return s_Touches.Length; } }

		public static Touch GetTouch(int index)
		{
			if (index < 0 || index >= s_Touches.Length)
				throw new ArgumentException("Index out of bounds.");
			return s_Touches[index];
		}

		public static bool GetKey(KeyCode key) { return s_Held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }
		public static bool GetKey(string name) { return s_Held.Contains(KeyFromName(name)); }
		public static bool GetKeyDown(string name) { return s_Down.Contains(KeyFromName(name)); }
		public static bool GetKeyUp(string name) { return s_Up.Contains(KeyFromName(name)); }

		public static bool GetMouseButton(int button) { return s_Held.Contains(MouseKey(button)); }
		public static bool GetMouseButtonDown(int button) { return s_Down.Contains(MouseKey(button)); }
		public static bool GetMouseButtonUp(int button) { return s_Up.Contains(MouseKey(button)); }

		// ---- engine host side ----

		internal static void SetKey(KeyCode key, bool down)
		{
			if (down)
			{
				if (s_Held.Add(key))
					s_Down.Add(key);
			}
			else if (s_Held.Remove(key))
			{
				s_Up.Add(key);
			}
		}

		internal static void SetMouseButton(int button, bool down) { SetKey(MouseKey(button), down); }

		internal static void SetMousePosition(Vector3 position) { mousePosition = position; }

		internal static void SetTouches(Touch[] touches) { s_Touches = touches == null ? new Touch[0] : (Touch[])touches.Clone(); }

		// Called at the end of each frame: the Down/Up edges of this frame are over; a touch that began or moved
		// is stationary next frame (until the host moves it again), an ended or cancelled touch is gone.
		internal static void NextFrame()
		{
			s_Down.Clear();
			s_Up.Clear();
			List<Touch> next = new List<Touch>();
			foreach (Touch t in s_Touches)
			{
				if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
					continue;
				Touch n = t;
				n.phase = TouchPhase.Stationary;
				n.deltaPosition = Vector2.zero;
				next.Add(n);
			}
			s_Touches = next.ToArray();
		}

		internal static void Reset()
		{
			s_Held.Clear();
			s_Down.Clear();
			s_Up.Clear();
			s_Touches = new Touch[0];
			mousePosition = Vector3.zero;
			acceleration = Vector3.zero;
		}

		static KeyCode MouseKey(int button)
		{
			if (button < 0 || button > 6)
				throw new ArgumentException("Invalid mouse button index.");
			return KeyCode.Mouse0 + button;
		}

		// Unity's key names: "a", "1", "[1]", "up", "left shift", "escape", "mouse 0", "f1", ...
		static KeyCode KeyFromName(string name)
		{
			if (s_KeyNames == null)
			{
				Dictionary<string, KeyCode> names = new Dictionary<string, KeyCode>();
				foreach (KeyCode k in Enum.GetValues(typeof(KeyCode)))
				{
					string n = NameOfKey(k);
					if (!names.ContainsKey(n))
						names[n] = k;
				}
				s_KeyNames = names;
			}
			KeyCode key;
			if (name == null || !s_KeyNames.TryGetValue(name, out key))
				throw new ArgumentException("Input Key named: " + name + " is unknown");
			return key;
		}

		static string NameOfKey(KeyCode k)
		{
			string s = k.ToString();
			if (k >= KeyCode.Alpha0 && k <= KeyCode.Alpha9)
				return s.Substring(5);
			if (k >= KeyCode.Keypad0 && k <= KeyCode.Keypad9)
				return "[" + s.Substring(6) + "]";
			if (k >= KeyCode.Mouse0 && k <= KeyCode.Mouse6)
				return "mouse " + s.Substring(5);
			switch (k)
			{
				case KeyCode.UpArrow: return "up";
				case KeyCode.DownArrow: return "down";
				case KeyCode.LeftArrow: return "left";
				case KeyCode.RightArrow: return "right";
				case KeyCode.KeypadPeriod: return "[.]";
				case KeyCode.KeypadDivide: return "[/]";
				case KeyCode.KeypadMultiply: return "[*]";
				case KeyCode.KeypadMinus: return "[-]";
				case KeyCode.KeypadPlus: return "[+]";
				case KeyCode.KeypadEnter: return "enter";
				case KeyCode.KeypadEquals: return "equals";
				case KeyCode.Numlock: return "numlock";
				case KeyCode.LeftControl: return "left ctrl";
				case KeyCode.RightControl: return "right ctrl";
				case KeyCode.CapsLock: return "caps lock";
				case KeyCode.ScrollLock: return "scroll lock";
				case KeyCode.PageUp: return "page up";
				case KeyCode.PageDown: return "page down";
				case KeyCode.Minus: return "-";
				case KeyCode.Equals: return "=";
				case KeyCode.Comma: return ",";
				case KeyCode.Period: return ".";
				case KeyCode.Slash: return "/";
				case KeyCode.Semicolon: return ";";
				case KeyCode.Quote: return "'";
				case KeyCode.LeftBracket: return "[";
				case KeyCode.RightBracket: return "]";
				case KeyCode.Backslash: return "\\";
				case KeyCode.BackQuote: return "`";
			}
			// CamelCase to lower-case words: LeftShift -> "left shift".
			StringBuilder sb = new StringBuilder();
			// Keys not named in the switch get their enum name split into lower-case words, so a
			// name Unity spells otherwise, such as "left cmd" for the left command key, finds no
			// entry and throws ArgumentException here, where Unity would answer.
			for (int i = 0; i < s.Length; i++)
			{
				if (i > 0 && char.IsUpper(s[i]))
					sb.Append(' ');
				sb.Append(char.ToLowerInvariant(s[i]));
			}
			return sb.ToString();
		}
	}

	// Stand-in for UnityEngine.Touch (Unity 4 API): one finger on the screen; settable so a host or test can build touches.
	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}
}
