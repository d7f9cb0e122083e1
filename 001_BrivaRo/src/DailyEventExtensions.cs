using SelnoRelClient.HugoTrollRace2.DailyEventBulletins;

/// <summary>
/// What the screens ask of the day's event (DailyEventManager.currentEvent): the bulletin itself, and whether a store
/// item is one it features or lends for free.
/// </summary>
public static class DailyEventExtensions
{
	extension(DailyEventBulletin pEvent)
	{
		public DailyEventBulletin bulletin
		{
			get { return pEvent; }
		}

		public bool IsItemTrial(int pItemId)
		{
			return System.Array.IndexOf(pEvent.TrialItems, pItemId) >= 0;
		}

		public bool IsDailyEventItem(int pItemId)
		{
			return System.Array.IndexOf(pEvent.Items, pItemId) >= 0 || pEvent.IsItemTrial(pItemId);
		}
	}
}
