using System;
using SelnoRelClient.HugoTrollRace2.GameBulletins;

/// <summary>
/// The "PushSale" message: the sale and when it ends. Closing it marks the sale seen, so it is not shown again.
/// </summary>
public class PushSalePopup : UIScreen
{
	private void ShowMessage(object pPayload)
	{
		PushSalesBulletin lSale = (PushSalesBulletin)pPayload;
		DateTime lEnd = DateTimeOffset.FromUnixTimeMilliseconds(lSale.EndTimestamp).UtcDateTime;
		GetLabel("ManagedLabel PushSaleTitle").text = LocalisationManager.Instance.GetLocalisation("PushSale_Title");
		GetLabel("ManagedLabel PushSaleText").text = string.Format(LocalisationManager.Instance.GetLocalisation("PushSale_Text"), lEnd);
	}

	private void CloseCallback()
	{
		DisplayPanel(name, false);
		PushSaleMgr.Instance.MarkAsSeen();
	}
}
