using System;

/// <summary>
/// A tier's colours in the ranked table: its header, and its rows in turn.
/// </summary>
[Serializable]
public class ColourDataRank
{
	public ColourData Header = new ColourData();
	public ColourData RowColour1 = new ColourData();
	public ColourData RowColour2 = new ColourData();
}
