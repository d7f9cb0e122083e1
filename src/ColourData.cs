using System;
using UnityEngine;

/// <summary>
/// A row's colours: its background and its text.
/// </summary>
[Serializable]
public class ColourData
{
	public Color BgColor = Color.white;
	public Color FgColor = Color.white;
}
