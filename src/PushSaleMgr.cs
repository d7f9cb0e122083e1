using UnityEngine;
using System.Collections.Generic;
using System;
using MiniJSON;
using SelnoRelClient.HugoTrollRace2.GameBulletins;
using SelnoRelClient.Bulletin.Core;


/// <summary>
/// Tracks the sale bulletin pushed from the server. A message is shown for each new sale that has
/// not expired, and it is shown only once per identifier.
/// </summary>
public class PushSaleMgr : SingletonMonoBehaviour<PushSaleMgr>
{
    public PushSalesBulletin activeSale
    {
        get;
        private set;
    }

    private string lastSeenIdentifier;

    [SerializeField, Multiline]
    private string debugSalesBulletin;

    public void Start()
    {
        // check if already have a sale
        User.Instance.GetSetting("PushSale LastSeen", out lastSeenIdentifier);
        string serialisedSale;
        // The saved sale is restored from the settings and becomes the active sale when shown, so
        // closing it can mark it seen and a repeat delivery of it is ignored.
        if (User.Instance.GetSetting("PushSale", out serialisedSale))
        {
            var sale = new PushSalesBulletin();
            sale.Deserialise(Json.Deserialize(serialisedSale) as Dictionary<string, object>);

            // Timestamps are epoch values from DateTimeToEpoch. The debug path below adds
            // milliseconds to them, so they are compared in that unit.
            if (lastSeenIdentifier != sale.Identifier && sale.EndTimestamp > SelnoRelTime.DateTimeToEpoch(SelnoRelTime.UtcNow, false))
            {
                activeSale = sale;
                MessageManager.Instance.CreateMessage("PushSale", sale);
            }
        }
    }

    public void OnBulletin(PushSalesBulletin sale)
    {
        // Ignores repeat deliveries of the sale that is already active, and a sale already seen.
        if ((activeSale != null && activeSale.Identifier == sale.Identifier) || sale.Identifier == lastSeenIdentifier)
        {
            return;
        }

        if (sale.EndTimestamp <= SelnoRelTime.DateTimeToEpoch(SelnoRelTime.UtcNow, false))
        {
            return;
        }

        activeSale = sale;
        User.Instance.SetSetting("PushSale", sale.Serialise());

        MessageManager.Instance.CreateMessage("PushSale", sale);
    }

    /// <summary>
    /// Throws if no sale has been shown this session, because activeSale is null then.
    /// </summary>
    public void MarkAsSeen()
    {
        lastSeenIdentifier = activeSale.Identifier;
        User.Instance.SetSetting("PushSale LastSeen", activeSale.Identifier);
    }

    // Debug
    [ContextMenu("Execute Debug Bulletin")]
    public void ExecuteDebugBulletin()
    {
        TriggerDebugBulletin(debugSalesBulletin, 3, false);
    }

    private void TriggerDebugBulletin(string pJSON, float pExpiryMinutes, bool randomId)
    {
        PushSalesBulletin debugBulletin = (PushSalesBulletin)SelnoRelClient.SelnoRelClientTools.ConvertObject((Json.Deserialize(pJSON)) as Dictionary<string, object>);
        // With randomId false the identifier is always the same, so a second run is dropped as a
        // duplicate while the first sale is still active.
        debugBulletin.Identifier = "Test Bulletin:" + (randomId ? UnityEngine.Random.Range(0, int.MaxValue) : 0);
        debugBulletin.StartTimestamp = 0;
        // The expiry is given in minutes and converted to milliseconds. For example, 3 minutes is
        // 180000.
        debugBulletin.EndTimestamp = SelnoRelTime.DateTimeToEpoch(SelnoRelTime.UtcNow, false) + (long)(pExpiryMinutes * 60f * 1000f);
        debugBulletin.TimeWindow = 0;

        Debug.Log("[PushSalePopup] Triggering debug sale");
        BulletinManager.Instance.HandleBulletins(new Bulletin[] { debugBulletin });
    }
}
