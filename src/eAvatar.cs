/// <summary>
/// The characters, in the order of CharacterManager.CharacterNames (their store items are "Character%02d").
/// </summary>
public enum eAvatar
{
	Hugo = 0,
	Ronaldo = 1
}
