global using eDailyEventType = SelnoRelClient.HugoTrollRace2.DailyEventBulletins.DailyEventBulletin.eType;
using SelnoRelClient;
using SelnoRelClient.HugoTrollRace2.DailyEventBulletins;

/// <summary>
/// The day's event from the server: BulletinManager hands on each DailyEventBulletin, and currentEvent is the one
/// running now (null without one). eDailyEventType names the bulletin's kinds.
/// </summary>
public class DailyEventManager : SingletonMonoBehaviour<DailyEventManager>
{
	private DailyEventBulletin m_Event;

	public DailyEventBulletin currentEvent
	{
		get
		{
			long lNow = SelnoRelTime.DateTimeToEpoch(SelnoRelTime.UtcNow, false);
			return m_Event != null && m_Event.StartTimestamp <= lNow && lNow < m_Event.EndTimestamp ? m_Event : null;
		}
	}

	public void OnBulletin(DailyEventBulletin pEvent)
	{
		m_Event = pEvent;
	}
}
