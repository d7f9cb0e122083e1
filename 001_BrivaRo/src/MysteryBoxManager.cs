/// <summary>
/// The mystery boxes a player can win.
/// </summary>
public class MysteryBoxManager : SingletonMonoBehaviour<MysteryBoxManager>
{
	public enum EMysteryBoxType
	{
		Normal,
		Super
	}
}
