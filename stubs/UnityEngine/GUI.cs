// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUIStyle, GUISkin, Event): nothing is drawn; each
// repaint pass records the controls it would show, and a click pass makes the control the host named by its text
// report the click.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum EventType { MouseDown = 0, MouseUp = 1, MouseDrag = 3, KeyDown = 4, KeyUp = 5, Repaint = 7, Layout = 8, Used = 12 }

	public class Event
	{
		public EventType type;
		public static Event current { get; } = new Event();
	}

	public class GUIContent
	{
		public string text;
		public Texture image;
		public string tooltip;

		public GUIContent() : this("") { }
		public GUIContent(string text) { this.text = text; }
	}

	[Serializable]
	public class GUIStyle
	{
		public string name;

		public GUIStyle() { name = ""; }
		public GUIStyle(string name) { this.name = name; }

		public static implicit operator GUIStyle(string name)
		{
			return GUI.skin != null ? GUI.skin.GetStyle(name) : new GUIStyle(name);
		}
	}

	public sealed class GUILayoutOption
	{
		internal readonly bool m_IsHeight;
		internal readonly float m_Value;
		internal GUILayoutOption(bool isHeight, float value) { m_IsHeight = isHeight; m_Value = value; }
	}

	public sealed class GUISkin : ScriptableObject
	{
		public GUIStyle box = new GUIStyle("box");
		public GUIStyle label = new GUIStyle("label");
		public GUIStyle button = new GUIStyle("button");
		public GUIStyle window = new GUIStyle("window");
		public GUIStyle[] customStyles = new GUIStyle[0];

		/// <summary>
		/// Only customStyles are searched, so a built-in name such as "button" or "box" gives a new
		/// style of that name rather than the skin's own field; Unity's GetStyle also finds the
		/// built-in styles.
		/// </summary>
		public GUIStyle GetStyle(string styleName)
		{
			foreach (GUIStyle s in customStyles)
				if (s != null && s.name == styleName) return s;
			return new GUIStyle(styleName);
		}
	}

	public class GUI
	{
		public delegate void WindowFunction(int id);

		public static Matrix4x4 matrix = Matrix4x4.identity;
		public static GUISkin skin;
		public static bool enabled = true;
		public static bool changed;
		public static Color color = Color.white;
		public static Color contentColor = Color.white;

		static bool s_Repaint;
		static List<string> s_Lines = new List<string>();
		internal static List<string> s_LastFrame = new List<string>();
		static string s_Indent = "";
		internal static string s_Click;
		internal static int s_ClickSkip;
		internal static bool s_Clicked;
		static float s_Y;
		static int s_Horizontal;
		static float s_RowHeight;
		internal static Rect s_LastRect;

		internal static void Reset()
		{
			s_LastFrame = new List<string>();
			skin = null;
			enabled = true;
			s_Click = null;
		}

		internal static void BeginPass(bool repaint)
		{
			s_Repaint = repaint;
			s_Lines = new List<string>();
			s_Indent = "";
		}

		internal static void EndPass()
		{
			if (s_Repaint) s_LastFrame = s_Lines;
		}

		/// <summary>Before each OnGUI call and each window: a fresh layout, as Unity gives.</summary>
		internal static void BeginCall()
		{
			changed = false;
			enabled = true;
			s_Y = 0f;
			s_Horizontal = 0;
			s_RowHeight = 0f;
		}

		internal static void Record(string line)
		{
			if (!s_Repaint) return;
			if (!enabled) line += " (disabled)";
			s_Lines.Add(s_Indent + line.Replace("\n", "\n" + s_Indent + "  "));
		}

		/// <summary>True once, in a click pass, for the control whose text the host named.</summary>
		internal static bool Hit(string text)
		{
			if (s_Repaint || s_Clicked || !enabled || s_Click == null || text != s_Click) return false;
			if (s_ClickSkip-- > 0) return false;
			s_Clicked = true;
			changed = true;
			return true;
		}

		internal static Rect Place(GUILayoutOption[] options, float defaultHeight)
		{
			float lWidth = 400f, lHeight = defaultHeight;
			foreach (GUILayoutOption o in options ?? new GUILayoutOption[0])
			{
				if (o.m_IsHeight) lHeight = Mathf.Abs(o.m_Value);
				else lWidth = o.m_Value;
			}
			s_LastRect = new Rect(0f, s_Y, lWidth, lHeight);
			if (s_Horizontal > 0) s_RowHeight = Mathf.Max(s_RowHeight, lHeight);
			else s_Y += lHeight + 2f;
			return s_LastRect;
		}

		internal static void BeginRow() { if (s_Horizontal++ == 0) s_RowHeight = 0f; }
		internal static void EndRow() { if (--s_Horizontal == 0) s_Y += s_RowHeight + 2f; }
		internal static void Space(float pixels) { if (s_Horizontal == 0) s_Y += pixels; }

		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
		{
			Record("== window " + id + (string.IsNullOrEmpty(text) ? "" : " " + text) + " ==");
			string lIndent = s_Indent;
			s_Indent += "  ";
			BeginCall();
			// The window function runs at once, nested inside the caller's pass and indented under
			// its header, whereas Unity calls window functions after the OnGUI code that declared
			// them.
			func(id);
			s_Indent = lIndent;
			return clientRect;
		}

		/// <summary>
		/// An empty body: nothing ever moves a window, so Window always returns the rect it was
		/// given.
		/// </summary>
		public static void DragWindow() { }
		/// <summary>
		/// Unlike Unity, where a button reports a mouse release inside its rect, this is true only
		/// in a click pass, for the control whose text the host named.
		/// </summary>
		public static bool Button(Rect position, string text) { Record("[" + text + "]"); return Hit(text); }
		public static void Label(Rect position, string text) { Record("| " + text); }
		public static void DrawTexture(Rect position, Texture image) { }
		/// <summary>
		/// The scroll position comes back unchanged, since no input ever scrolls it here.
		/// </summary>
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) { return scrollPosition; }
		public static void EndScrollView() { }
	}

	public class GUILayout
	{
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(false, width); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(true, height); }

		public static void Label(string text, params GUILayoutOption[] options)
		{
			GUI.Record("| " + text);
			GUI.Place(options, 20f);
		}
		public static void Box(string text, params GUILayoutOption[] options) { Box(text, null, options); }
		public static void Box(string text, GUIStyle style, params GUILayoutOption[] options)
		{
			if (!string.IsNullOrEmpty(text)) GUI.Record("# " + text);
			GUI.Place(options, 20f);
		}
		public static string TextArea(string text, params GUILayoutOption[] options)
		{
			GUI.Record("| " + text);
			GUI.Place(options, 4f + 16f * text.Split('\n').Length);
			return text;
		}
		public static bool Button(string text, params GUILayoutOption[] options)
		{
			GUI.Record("[" + text + "]");
			GUI.Place(options, 20f);
			return GUI.Hit(text);
		}
		public static bool Toggle(bool value, string text, params GUILayoutOption[] options)
		{
			GUI.Record((value ? "[x] " : "[ ] ") + text);
			GUI.Place(options, 20f);
			return GUI.Hit(text) ? !value : value;
		}
		public static int Toolbar(int selected, string[] texts, params GUILayoutOption[] options)
		{
			string lLine = "tabs:";
			for (int i = 0; i < texts.Length; i++) lLine += i == selected ? " *" + texts[i] + "*" : " " + texts[i];
			GUI.Record(lLine);
			GUI.Place(options, 20f);
			for (int i = 0; i < texts.Length; i++)
				if (GUI.Hit(texts[i]))
				{
					GUI.changed = i != selected;
					return i;
				}
			return selected;
		}
		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options)
		{
			// The value is only clamped, never moved by input, so the game sees back what it
			// passed in, limited to the range.
			value = Mathf.Clamp(value, Mathf.Min(leftValue, rightValue), Mathf.Max(leftValue, rightValue));
			GUI.Record("slider " + value + " (" + leftValue + ".." + rightValue + ")");
			GUI.Place(options, 12f);
			return value;
		}
		public static void Space(float pixels) { GUI.Space(pixels); }
		public static void BeginHorizontal(params GUILayoutOption[] options) { GUI.BeginRow(); }
		public static void EndHorizontal() { GUI.EndRow(); }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
	}

	public class GUILayoutUtility
	{
		public static Rect GetLastRect() { return GUI.s_LastRect; }
	}
}
