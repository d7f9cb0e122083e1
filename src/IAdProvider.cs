using System;

/// <summary>
/// An ad network as FFAdverts and its sectors use it: whether it has an ad of a type ready, showing one with the
/// result handed to the callback, and a switch that turns it off.
/// </summary>
public interface IAdProvider
{
	string getName();
	bool isAvailable(FFAdSector.AdType type);
	void showAd(FFAdSector.AdType type, Action<FFAdverts.AdDisplayResult> callback);
	bool isEnabled();
	void setEnabled(bool enabled);
}
