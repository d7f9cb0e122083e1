/// <summary>
/// The layers the game renders apart.
/// </summary>
public enum eGameLayer
{
	Default = 0,
	Cutscenes = 19
}
