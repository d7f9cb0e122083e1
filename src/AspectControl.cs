using UnityEngine;

/// <summary>
/// How wide the screen is between the layouts tuned for 4:3 (0) and 16:9 (1), from its long side over its short.
/// </summary>
public class AspectControl : SingletonMonoBehaviour<AspectControl>
{
	public float AspectDelta
	{
		get
		{
			float lRatio = (float)Mathf.Max(Screen.width, Screen.height) / Mathf.Min(Screen.width, Screen.height);
			return Mathf.InverseLerp(4f / 3f, 16f / 9f, lRatio);
		}
	}
}
