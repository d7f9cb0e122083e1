using UnityEngine;

/// <summary>
/// Shows the player's coins ("Currency_Coins"), read when it is shown and counted on as coins come in.
/// </summary>
public class CoinsContainer : MonoBehaviour
{
	public UILabel m_CoinsLabel;

	private int m_Coins;

	void OnEnable()
	{
		User.Instance.GetSetting("Currency_Coins", out m_Coins);
		m_CoinsLabel.text = m_Coins.ToString();
	}

	public void IncrementCoinCount(int pCoins)
	{
		m_Coins += pCoins;
		m_CoinsLabel.text = m_Coins.ToString();
	}
}
