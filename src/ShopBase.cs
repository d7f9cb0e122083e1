using System;
using SelnoRelClient.Store.Core;
using UnityEngine;

/// <summary>
/// A store screen on the panel named m_ScreenName: its tabs list a store front's items, each with its price and a
/// Buy button; a bought item adds one to the setting it names. Hiding it raises OnHidden.
/// </summary>
public abstract class ShopBase : UIScreen
{
	public enum ETabs
	{
		kBoosts
	}

	public UIGrid m_Grid;

	public GameObject m_RowTemplate;

	public UILabel m_CoinsLabel;

	public event Action<ShopBase> OnHidden;

	protected abstract string m_ScreenName { get; }

	public virtual void OpenMenu()
	{
		DisplayPanel(m_ScreenName, true);
	}

	public virtual void HideMenu()
	{
		DisplayPanel(m_ScreenName, false);
		if (OnHidden != null)
		{
			OnHidden(this);
		}
	}

	public override void OnEnable()
	{
		base.OnEnable();
		ShowCoins();
	}

	/// <summary>
	/// Lists the items of the tab's store front, named as the tab without its "k" (kBoosts: "Boosts").
	/// </summary>
	public void SelectTab(ETabs pTab)
	{
		Generic.DestroyChildren(m_Grid.gameObject);
		foreach (StoreItem lItem in StoreManager.Instance.FindStoreFront(pTab.ToString().Substring(1)).Items)
		{
			GameObject lRow = Instantiate(m_RowTemplate);
			lRow.name = lItem.Name;
			Generic.ObjectAttach(lRow.transform, m_Grid.transform);
			lRow.transform.Find("Name").GetComponent<UILabel>().text = LocalisationManager.Instance.GetLocalisation(lItem.Name);
			CoinPackage lCost = lItem.Costs.Length > 0 ? lItem.Costs[0] as CoinPackage : null;
			lRow.transform.Find("Cost").GetComponent<UILabel>().text = lCost == null ? "" : lCost.Coins.ToString();
			EventDelegate lBuy = new EventDelegate(this, "Buy");
			lBuy.parameters[0].value = lItem;
			lRow.transform.Find("Buy").GetComponent<UIButton>().onClick.Add(lBuy);
		}
		m_Grid.Reposition();
	}

	private void Buy(StoreItem pItem)
	{
		if (StoreManager.Instance.Purchase(pItem))
		{
			User.Instance.IncrementSetting(pItem.Name, 1);
			ShowCoins();
		}
	}

	private void ShowCoins()
	{
		int lCoins;
		User.Instance.GetSetting("Currency_Coins", out lCoins);
		m_CoinsLabel.text = lCoins.ToString();
	}
}
