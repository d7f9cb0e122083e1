/// <summary>
/// The page that opens a won mystery box, of the type set before it is shown.
/// </summary>
public class MysteryBoxRewardsPage : UISingletonScreen<MysteryBoxRewardsPage>
{
	private static MysteryBoxManager.EMysteryBoxType s_Type;

	public static void SetType(MysteryBoxManager.EMysteryBoxType pType)
	{
		s_Type = pType;
	}

	public void ShowMenu()
	{
		DisplayPanel("MysteryBoxRewards", true);
	}
}
