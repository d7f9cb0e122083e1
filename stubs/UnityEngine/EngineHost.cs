// The host's side of the Unity stand-in, which Unity itself does not have: load a view, run frames, feed input,
// pause, resume and quit the application, print what is on screen, and Reset() for tests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class EngineHost
	{
		/// <summary>The folder that stands for Unity's Resources folders (data files and views).</summary>
		public static string ResourcesPath = "";

		/// <summary>A folder searched before ResourcesPath, for data that stands in for the shipped files.</summary>
		public static string OverlayPath;

		/// <summary>Every log line since the last Reset, as "Type: message".</summary>
		public static readonly List<string> Log = new List<string>();

		/// <summary>Where log lines are printed as they are written; null prints nothing.</summary>
		public static TextWriter LogWriter;

		static EngineHost() { Reset(); }

		/// <summary>A new, empty application whose saved data lives in dataPath (by default a new temporary folder).</summary>
		public static void Reset(string dataPath = null)
		{
			dataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "unity-stand-in", Guid.NewGuid().ToString("N"));
			Engine.Reset();
			ViewLoader.Reset();
			Time.Reset();
			Input.Reset();
			Application.Reset();
			GUI.Reset();
			Shader.Reset();
			Application.persistentDataPath = dataPath;
			PlayerPrefs.Reset();
			Screen.width = 1080;
			Screen.height = 1920;
			Log.Clear();
			OverlayPath = null;
			s_ServerData.Clear();
			ServerPosts.Clear();
			AdNetwork.Reset();
			global::LocalNotificationsAndroid.Reset();
			global::FB.Reset();
			global::AppStore.Reset();
		}

		/// <summary>Where a Resources file is: in OverlayPath if it is there, else in ResourcesPath.</summary>
		internal static string ResourceFile(string relativePath)
		{
			string lOverlay = OverlayPath == null ? null : Path.Combine(OverlayPath, relativePath);
			return lOverlay != null && File.Exists(lOverlay) ? lOverlay : Path.Combine(ResourcesPath, relativePath);
		}

		static readonly Dictionary<string, string> s_ServerData = new Dictionary<string, string>();

		/// <summary>What the stand-in servers answer to a request type (its class name), as JSON; null removes it.</summary>
		public static void SetServerData(string requestType, string json)
		{
			if (json == null) s_ServerData.Remove(requestType);
			else s_ServerData[requestType] = json;
		}

		/// <summary>What the game posted to the stand-in servers for them to keep, such as "SubmitScore BestScore 1200".</summary>
		public static readonly List<string> ServerPosts = new List<string>();

		/// <summary>The stand-in server keeps what a request posts (null: nothing) and logs it.</summary>
		public static void KeepPost(string client, string posted)
		{
			if (posted == null) return;
			ServerPosts.Add(posted);
			Debug.Log("[" + client + "] kept " + posted);
		}

		public static string GetServerData(string requestType)
		{
			string lJson;
			return s_ServerData.TryGetValue(requestType, out lJson) ? lJson : null;
		}

		/// <summary>
		/// Whether an ad network (AdMob, Chartboost, Flurry, UnityAds) has an ad of a kind ("interstitial" or
		/// "video") for the game to load: "ready", "skip" (the player closes the next one early) or "none".
		/// </summary>
		public static void SetAd(string network, string kind, string state) { AdNetwork.Set(network, kind, state); }

		public static void Seed(int seed) { Random.Seed(seed); }
		public static void SetPlatform(RuntimePlatform platform) { Application.platform = platform; }

		internal static void WriteLog(LogType type, string message)
		{
			string lLine = type + ": " + message;
			Log.Add(lLine);
			if (LogWriter != null) LogWriter.WriteLine(lLine);
		}

		/// <summary>Builds a view into the scene, wakes its objects and returns its roots.</summary>
		public static GameObject[] LoadView(string name) { return ViewLoader.LoadScene(name); }

		/// <summary>Sets an inspector value (JSON text) of a component on the named object; false if there is none.</summary>
		public static bool SetField(string objectName, string component, string field, string json)
		{
			GameObject go = GameObject.Find(objectName);
			Component c = go == null ? null : go.GetComponent(component);
			if (c == null) return false;
			ViewLoader.SetField(c, field, json);
			return true;
		}

		public static void RunFrames(int count, float deltaTime = 1f / 60f)
		{
			for (int i = 0; i < count && !Application.s_Quitting; i++)
			{
				Engine.RunFrame(deltaTime);
				if (Application.s_QuitRequested) Quit();
			}
		}

		public static void PressKey(KeyCode key) { Input.Press(key); }
		public static void ReleaseKey(KeyCode key) { Input.Release(key); }
		public static KeyCode KeyFromName(string name) { return Input.KeyFromName(name); }

		/// <summary>Puts fingers down at these screen positions and holds them there; no positions lifts them.</summary>
		public static void Touch(params Vector2[] positions) { Input.Hold(positions.Length == 0 ? null : positions); }

		/// <summary>One finger from one point to another over the given frames, then lifted.</summary>
		public static void Swipe(Vector2 from, Vector2 to, int frames)
		{
			Input.Hold(null);
			for (int i = 0; i <= frames; i++) Input.QueueTouches(new[] { Vector2.Lerp(from, to, (float)i / frames) });
			Input.QueueTouches(new Vector2[0]);
		}

		/// <summary>Tilts the device sideways: Input.acceleration.x.</summary>
		public static void Tilt(float x) { Input.acceleration = new Vector3(x, Input.acceleration.y, Input.acceleration.z); }

		/// <summary>Sends NGUI's click to the active object of that name (or path); false if there is none.</summary>
		public static bool Click(string objectName) { return Send(objectName, "OnClick", null); }

		/// <summary>Sends NGUI's drag to the named object, with the pointer moving by delta ("Mouse X/Y" follow it).</summary>
		public static bool Drag(string objectName, Vector2 delta)
		{
			Input.SetAxis("Mouse X", delta.x * 0.1f);
			Input.SetAxis("Mouse Y", delta.y * 0.1f);
			try { return Send(objectName, "OnDrag", delta); }
			finally
			{
				Input.SetAxis("Mouse X", null);
				Input.SetAxis("Mouse Y", null);
			}
		}

		static bool Send(string objectName, string message, object value)
		{
			GameObject go = GameObject.Find(objectName);
			if (go == null) return false;
			go.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
			return true;
		}

		/// <summary>Clicks the occurrence-th IMGUI control showing this text (a button, toggle or tab).</summary>
		public static bool ClickGui(string text, int occurrence = 1)
		{
			GUI.s_Click = text;
			GUI.s_ClickSkip = occurrence - 1;
			GUI.s_Clicked = false;
			try
			{
				Engine.GuiPass(EventType.MouseUp);
				return GUI.s_Clicked;
			}
			finally { GUI.s_Click = null; }
		}

		public static void Pause() { Engine.SendToAll("OnApplicationPause", true); }
		public static void Resume() { Engine.SendToAll("OnApplicationPause", false); }

		/// <summary>As the player closes the game: OnApplicationQuit, then the scene is torn down.</summary>
		public static void Quit()
		{
			Engine.SendToAll("OnApplicationQuit", null);
			Application.s_Quitting = true;
			foreach (GameObject go in Engine.LiveObjects())
				if (go.transform.parent == null) Engine.DestroyNow(go);
		}

		public static bool HasQuit { get { return Application.s_Quitting; } }

		/// <summary>What a repaint shows now: the NGUI panels, the IMGUI controls, the cameras and shader globals, then the clips playing.</summary>
		public static string ScreenText()
		{
			StringBuilder lText = new StringBuilder();
			NGUIScreen.Describe(lText);
			Engine.GuiPass(EventType.Repaint);
			foreach (string lLine in GUI.s_LastFrame) lText.AppendLine(lLine);
			Camera.Describe(lText);
			Animation.Describe(lText);
			return lText.ToString();
		}
	}
}
