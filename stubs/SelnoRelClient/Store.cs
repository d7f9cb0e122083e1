// Stand-in for the SelnoRel client's store types: an item of the store catalogue.
using System;

namespace SelnoRelClient.Store.Core
{
	[Serializable]
	public class StoreItem
	{
		public int ItemId;
		public string Name;
		/// <summary>What it costs; none when it is free.</summary>
		public object[] Costs = new object[0];
	}
}
