// Stand-in for UnityEngine's immediate-mode GUI (GUI, GUILayout, GUILayoutOption, GUIUtility, GUIStyle, GUIStyleState, GUIContent, GUISkin; Unity 4 API): state only; a button is true only when the host clicks it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class GUI
	{
		public delegate void WindowFunction(int id);

		static GUISkin s_Skin;
		static int s_GroupDepth;

		public static Color color { get; set; } = Color.white;
		public static Color backgroundColor { get; set; } = Color.white;
		public static Color contentColor { get; set; } = Color.white;
		public static int depth { get; set; }
		public static bool enabled { get; set; } = true;
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

		// The skin in use; the built-in one when none was set.
		public static GUISkin skin
		{
			get
			{
				if (s_Skin == null)
					s_Skin = new GUISkin();
				return s_Skin;
			}
			set { s_Skin = value; }
		}

		// ---- controls ----

		public static void Label(Rect position, string text) { }
		/// <summary>
		/// Label, Box and DrawTexture have empty bodies in this stub, so nothing is drawn and the
		/// rectangle, content and style are ignored, unlike Unity, which draws them on the screen.
		/// </summary>
		public static void Label(Rect position, Texture image) { }
		public static void Label(Rect position, GUIContent content) { }
		public static void Label(Rect position, string text, GUIStyle style) { }
		public static void Label(Rect position, GUIContent content, GUIStyle style) { }

		public static void Box(Rect position, string text) { }
		public static void Box(Rect position, Texture image) { }
		public static void Box(Rect position, GUIContent content) { }
		public static void Box(Rect position, string text, GUIStyle style) { }

		public static void DrawTexture(Rect position, Texture image) { }

		// True once when the host clicked a button with this text (EngineHost.ClickGUIButton) for this OnGUI pass.
		public static bool Button(Rect position, string text) { return Clicked(text); }
		/// <summary>
		/// A texture button counts as clicked when the host clicks the texture's name, because this
		/// stub matches clicks by name; Unity reacts to the mouse over the button's rectangle.
		/// </summary>
		public static bool Button(Rect position, Texture image) { return Clicked(image != null ? image.name : null); }
		public static bool Button(Rect position, GUIContent content) { return Clicked(content); }
		public static bool Button(Rect position, string text, GUIStyle style) { return Clicked(text); }
		public static bool Button(Rect position, Texture image, GUIStyle style) { return Clicked(image != null ? image.name : null); }
		public static bool Button(Rect position, GUIContent content, GUIStyle style) { return Clicked(content); }

		// A click on the toggle's text flips it.
		public static bool Toggle(Rect position, bool value, string text) { return Clicked(text) ? !value : value; }
		public static bool Toggle(Rect position, bool value, GUIContent content) { return Clicked(content) ? !value : value; }
		public static bool Toggle(Rect position, bool value, string text, GUIStyle style) { return Clicked(text) ? !value : value; }

		// Nobody types here: the text comes back as it went in, cut to maxLength.
		public static string TextField(Rect position, string text) { return TextField(position, text, -1); }
		public static string TextField(Rect position, string text, GUIStyle style) { return TextField(position, text, -1); }
		public static string TextField(Rect position, string text, int maxLength, GUIStyle style) { return TextField(position, text, maxLength); }

		public static string TextField(Rect position, string text, int maxLength)
		{
			if (text == null)
				text = "";
			return maxLength >= 0 && text.Length > maxLength ? text.Substring(0, maxLength) : text;
		}

		// Nobody drags here: the value comes back kept within the slider's range.
		public static float VerticalSlider(Rect position, float value, float topValue, float bottomValue)
		{
			return Mathf.Clamp(value, Math.Min(topValue, bottomValue), Math.Max(topValue, bottomValue));
		}

		// Draws the window's contents: the function runs at once.
		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
		{
			if (func != null)
				func(id);
			return clientRect;
		}

		public static Rect Window(int id, Rect clientRect, WindowFunction func, GUIContent content)
		{
			return Window(id, clientRect, func, content != null ? content.text : null);
		}

		public static void BeginGroup(Rect position) { s_GroupDepth++; }

		public static void EndGroup()
		{
			if (s_GroupDepth == 0)
			{
				Debug.LogError("You are pushing more GUIClips than you are popping. Make sure they are balanced)");
				return;
			}
			s_GroupDepth--;
		}

		internal static bool Clicked(GUIContent content)
		{
			if (content == null)
				return false;
			if (!string.IsNullOrEmpty(content.text))
				return Clicked(content.text);
			return Clicked(content.image != null ? content.image.name : null);
		}

		internal static bool Clicked(string textOrImageName)
		{
			return enabled && textOrImageName != null && EngineHost.ConsumeGUIClick(textOrImageName);
		}

		internal static void Reset()
		{
			s_Skin = null;
			s_GroupDepth = 0;
			color = backgroundColor = contentColor = Color.white;
			depth = 0;
			enabled = true;
			matrix = Matrix4x4.identity;
		}
	}

	public sealed class GUILayoutOption
	{
		internal readonly string m_Kind;
		internal readonly float m_Value;

		internal GUILayoutOption(string kind, float value)
		{
			m_Kind = kind;
			m_Value = value;
		}
	}

	// Automatic layout: the same controls as GUI, without positions.
	public class GUILayout
	{
		static int s_AreaDepth;
		static int s_GroupDepth;

		/// <summary>
		/// The GUILayout controls measure nothing, ignore their options and take up no space in
		/// this stub, whereas Unity places each control in the current row or column.
		/// </summary>
		public static void Label(string text, params GUILayoutOption[] options) { }
		public static void Label(Texture image, params GUILayoutOption[] options) { }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }
		public static void Box(string text, params GUILayoutOption[] options) { }

		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Clicked(text); }
		public static bool Button(Texture image, params GUILayoutOption[] options) { return GUI.Clicked(image != null ? image.name : null); }
		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.Clicked(text); }

		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return GUI.Clicked(text) ? !value : value; }

		public static string TextField(string text, params GUILayoutOption[] options) { return GUI.TextField(new Rect(), text, -1); }
		public static string TextField(string text, int maxLength, params GUILayoutOption[] options) { return GUI.TextField(new Rect(), text, maxLength); }

		public static void Space(float pixels) { }
		public static void FlexibleSpace() { }

		public static void BeginArea(Rect screenRect) { s_AreaDepth++; }

		public static void EndArea()
		{
			if (s_AreaDepth == 0)
			{
				Debug.LogError("You are pushing more GUIClips than you are popping. Make sure they are balanced)");
				return;
			}
			s_AreaDepth--;
		}

		public static void BeginHorizontal(params GUILayoutOption[] options) { s_GroupDepth++; }
		public static void EndHorizontal() { EndLayoutGroup(); }
		public static void BeginVertical(params GUILayoutOption[] options) { s_GroupDepth++; }
		public static void EndVertical() { EndLayoutGroup(); }

		static void EndLayoutGroup()
		{
			if (s_GroupDepth == 0)
			{
				Debug.LogError("EndLayoutGroup: BeginLayoutGroup must be called first.");
				return;
			}
			s_GroupDepth--;
		}

		internal static void Reset()
		{
			s_AreaDepth = 0;
			s_GroupDepth = 0;
		}

		public static GUILayoutOption Width(float width) { return new GUILayoutOption("Width", width); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption("Height", height); }
	}

	public class GUIUtility
	{
		// The control that has the mouse; 0 = none (no control ever takes it here unless the host sets it).
		public static int hotControl { get; set; }
	}

	public sealed class GUIStyleState
	{
		public Color textColor { get; set; } = Color.black;
		public Texture2D background { get; set; }
	}

	public sealed class GUIStyle
	{
		public GUIStyle() { }

		/// <summary>
		/// Copies only the name, font, font size, word wrap and the normal state's text colour and
		/// background; Unity's copy also carries the other states, padding, margins and alignment,
		/// which this stub lacks.
		/// </summary>
		public GUIStyle(GUIStyle other)
		{
			if (other == null)
				return;
			name = other.name;
			font = other.font;
			fontSize = other.fontSize;
			wordWrap = other.wordWrap;
			normal.textColor = other.normal.textColor;
			normal.background = other.normal.background;
		}

		public string name { get; set; } = "";
		public Font font { get; set; }
		public int fontSize { get; set; }
		public bool wordWrap { get; set; }
		public GUIStyleState normal { get; set; } = new GUIStyleState();

		public static GUIStyle none { get { return new GUIStyle(); } }

		// A style named in a string is looked up in the current skin, as in Unity.
		public static implicit operator GUIStyle(string str) { return GUI.skin.GetStyle(str); }
	}

	public sealed class GUIContent
	{
		public GUIContent() { }
		public GUIContent(string text) { this.text = text; }
		public GUIContent(Texture image) { this.image = image; }
		public GUIContent(string text, Texture image) { this.text = text; this.image = image; }
		public GUIContent(string text, string tooltip) { this.text = text; this.tooltip = tooltip; }

		public string text { get; set; } = "";
		public Texture image { get; set; }
		public string tooltip { get; set; } = "";

		public static GUIContent none { get { return new GUIContent(""); } }
	}

	public sealed class GUISkin : Object
	{
		public Font font;
		public GUIStyle box = new GUIStyle { name = "box" };
		public GUIStyle button = new GUIStyle { name = "button" };
		public GUIStyle label = new GUIStyle { name = "label" };
		public GUIStyle textField = new GUIStyle { name = "textfield" };
		public GUIStyle toggle = new GUIStyle { name = "toggle" };
		public GUIStyle window = new GUIStyle { name = "window" };
		public GUIStyle[] customStyles = new GUIStyle[0];

		// The style of this name (case-insensitive), or null.
		public GUIStyle FindStyle(string styleName)
		{
			if (styleName == null)
				return null;
			// Only these six built-in styles and the custom styles are searched, so the name of
			// another built-in Unity style, such as a slider or scroll view style, gives null
			// here, unlike Unity.
			foreach (GUIStyle s in new GUIStyle[] { box, button, label, textField, toggle, window })
				if (s != null && string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase))
					return s;
			foreach (GUIStyle s in customStyles)
				if (s != null && string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase))
					return s;
			return null;
		}

		// Like FindStyle, but warns and gives an empty style when there is none.
		public GUIStyle GetStyle(string styleName)
		{
			GUIStyle s = FindStyle(styleName);
			if (s != null)
				return s;
			Debug.LogWarning("Unable to find style '" + styleName + "' in skin '" + name + "'");
			return new GUIStyle();
		}
	}
}
