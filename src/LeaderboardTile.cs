using FuzzNetClient.Leaderboards.Standard;
using UnityEngine;

/// <summary>
/// A row (or a tier's header) of a leaderboard table: the position, the player's name and score, in the row's
/// colours, or in the "me" colours on the player's own entry.
/// </summary>
public class LeaderboardTile : MonoBehaviour
{
	public UISprite m_BackgroundSprite;

	public UILabel m_Position;

	public UILabel m_Name;

	public UILabel m_Score;

	public void Init(LeaderboardEntry pEntry, string pPosition, Color pBgColour, Color pFgColour, Color pMeBgColour, Color pMeFgColour, MonoBehaviour pOwner)
	{
		Color lFgColour = pEntry.IsCurrentUser ? pMeFgColour : pFgColour;
		m_BackgroundSprite.color = pEntry.IsCurrentUser ? pMeBgColour : pBgColour;
		m_Position.text = pPosition;
		m_Name.text = pEntry.DisplayName;
		m_Score.text = pEntry.Score.ToString();
		m_Position.color = lFgColour;
		m_Name.color = lFgColour;
		m_Score.color = lFgColour;
	}
}
