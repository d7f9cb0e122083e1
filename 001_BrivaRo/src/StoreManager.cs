using System;
using System.Collections.Generic;
using SelnoRelClient.Store.Core;

/// <summary>
/// The store's catalogue: its fronts (categories) with their items.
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
	/// The item of that name in the category; null when there is none.
	/// </summary>
	public StoreItem FindItemName(string pCategory, string pName)
	{
		StoreFront lFront = m_StoreFronts.Find(f => f.Category == pCategory);
		return lFront == null ? null : lFront.Items.Find(i => i.Name == pName);
	}
}
