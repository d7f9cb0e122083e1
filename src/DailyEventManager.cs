using SelnoRelClient;
using SelnoRelClient.HugoTrollRace2.DailyEventBulletins;

/// <summary>
/// The day's event from the server: BulletinManager hands on each DailyEventBulletin, and currentEvent is the one
/// running now (null without one).
/// </summary>
public class DailyEventManager : SingletonMonoBehaviour<DailyEventManager>
{
	private DailyEvent m_Event;

	public DailyEvent currentEvent
	{
		get
		{
			long lNow = SelnoRelTime.DateTimeToEpoch(SelnoRelTime.UtcNow, false);
			return m_Event != null && m_Event.bulletin.StartTimestamp <= lNow && lNow < m_Event.bulletin.EndTimestamp ? m_Event : null;
		}
	}

	public void OnBulletin(DailyEventBulletin pEvent)
	{
		m_Event = new DailyEvent { bulletin = pEvent };
	}
}
