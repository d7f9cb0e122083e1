using System;

/// <summary>
/// Offers the double coins, bought with real money (the store's "DoubleCoins" item); once paid, the offer is not
/// shown again. Closing it raises OnHidden.
/// </summary>
public class DoubleCoinPopup : UIScreen
{
	public event Action<DoubleCoinPopup> OnHidden;

	public void Buy()
	{
		StoreManager.Instance.Purchase(StoreManager.Instance.FindItemName("DoubleCoins", "DoubleCoins"), Paid);
	}

	private void Paid()
	{
		UiInstance.m_DoubleCoinIAP = true;
		Close();
	}

	public void Close()
	{
		DisplayPanel(name, false);
		if (OnHidden != null)
		{
			OnHidden(this);
		}
	}
}
