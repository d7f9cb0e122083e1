/*
 * Checks the push sale popup, fed by a staged GetBulletins reply. The game is restarted on the
 * same saved data to see what carries over from one start to the next.
 */
using UnityEngine;
using Xunit;

public class PushSaleTests
{
	const string kSale = "{\"Bulletins\": [{\"Type\": \"PushSalesBulletin\", \"Identifier\": \"spring\", \"EndTimestamp\": 4102444800000}]}";

	static bool SaleShown() { return UI.Instance.GetPanel("PushSale").gameObject.activeSelf; }

	static void Start(string data, string bulletins)
	{
		// The data returned by a first TestHost.Start is passed back in, so each restart keeps the
		// earlier user settings.
		TestHost.Start(data);
		EngineHost.SetServerData("GetBulletins", bulletins);
		EngineHost.LoadView("Main");
		EngineHost.RunFrames(1);
	}

	[Fact]
	public void AServerSaleShowsAtEachStartUntilClosedThenNeverAgain()
	{
		string lData = TestHost.Start();
		Start(lData, kSale);
		Assert.True(SaleShown());
		Assert.Contains("| Prices in the store are down until 1 January 2100 00:00 UTC.", EngineHost.ScreenText());

		// With no bulletins staged the sale still shows until closed. Closing it saves the sale's
		// identifier as last seen, and a later start with the same sale shows nothing.
		Start(lData, null);
		Assert.True(SaleShown());
		Assert.True(EngineHost.Click("ManagedButton PushSaleClose"));
		Assert.False(SaleShown());
		string lSeen;
		Assert.True(User.Instance.GetSetting("PushSale LastSeen", out lSeen) && lSeen == "spring");

		Start(lData, kSale);
		Assert.False(SaleShown());
	}

	[Fact]
	public void AnExpiredSaleShowsNothing()
	{
		// Replacing the end timestamp with 1000 leaves no active sale and no popup.
		Start(TestHost.Start(), kSale.Replace("4102444800000", "1000"));
		Assert.False(SaleShown());
		Assert.Null(PushSaleMgr.Instance.activeSale);
	}
}
