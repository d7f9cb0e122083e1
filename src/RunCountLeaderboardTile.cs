using SelnoRelClient;
using UnityEngine;

/// <summary>
/// A friend's row of the run counts: rank, name and runs since the last collect. While there are runs, the collect
/// button shows them in place of the RunCount label beside it; the poke button pokes the friend.
/// </summary>
public class RunCountLeaderboardTile : MonoBehaviour
{
	public UISprite m_BackgroundSprite;

	public UILabel m_Rank;

	public UILabel m_Name;

	public UILabel m_RunCount;

	public UIButton m_CollectButton;

	public UILabel m_CollectLabel;

	public UIButton m_PokeButton;

	public void Init(SelnoRelUser pUser, int pCount, string pRank, Color pBgColour, Color pFgColour, EventDelegate pCollect, EventDelegate pPoke, LeaderboardsScreen pOwner)
	{
		m_BackgroundSprite.color = pBgColour;
		m_Rank.text = pRank;
		m_Name.text = pUser.DisplayName;
		m_Rank.color = pFgColour;
		m_Name.color = pFgColour;
		m_CollectButton.onClick.Add(pCollect);
		m_PokeButton.onClick.Add(pPoke);
		RefreshUI(pCount);
	}

	public void RefreshUI(int pCount)
	{
		string lRuns = string.Format(LocalisationManager.Instance.GetLocalisation("RunCount_x"), pCount);
		m_RunCount.text = lRuns;
		m_CollectLabel.text = lRuns;
		m_CollectButton.gameObject.SetActive(pCount > 0);
		m_RunCount.gameObject.SetActive(pCount == 0);
	}
}
