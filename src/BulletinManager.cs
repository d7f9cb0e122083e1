using SelnoRelClient;
using SelnoRelClient.Bulletin.Core;
using SelnoRelClient.HugoTrollRace2.DailyEventBulletins;
using SelnoRelClient.HugoTrollRace2.GameBulletins;
using UnityEngine;

/// <summary>
/// Asks the server for the bulletins it holds for the game at start, and hands each to the manager that handles
/// its kind: sales to PushSaleMgr, the day's events to DailyEventManager.
/// </summary>
public class BulletinManager : SingletonMonoBehaviour<BulletinManager>
{
	void Start()
	{
		GetBulletins lRequest = new GetBulletins();
		lRequest.selnorelRequestCompleteCallback = (lReq) =>
		{
			GetBulletinsResponse lResponse = lReq.selnorelResponse as GetBulletinsResponse;
			if (lResponse != null)
			{
				HandleBulletins(lResponse.Bulletins);
			}
			else if (lReq.selnorelError != null)
			{
				Debug.LogWarning("[Bulletins] No bulletins: " + lReq.selnorelError.message);
			}
		};
		GameController.Instance.selnoRelter.Send(lRequest, new BasicSelnoRelter.Options() { networkErrorAsSelnoRelError = true });
	}

	public void HandleBulletins(Bulletin[] pBulletins)
	{
		foreach (Bulletin lBulletin in pBulletins)
		{
			if (lBulletin is PushSalesBulletin)
			{
				PushSaleMgr.Instance.OnBulletin((PushSalesBulletin)lBulletin);
			}
			else if (lBulletin is DailyEventBulletin)
			{
				DailyEventManager.Instance.OnBulletin((DailyEventBulletin)lBulletin);
			}
		}
	}
}
