// Stand-in for the SelnoRel client's store types: an item of the store catalogue and what it costs.
using System;
using System.Collections.Generic;

namespace SelnoRelClient.Store.Core
{
	[Serializable]
	public class StoreItem : SelnoRelObject
	{
		public int ItemId;
		public string Name;
		/// <summary>What it costs, each built from its "Type"; none when it is free.</summary>
		public object[] Costs = new object[0];

		public override void Deserialise(Dictionary<string, object> data)
		{
			base.Deserialise(data);
			Costs = Array.ConvertAll(Costs, c => SelnoRelClientTools.ConvertObject(c as Dictionary<string, object>));
		}
	}

	/// <summary>A price in coins.</summary>
	public class CoinPackage : SelnoRelObject
	{
		public int Coins;
	}

	/// <summary>A price in real money, paid through the app store.</summary>
	public class RealMoneyPackage : SelnoRelObject
	{
		public string Price;
	}
}
