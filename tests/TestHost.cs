using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// One engine runs per process, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class TestHost
{
	/// <summary>A new, empty application; pass the data folder of an earlier one to restart it.</summary>
	public static string Start(string dataPath = null)
	{
		EngineHost.Reset(dataPath);
		ResetStatics();
		EngineHost.ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		EngineHost.LogWriter = null;
		return Application.persistentDataPath;
	}

	/// <summary>
	/// A new process starts the game's static fields afresh; tests share one, so they are reset here as Unity's
	/// domain reload does (generic types keep theirs, which only hold destroyed objects).
	/// </summary>
	static void ResetStatics()
	{
		foreach (Type t in typeof(GameController).Assembly.GetTypes())
		{
			if (t.ContainsGenericParameters || t.Name.StartsWith("<")) continue;
			bool lReset = false;
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (f.IsLiteral || f.IsInitOnly || f.Name.Contains("<")) continue;
				f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
				lReset = true;
			}
			if (lReset && t.TypeInitializer != null) t.TypeInitializer.Invoke(null, null);
		}
	}

	public static T Add<T>(string name) where T : Component
	{
		return new GameObject(name).AddComponent<T>();
	}
}
