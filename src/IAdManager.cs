using System;

/// <summary>
/// The game's ads: told when the application pauses and resumes, asked whether a placement has an ad and to show
/// one, with the result handed to the callback.
/// </summary>
public interface IAdManager
{
	void handleActiveStateChange(bool paused);
	bool isAdSectorAvailable(HugoAdverts.AdSector sector);
	void showAd(HugoAdverts.AdSector sector, Action<FFAdverts.AdDisplayResult> callback);
}
