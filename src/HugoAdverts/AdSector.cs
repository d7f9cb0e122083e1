namespace HugoAdverts
{
	/// <summary>
	/// The places in the game that show an ad; FFAdverts maps each to a sector of the server's priority list.
	/// </summary>
	public enum AdSector
	{
		INTERSTITIAL,
		MENU_OFFERS,
		SAVE_ME,
		START_BOOST
	}
}
