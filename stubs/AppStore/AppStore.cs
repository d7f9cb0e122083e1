// Stand-in for the platform app store's in-app purchases (real money). There is no store behind it: a purchase is
// logged with its product and answered unpaid; only a test's own call (SetPaid) makes a product paid.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

[assembly: InternalsVisibleTo("Game.Tests")]

public static class AppStore
{
	static readonly HashSet<string> s_Paid = new HashSet<string>();

	/// <summary>Asks the store to buy the product; the callback hears whether it was paid.</summary>
	public static void Purchase(string product, Action<bool> callback)
	{
		bool lPaid = s_Paid.Contains(product);
		Debug.Log("[AppStore] " + product + (lPaid ? " paid" : " unpaid"));
		if (callback != null) callback(lPaid);
	}

	/// <summary>For tests: the store answers this product paid.</summary>
	internal static void SetPaid(string product) { s_Paid.Add(product); }

	internal static void Reset() { s_Paid.Clear(); }
}
