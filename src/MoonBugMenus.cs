/// <summary>
/// Where the game's own MoonBug toggles go: the slot of MoonBug.AddToggle, -1 taking the highest free one.
/// </summary>
public static class MoonBugMenus
{
	public const int Technical = -1;
}
