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
		public bool ItemEnabled = true;
		/// <summary>What it costs, each built from its "Type"; none when it is free.</summary>
		public object[] Costs = new object[0];
		/// <summary>What buying it gives beside the item itself (a pack's currency, a board's upgrade level).</summary>
		public object[] Rewards = new object[0];
		/// <summary>The characters who can wear it; all of them when none is named.</summary>
		public string[] Characters = new string[0];
		/// <summary>The share taken off its coin or gem price (0 to 1); the price in Costs is the one paid.</summary>
		public float coinDiscount;
		public float gemDiscount;

		public bool IsDiscounted { get { return coinDiscount > 0f || gemDiscount > 0f; } }

		public override void Deserialise(Dictionary<string, object> data)
		{
			base.Deserialise(data);
			Costs = Array.ConvertAll(Costs, c => SelnoRelClientTools.ConvertObject(c as Dictionary<string, object>));
			Rewards = Array.ConvertAll(Rewards, r => SelnoRelClientTools.ConvertObject(r as Dictionary<string, object>));
		}
	}

	/// <summary>A category of the store and its items.</summary>
	public class StoreFront : SelnoRelObject
	{
		public string Name;
		public StoreItem[] Items = new StoreItem[0];

		public override void Deserialise(Dictionary<string, object> data)
		{
			object lItems;
			Name = data["Name"] as string;
			Items = data.TryGetValue("Items", out lItems) ? ((List<object>)lItems).ConvertAll(i =>
			{
				StoreItem lItem = new StoreItem();
				lItem.Deserialise((Dictionary<string, object>)i);
				return lItem;
			}).ToArray() : new StoreItem[0];
		}
	}

	/// <summary>A price in coins.</summary>
	public class CoinPackage : SelnoRelObject
	{
		public int Coins;
	}

	/// <summary>A price in gems.</summary>
	public class GemPackage : SelnoRelObject
	{
		public int Gems;
	}

	/// <summary>A price in real money, paid through the app store.</summary>
	public class RealMoneyPackage : SelnoRelObject
	{
		public string Price;
	}
}

namespace SelnoRelClient.HugoTrollRace2.StoreItems
{
	/// <summary>A price in a character's tokens.</summary>
	public class TokenPackage : SelnoRelObject
	{
		public int Tokens;
	}

	/// <summary>A price paid by signing in with Facebook.</summary>
	public class FacebookPackage : SelnoRelObject { }

	/// <summary>The upgrade level of a skateboard an item is: 0 for the board itself.</summary>
	public class SkateboardUpgrade : SelnoRelObject
	{
		public int Level;
	}
}
