// Stand-in for Unity's Input: touches, keys, mouse and axes, all set by the host (EngineHost) between frames.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public float deltaTime;
		public int tapCount;
		public TouchPhase phase;
	}

	public enum KeyCode
	{
		None, Backspace, Tab, Return, Escape, Space,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow, DownArrow, RightArrow, LeftArrow,
		RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
		Mouse0, Mouse1, Mouse2
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
		static readonly List<Touch> s_Touches = new List<Touch>();
		static readonly Queue<Vector2[]> s_TouchScript = new Queue<Vector2[]>();
		static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
		static Vector2[] s_Hold;
		static Vector3 s_MousePosition, s_LastMousePosition;

		public static Vector3 acceleration { get; internal set; }
		/// <summary>
		/// A fixed value: Unity reports the device's actual orientation.
		/// </summary>
		public static DeviceOrientation deviceOrientation { get { return DeviceOrientation.Portrait; } }

		internal static void Reset()
		{
			s_Held.Clear();
			s_Down.Clear();
			s_Touches.Clear();
			s_TouchScript.Clear();
			s_Hold = null;
			s_Axes.Clear();
			s_MousePosition = s_LastMousePosition = Vector3.zero;
			acceleration = new Vector3(0f, 0f, -1f);
		}

		internal static void Press(KeyCode key) { if (s_Held.Add(key)) s_Down.Add(key); }
		internal static void Release(KeyCode key) { s_Held.Remove(key); }
		/// <summary>Overrides an axis; null hands it back to the pointer.</summary>
		internal static void SetAxis(string name, float? value)
		{
			if (value.HasValue) s_Axes[name] = value.Value;
			else s_Axes.Remove(name);
		}

		/// <summary>Each entry is the finger positions for one frame; the fingers lift after the last.</summary>
		internal static void QueueTouches(params Vector2[][] frames) { foreach (Vector2[] f in frames) s_TouchScript.Enqueue(f); }

		/// <summary>Holds the fingers at these positions until they are lifted (null).</summary>
		internal static void Hold(Vector2[] positions) { s_Hold = positions; }

		internal static void BeginFrame()
		{
			Vector2[] lPositions = s_TouchScript.Count > 0 ? s_TouchScript.Dequeue() : (s_Hold ?? new Vector2[0]);
			for (int i = 0; i < s_Touches.Count || i < lPositions.Length; i++)
			{
				if (i >= s_Touches.Count)
				{
					s_Touches.Add(new Touch { fingerId = i, phase = TouchPhase.Began, position = lPositions[i], tapCount = 1 });
					continue;
				}
				Touch t = s_Touches[i];
				t.deltaPosition = i < lPositions.Length ? lPositions[i] - t.position : Vector2.zero;
				t.phase = i >= lPositions.Length ? TouchPhase.Ended : (t.deltaPosition == Vector2.zero ? TouchPhase.Stationary : TouchPhase.Moved);
				if (i < lPositions.Length) t.position = lPositions[i];
				s_Touches[i] = t;
			}
			if (s_Touches.Count > 0) s_MousePosition = s_Touches[0].position;
		}

		internal static void EndFrame()
		{
			s_Down.Clear();
			s_Touches.RemoveAll(t => t.phase == TouchPhase.Ended);
			s_LastMousePosition = s_MousePosition;
		}

		public static Touch[] touches { get { return s_Touches.ToArray(); } }
		public static int touchCount { get { return s_Touches.Count; } }
		public static Touch GetTouch(int index) { return s_Touches[index]; }

		public static bool GetKey(KeyCode key) { return s_Held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
		public static bool GetKeyDown(string name) { return GetKeyDown(KeyFromName(name)); }

		/// <summary>Unity's key names: "0".."9", "a".."z", "escape", "space", "right alt", ...</summary>
		internal static KeyCode KeyFromName(string name)
		{
			if (name.Length == 1 && char.IsDigit(name[0])) return KeyCode.Alpha0 + (name[0] - '0');
			KeyCode lKey;
			// Names are matched to enum names with spaces dropped, so Unity's arrow names such as
			// "up" give None. Any unknown name also gives None, where Unity throws.
			return System.Enum.TryParse(name.Replace(" ", ""), true, out lKey) ? lKey : KeyCode.None;
		}

		public static Vector3 mousePosition { get { return s_MousePosition; } }
		public static bool GetMouseButton(int button) { return button == 0 && s_Touches.Count > 0 && s_Touches[0].phase != TouchPhase.Ended; }

		/// <summary>Host-set axes; "Mouse X"/"Mouse Y" follow the pointer, 0.1 per pixel as in Unity's defaults.</summary>
		public static float GetAxis(string axisName)
		{
			float lValue;
			if (s_Axes.TryGetValue(axisName, out lValue)) return lValue;
			// An axis that the host has not set and that is not a mouse axis gives 0. Unity throws
			// for an axis that is not set up, and moves axes such as "Horizontal" from keys.
			if (axisName == "Mouse X") return (s_MousePosition.x - s_LastMousePosition.x) * 0.1f;
			if (axisName == "Mouse Y") return (s_MousePosition.y - s_LastMousePosition.y) * 0.1f;
			return 0f;
		}

		public static string[] GetJoystickNames() { return new string[0]; }
	}
}
