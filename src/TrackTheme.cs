/*
 * Keeps theme names as string constants and an obsolete lookup from a name to the TrackThemeType
 * enum.
 */
using System.Collections.Generic;
/// <summary>
/// DEPRECATED! Themes will be downloadable, so not all known at compiletime to be able to have enums
/// </summary>
public class TrackTheme
{
	public const string Core   = "Core";
	public const string Forest = "Forest";
	public const string Mines  = "Mines";
	public const string Mountain  = "Mountain";
	public const string Boss  = "Boss";
	public const string Blocks  = "Blocks";
	
	public const int TypeCount = 5;
	
	[System.Obsolete("Themes will be downloadable, so not all known at compiletime to be able to have enums")]
	public static bool ConvertToEnum(string name, out TrackThemeType type)
	{
		// The dictionary is built on the first call and holds only Forest, Mines, Mountain and
		// Pipe, keyed by their enum names, so names like "Core" or "Boss" return false with type
		// left at its default.
		if(typeDict == null)
		{
			typeDict = new Dictionary<string, TrackThemeType>();
			typeDict.Add(TrackThemeType.Forest.ToString(), TrackThemeType.Forest);
			typeDict.Add(TrackThemeType.Mines.ToString(),  TrackThemeType.Mines);
			typeDict.Add(TrackThemeType.Mountain.ToString(), TrackThemeType.Mountain);
			typeDict.Add(TrackThemeType.Pipe.ToString(), TrackThemeType.Pipe);
		}
		return typeDict.TryGetValue(name, out type);
	}
	
	static Dictionary<string, TrackThemeType> typeDict;
}
