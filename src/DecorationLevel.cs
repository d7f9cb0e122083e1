/// <summary>
/// How much track decoration is shown, from the fastest setting to the fullest.
/// </summary>
public enum DecorationLevel
{
	Fastest,
	Fantastic
}
