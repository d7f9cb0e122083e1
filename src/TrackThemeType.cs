/// <summary>
/// The track themes that TrackTheme.ConvertToEnum converts to.
/// </summary>
public enum TrackThemeType
{
	Forest,
	Mines,
	Mountain,
	Pipe
}
