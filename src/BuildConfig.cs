using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The build's settings, read once from Resources/BuildConfig: one "key=value" a line. A missing key gives null.
/// </summary>
public static class BuildConfig
{
	private static Dictionary<string, string> s_Data;

	public static string GetData(string pKey)
	{
		if (s_Data == null)
		{
			s_Data = new Dictionary<string, string>();
			foreach (string lLine in Resources.Load<TextAsset>("BuildConfig").text.Split('\n'))
			{
				int lSplit = lLine.IndexOf('=');
				if (lSplit > 0)
				{
					s_Data[lLine.Substring(0, lSplit).Trim()] = lLine.Substring(lSplit + 1).Trim();
				}
			}
		}
		string lValue;
		return s_Data.TryGetValue(pKey, out lValue) ? lValue : null;
	}
}
