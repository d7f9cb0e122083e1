using System;
using UnityEngine;

/// <summary>
/// Both fog layers' settings: the target of a theme's render transition, or the fog saved before it began.
/// </summary>
[Serializable]
public class TransitionList
{
	public bool fogActive;
	public Color fogColor;
	public float fogDensity;
	public float fogStart;
	public float fogEnd;

	public Color fog2Color;
	public float fog2Density;
	public float fog2Start;
	public float fog2End;
}
