using System.Globalization;
using UnityEngine;

/// <summary>
/// The player's settings, kept in PlayerPrefs under "User." and the key so that they survive a restart. Each
/// value is stored as text and read back as the type asked for; GetSetting says whether it was set.
/// </summary>
public class User : SingletonMonoBehaviour<User>
{
	private const string kPrefix = "User.";

	public bool GetSetting(string pKey, out string pValue)
	{
		pValue = PlayerPrefs.GetString(kPrefix + pKey, null);
		return pValue != null;
	}

	public bool GetSetting(string pKey, out int pValue)
	{
		string lText;
		pValue = 0;
		return GetSetting(pKey, out lText) && int.TryParse(lText, NumberStyles.Integer, CultureInfo.InvariantCulture, out pValue);
	}

	public bool GetSetting(string pKey, out long pValue)
	{
		string lText;
		pValue = 0;
		return GetSetting(pKey, out lText) && long.TryParse(lText, NumberStyles.Integer, CultureInfo.InvariantCulture, out pValue);
	}

	public bool GetSetting(string pKey, out bool pValue)
	{
		string lText;
		pValue = false;
		return GetSetting(pKey, out lText) && bool.TryParse(lText, out pValue);
	}

	public void SetSetting(string pKey, string pValue)
	{
		PlayerPrefs.SetString(kPrefix + pKey, pValue);
	}

	public void SetSetting(string pKey, int pValue)
	{
		SetSetting(pKey, pValue.ToString(CultureInfo.InvariantCulture));
	}

	public void SetSetting(string pKey, long pValue)
	{
		SetSetting(pKey, pValue.ToString(CultureInfo.InvariantCulture));
	}

	public void SetSetting(string pKey, bool pValue)
	{
		SetSetting(pKey, pValue.ToString());
	}

	/// <summary>
	/// Adds to the setting (0 while unset) and returns the new value.
	/// </summary>
	public int IncrementSetting(string pKey, int pBy)
	{
		int lValue;
		GetSetting(pKey, out lValue);
		lValue += pBy;
		SetSetting(pKey, lValue);
		return lValue;
	}

	/// <summary>
	/// Records a store item as bought (by its id), for CheckPurchase.
	/// </summary>
	public void Purchase(int pItemId)
	{
		SetSetting("Purchased_" + pItemId.ToString(CultureInfo.InvariantCulture), true);
	}

	/// <summary>
	/// True for an item bought with the game's own currency; no real-money purchase is recorded here.
	/// </summary>
	public bool CheckPurchase(int pItemId)
	{
		bool lBought;
		return GetSetting("Purchased_" + pItemId.ToString(CultureInfo.InvariantCulture), out lBought) && lBought;
	}

	/// <summary>
	/// True for a store item bought, named by its name; any other name is read as its own purchase setting.
	/// </summary>
	public bool CheckPurchase(string pName)
	{
		SelnoRelClient.Store.Core.StoreItem lItem = StoreManager.Instance.FindItemName(pName);
		if (lItem != null)
		{
			return CheckPurchase(lItem.ItemId);
		}
		bool lBought;
		return GetSetting("Purchased_" + pName, out lBought) && lBought;
	}
}
