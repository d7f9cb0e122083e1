using System;
using System.IO;
using UnityEngine;
using Xunit;

// One engine runs per process, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class TestHost
{
	/// <summary>A new, empty application; pass the data folder of an earlier one to restart it.</summary>
	public static string Start(string dataPath = null)
	{
		dataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		EngineHost.Reset(dataPath);
		EngineHost.ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		EngineHost.LogWriter = null;
		return dataPath;
	}

	public static T Add<T>(string name) where T : Component
	{
		return new GameObject(name).AddComponent<T>();
	}
}
