using SelnoRelClient.HugoTrollRace2.DailyEventBulletins;

/// <summary>
/// The day's event (DailyEventManager.currentEvent): the server's bulletin, and whether a store item is one it
/// features or lends for free.
/// </summary>
public class DailyEvent
{
	public DailyEventBulletin bulletin;

	public DailyEventBulletin.eType type
	{
		get { return bulletin.type; }
	}

	public bool IsItemTrial(int pItemId)
	{
		return System.Array.IndexOf(bulletin.TrialItems, pItemId) >= 0;
	}

	public bool IsDailyEventItem(int pItemId)
	{
		return System.Array.IndexOf(bulletin.Items, pItemId) >= 0 || IsItemTrial(pItemId);
	}
}
