using System;
using System.Collections.Generic;
using System.Linq;
using MiniJSON;
using SelnoRelClient.Store.Core;
using UnityEngine;

/// <summary>
/// The store's catalogue, read from Resources/Store.json at start: its fronts (categories) with their items. Items
/// are bought with the player's coins or gems; a real-money price goes to the app store.
/// </summary>
public class StoreManager : SingletonMonoBehaviour<StoreManager>
{
	private StoreFront[] m_StoreFronts;

	/// <summary>
	/// The fronts; null when there is no store data.
	/// </summary>
	public StoreFront[] StoreFrontList
	{
		get { return m_StoreFronts; }
	}

	public override void Awake()
	{
		base.Awake();
		TextAsset lFile = Resources.Load<TextAsset>("Store");
		Dictionary<string, object> lData = lFile == null ? null : Json.Deserialize(lFile.text) as Dictionary<string, object>;
		object lFronts;
		if (lData == null || !lData.TryGetValue("StoreFronts", out lFronts))
		{
			return;
		}
		m_StoreFronts = ((List<object>)lFronts).ConvertAll(f =>
		{
			StoreFront lStoreFront = new StoreFront();
			lStoreFront.Deserialise((Dictionary<string, object>)f);
			return lStoreFront;
		}).ToArray();
	}

	public StoreFront FindStoreFront(string pName)
	{
		return m_StoreFronts == null ? null : Array.Find(m_StoreFronts, f => f.Name == pName);
	}

	/// <summary>
	/// The front that holds the item.
	/// </summary>
	public StoreFront FindStoreFront(int pItemId)
	{
		return m_StoreFronts == null ? null : Array.Find(m_StoreFronts, f => Array.Exists(f.Items, i => i.ItemId == pItemId));
	}

	public StoreItem FindItemID(int pItemId)
	{
		StoreFront lFront = FindStoreFront(pItemId);
		return lFront == null ? null : Array.Find(lFront.Items, i => i.ItemId == pItemId);
	}

	public StoreItem FindItemID(string pCategory, int pItemId)
	{
		StoreFront lFront = FindStoreFront(pCategory);
		return lFront == null ? null : Array.Find(lFront.Items, i => i.ItemId == pItemId);
	}

	/// <summary>
	/// The item of that name in the category; null when there is none.
	/// </summary>
	public StoreItem FindItemName(string pCategory, string pName)
	{
		StoreFront lFront = FindStoreFront(pCategory);
		return lFront == null ? null : Array.Find(lFront.Items, i => i.Name == pName);
	}

	/// <summary>
	/// The item of that name in any category; null when there is none.
	/// </summary>
	public StoreItem FindItemName(string pName)
	{
		return m_StoreFronts == null ? null : m_StoreFronts.SelectMany(f => f.Items).FirstOrDefault(i => i.Name == pName);
	}

	/// <summary>
	/// Buys the item: true when it is free, or its coins or gems are taken from "Currency_Coins" or "Currency_Gems".
	/// When they fall short it is false, and the app store is asked for a pack of that currency: once it is paid,
	/// the pack's currency is credited and pRetry runs. A real-money price goes to the app store, and pRetry runs once
	/// it is paid. Any other price is false.
	/// </summary>
	public bool Purchase(StoreItem pItem, Action pRetry = null)
	{
		if (pItem.Costs.Length == 0)
		{
			return true;
		}
		string lCurrency = Currency(pItem.Costs[0]);
		if (lCurrency != null)
		{
			int lPrice = Amount(pItem.Costs[0]);
			int lBalance;
			User.Instance.GetSetting("Currency_" + lCurrency, out lBalance);
			if (lBalance < lPrice)
			{
				Debug.Log("[StoreManager] " + pItem.Name + " costs " + lPrice + " " + lCurrency.ToLower() + ", " + lBalance + " held");
				BuyPack(lCurrency, lPrice - lBalance, pRetry);
				return false;
			}
			User.Instance.IncrementSetting("Currency_" + lCurrency, -lPrice);
			Debug.Log("[StoreManager] bought " + pItem.Name + " for " + lPrice + " " + lCurrency.ToLower());
			MetricsManager.LogStorePurchase(pItem.Name, lCurrency, lPrice);
			return true;
		}
		if (pItem.Costs[0] is RealMoneyPackage)
		{
			AppStore.Purchase(pItem.Name, lPaid =>
			{
				if (lPaid && pRetry != null)
				{
					pRetry();
				}
			});
		}
		return false;
	}

	/// <summary>
	/// Asks the app store for the first pack of the currency's front that covers pShort (else its biggest, the last).
	/// </summary>
	private void BuyPack(string pCurrency, int pShort, Action pRetry)
	{
		StoreFront lPacks = FindStoreFront(pCurrency);
		if (lPacks == null || lPacks.Items.Length == 0)
		{
			return;
		}
		StoreItem lPack = Array.Find(lPacks.Items, p => Amount(p.Rewards[0]) >= pShort) ?? lPacks.Items[lPacks.Items.Length - 1];
		AppStore.Purchase(lPack.Name, lPaid =>
		{
			if (!lPaid)
			{
				return;
			}
			User.Instance.IncrementSetting("Currency_" + pCurrency, Amount(lPack.Rewards[0]));
			if (pRetry != null)
			{
				pRetry();
			}
		});
	}

	private static string Currency(object pCost)
	{
		return pCost is CoinPackage ? "Coins" : pCost is GemPackage ? "Gems" : null;
	}

	private static int Amount(object pCost)
	{
		return pCost is CoinPackage ? ((CoinPackage)pCost).Coins : pCost is GemPackage ? ((GemPackage)pCost).Gems : 0;
	}
}
