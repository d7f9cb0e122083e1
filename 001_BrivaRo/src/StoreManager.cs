using System;
using System.Collections.Generic;
using MiniJSON;
using SelnoRelClient.Store.Core;
using UnityEngine;

/// <summary>
/// The store's catalogue: its fronts (categories) with their items, read from Resources/Store.json at start.
/// </summary>
public class StoreManager : SingletonMonoBehaviour<StoreManager>
{
	[Serializable]
	public class StoreFront
	{
		public string Category;

		public List<StoreItem> Items = new List<StoreItem>();
	}

	public List<StoreFront> m_StoreFronts = new List<StoreFront>();

	/// <summary>
	/// The fronts; null when there is no store data.
	/// </summary>
	public List<StoreFront> StoreFrontList
	{
		get { return m_StoreFronts.Count > 0 ? m_StoreFronts : null; }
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
		foreach (Dictionary<string, object> lFront in (List<object>)lFronts)
		{
			StoreFront lStoreFront = new StoreFront() { Category = (string)lFront["Category"] };
			foreach (Dictionary<string, object> lItem in (List<object>)lFront["Items"])
			{
				StoreItem lStoreItem = new StoreItem();
				lStoreItem.Deserialise(lItem);
				lStoreFront.Items.Add(lStoreItem);
			}
			m_StoreFronts.Add(lStoreFront);
		}
	}

	/// <summary>
	/// The item of that name in the category; null when there is none.
	/// </summary>
	public StoreItem FindItemName(string pCategory, string pName)
	{
		StoreFront lFront = m_StoreFronts.Find(f => f.Category == pCategory);
		return lFront == null ? null : lFront.Items.Find(i => i.Name == pName);
	}

	/// <summary>
	/// Buys the item: true when it is free, or its coins are taken from "Currency_Coins"; false when the coins fall
	/// short. A real-money price goes to the app store, and pRetry runs once it is paid.
	/// </summary>
	public bool Purchase(StoreItem pItem, Action pRetry = null)
	{
		if (pItem.Costs.Length == 0)
		{
			return true;
		}
		CoinPackage lCoins = pItem.Costs[0] as CoinPackage;
		if (lCoins != null)
		{
			int lBalance;
			User.Instance.GetSetting("Currency_Coins", out lBalance);
			if (lBalance < lCoins.Coins)
			{
				Debug.Log("[StoreManager] " + pItem.Name + " costs " + lCoins.Coins + " coins, " + lBalance + " held");
				return false;
			}
			User.Instance.IncrementSetting("Currency_Coins", -lCoins.Coins);
			Debug.Log("[StoreManager] bought " + pItem.Name + " for " + lCoins.Coins + " coins");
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
}
