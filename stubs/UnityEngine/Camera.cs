// Stand-in for Unity's cameras and shader globals. Nothing is drawn: after LateUpdate each enabled camera on an
// active object sends OnPreCull to its scripts, and OnWillRenderObject to the scripts on active objects with a
// Renderer; the field of view at each step is kept, and EngineHost.ScreenText prints it with the shader globals.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public int cullingMask = -1;
		public float depth;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public RenderTexture targetTexture;

		internal float m_CullingFieldOfView;
		internal float m_RenderingFieldOfView;

		/// <summary>The first enabled camera on an active object tagged "MainCamera"; null if there is none.</summary>
		public static Camera main
		{
			get
			{
				foreach (Camera c in Object.FindObjectsOfType<Camera>())
					if (c.enabled && c.CompareTag("MainCamera")) return c;
				return null;
			}
		}

		/// <summary>No custom matrix is kept, so there is nothing to reset.</summary>
		public void ResetWorldToCameraMatrix() { }
		public void ResetProjectionMatrix() { }

		internal static void RenderAll()
		{
			foreach (Camera c in Object.FindObjectsOfType<Camera>())
			{
				if (!c.enabled) continue;
				Send(c.gameObject, "OnPreCull");
				c.m_CullingFieldOfView = c.fieldOfView;
				foreach (Renderer r in Object.FindObjectsOfType<Renderer>()) Send(r.gameObject, "OnWillRenderObject");
				c.m_RenderingFieldOfView = c.fieldOfView;
			}
		}

		static void Send(GameObject go, string message)
		{
			foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
				if (mb.m_Started && mb.isActiveAndEnabled) Engine.CallMessage(mb, message, null);
		}

		internal static void Describe(StringBuilder text)
		{
			foreach (Camera c in Object.FindObjectsOfType<Camera>())
			{
				if (!c.enabled) continue;
				text.AppendLine("== camera " + c.name + " ==");
				text.AppendLine("  position " + c.transform.position.ToString("F2") + " angles " + c.transform.eulerAngles.ToString("F2"));
				text.AppendLine("  field of view " + c.m_RenderingFieldOfView.ToString("F2") + ", culled at " + c.m_CullingFieldOfView.ToString("F2"));
			}
			if (Shader.s_Globals.Count == 0 && Shader.s_Keywords.Count == 0) return;
			text.AppendLine("== shader globals ==");
			foreach (KeyValuePair<string, string> g in Shader.s_Globals) text.AppendLine("  " + g.Key + " " + g.Value);
			foreach (string k in Shader.s_Keywords) text.AppendLine("  keyword " + k);
		}
	}

	/// <summary>The global shader values and keywords, kept by name.</summary>
	public static class Shader
	{
		internal static readonly SortedDictionary<string, string> s_Globals = new SortedDictionary<string, string>();
		internal static readonly SortedSet<string> s_Keywords = new SortedSet<string>();

		internal static void Reset()
		{
			s_Globals.Clear();
			s_Keywords.Clear();
		}

		public static void SetGlobalColor(string name, Color value) { s_Globals[name] = value.ToString(); }
		public static void SetGlobalFloat(string name, float value) { s_Globals[name] = value.ToString("F3"); }
		public static void EnableKeyword(string keyword) { s_Keywords.Add(keyword); }
		public static void DisableKeyword(string keyword) { s_Keywords.Remove(keyword); }
	}
}
