// Stand-in for Unity's runtime services: Time, Random, Application, Debug, PlayerPrefs, Screen, SystemInfo,
// QualitySettings, Profiler and AudioSettings, as plain values that the host sets and advances.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public enum RuntimePlatform { WindowsEditor, LinuxPlayer, IPhonePlayer, Android, WSAPlayerARM, WP8Player, PS3, XBOX360 }

	public enum SystemLanguage { English = 10 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }
	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }
	public enum DeviceType { Unknown, Handheld, Console, Desktop }
	public enum AudioSpeakerMode { Raw, Mono, Stereo, Quad, Surround, Mode5point1, Mode7point1, Prologic }

	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float timeSinceLevelLoad { get; private set; }
		public static float timeScale { get; set; }
		public static int frameCount { get; private set; }

		static Time() { Reset(); }

		internal static void Reset()
		{
			time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = timeSinceLevelLoad = 0f;
			timeScale = 1f;
			frameCount = 0;
		}

		/// <summary>
		/// realtimeSinceStartup advances by the host's dt like the other clocks, unlike Unity,
		/// where it follows the wall clock whatever the frame pacing.
		/// </summary>
		internal static void BeginFrame(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			deltaTime = dt * timeScale;
			unscaledTime += dt;
			realtimeSinceStartup += dt;
			time += deltaTime;
			timeSinceLevelLoad += deltaTime;
		}
	}

	public static class Random
	{
		/// <summary>
		/// Backed by System.Random, so a given seed yields a different sequence from Unity's own
		/// generator.
		/// </summary>
		static System.Random s_Random = new System.Random();

		internal static void Seed(int seed) { s_Random = new System.Random(seed); }

		/// <summary>The int form leaves out max; the float form includes it.</summary>
		public static int Range(int min, int max) { return max <= min ? min : s_Random.Next(min, max); }
		public static float Range(float min, float max) { return min + (float)s_Random.NextDouble() * (max - min); }
		public static float value { get { return (float)s_Random.NextDouble(); } }
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		static LogCallback s_LogCallback;

		/// <summary>Replaces the one registered handler, as Unity 5's API does.</summary>
		public static void RegisterLogCallback(LogCallback handler) { s_LogCallback = handler; }

		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		public static RuntimePlatform platform { get; internal set; }
		public static int targetFrameRate { get; set; }
		public static string persistentDataPath { get; internal set; }
		public static string dataPath { get { return EngineHost.ResourcesPath; } }
		public static string unityVersion { get { return "5.3.4f1"; } }
		public static string productName { get { return "Game"; } }
		public static int streamedBytes { get { return 0; } }
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		public static bool genuine { get { return true; } }
		public static bool runInBackground { get; set; }
		public static bool webSecurityEnabled { get { return false; } }
		public static int levelCount { get { return 1; } }
		public static NetworkReachability internetReachability { get; internal set; }
		internal static bool s_Quitting;
		internal static bool s_QuitRequested;

		internal static void Reset()
		{
			s_LogCallback = null;
			platform = RuntimePlatform.Android;
			targetFrameRate = -1;
			internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			s_Quitting = s_QuitRequested = false;
		}

		/// <summary>No renderer stands behind the stand-in, so the request is only logged.</summary>
		public static void CaptureScreenshot(string filename, int superSize)
		{
			Debug.Log("[Engine] Screenshot requested: " + filename + " x" + superSize);
		}

		/// <summary>The host closes the application at the end of the frame.</summary>
		public static void Quit() { s_QuitRequested = true; }

		internal static void Dispatch(string condition, string stackTrace, LogType type)
		{
			if (s_LogCallback != null) s_LogCallback(condition, stackTrace, type);
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Write(LogType.Log, message); }
		/// <summary>
		/// The context is ignored here; Unity uses it to select the object in the Editor when the
		/// message is clicked.
		/// </summary>
		public static void Log(object message, Object context) { Write(LogType.Log, message); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message); }
		public static void LogException(Exception exception)
		{
			EngineHost.WriteLog(LogType.Exception, exception.ToString());
			Application.Dispatch(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
		}

		static void Write(LogType type, object message)
		{
			string lText = message == null ? "Null" : message.ToString();
			EngineHost.WriteLog(type, lText);
			Application.Dispatch(lText, type == LogType.Log ? "" : new System.Diagnostics.StackTrace(2, false).ToString(), type);
		}
	}

	/// <summary>Kept in PlayerPrefs.json under Application.persistentDataPath, written on every change.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string[]> s_Prefs;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, string[]> Prefs
		{
			get
			{
				if (s_Prefs == null)
				{
					s_Prefs = File.Exists(FilePath)
						? JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(FilePath))
						: new Dictionary<string, string[]>();
				}
				return s_Prefs;
			}
		}

		internal static void Reset() { s_Prefs = null; }

		static string Get(string key, string kind)
		{
			string[] lEntry;
			return Prefs.TryGetValue(key, out lEntry) && lEntry[0] == kind ? lEntry[1] : null;
		}

		static void Set(string key, string kind, string value)
		{
			Prefs[key] = new[] { kind, value };
			Save();
		}

		public static string GetString(string key, string defaultValue) { return Get(key, "string") ?? defaultValue; }
		public static void SetString(string key, string value) { Set(key, "string", value); }

		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Prefs));
		}
	}

	public struct Resolution
	{
		public int width;
		public int height;
		public int refreshRate;
	}

	public static class Screen
	{
		public static int width { get; internal set; }
		public static int height { get; internal set; }
		/// <summary>
		/// A fixed value here; Unity reports the device's DPI, or 0 when it is unknown.
		/// </summary>
		public static float dpi { get { return 440f; } }
		/// <summary>
		/// Derived from width against height, a square screen counting as Portrait, whereas Unity
		/// reports the device's actual orientation.
		/// </summary>
		public static ScreenOrientation orientation { get { return width > height ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait; } }
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
	}

	public static class SystemInfo
	{
		/// <summary>
		/// All properties here are fixed values except deviceName, operatingSystem and
		/// processorCount, which come from the host process's Environment; Unity reads them from
		/// the device.
		/// </summary>
		public static string deviceModel { get { return "Stand-in device"; } }
		public static string deviceName { get { return Environment.MachineName; } }
		public static DeviceType deviceType { get { return DeviceType.Handheld; } }
		public static string deviceUniqueIdentifier { get { return "stand-in-device"; } }
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
		public static int systemMemorySize { get { return 2048; } }
		public static string processorType { get { return "stand-in"; } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
		public static bool supportsVibration { get { return false; } }
		public static bool supportsGyroscope { get { return false; } }
		public static bool supportsAccelerometer { get { return true; } }
		public static int graphicsDeviceID { get { return 0; } }
		public static string graphicsDeviceName { get { return "none (no renderer)"; } }
		public static string graphicsDeviceVendor { get { return "none"; } }
		public static string graphicsDeviceVersion { get { return "none"; } }
		public static int graphicsMemorySize { get { return 0; } }
		public static int graphicsShaderLevel { get { return 30; } }
		public static int maxTextureSize { get { return 4096; } }
		public static bool supportsRenderTextures { get { return true; } }
		public static bool supportsShadows { get { return true; } }
		public static bool supportsImageEffects { get { return true; } }
		public static int supportsStencil { get { return 1; } }
		public static bool supportsSparseTextures { get { return false; } }
		public static bool supportsRenderToCubemap { get { return true; } }
	}

	public static class QualitySettings
	{
		static int s_Level = 5;
		public static string[] names { get { return new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; } }
		public static int GetQualityLevel() { return s_Level; }
		/// <summary>
		/// The index is only stored; Unity also applies the level's settings.
		/// </summary>
		public static void SetQualityLevel(int index) { s_Level = Mathf.Clamp(index, 0, names.Length - 1); }
	}

	public static class Profiler
	{
		/// <summary>
		/// Figures come from the .NET GC and the process working set rather than Unity's Mono heap,
		/// and the cast to uint wraps values above 4 GiB.
		/// </summary>
		public static uint GetMonoUsedSize() { return (uint)GC.GetTotalMemory(false); }
		public static uint GetMonoHeapSize() { return (uint)GC.GetGCMemoryInfo().HeapSizeBytes; }
		public static uint GetTotalAllocatedMemory() { return (uint)GC.GetTotalAllocatedBytes(); }
		public static uint GetTotalReservedMemory() { return (uint)Environment.WorkingSet; }
	}

	public static class AudioSettings
	{
		public static AudioSpeakerMode speakerMode { get { return AudioSpeakerMode.Stereo; } }
	}
}
