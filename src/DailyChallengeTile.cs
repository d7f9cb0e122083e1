using SelnoRelClient.HugoTrollRace2.Challenge;
using UnityEngine;

/// <summary>
/// One day's goal in the daily challenge strip: its goal and its reward, with a footer once it is claimed.
/// </summary>
public class DailyChallengeTile : MonoBehaviour
{
	public enum FooterType
	{
		None,
		Claimed
	}

	public UILabel m_GoalLabel;

	public UILabel m_RewardLabel;

	public UILabel m_ClaimedLabel;

	public void Init(SelnorelChallengeBasic pChallenge, int pIndex)
	{
		SelnorelChallengeDaily lDaily = (SelnorelChallengeDaily)pChallenge;
		m_GoalLabel.text = ChallengeManager.Instance.GetSummary(lDaily).Replace("#", lDaily.m_TargetValue.ToString());
		m_RewardLabel.text = lDaily.m_Reward.m_RewardValue + " " + lDaily.m_Reward.m_RewardType;
		SetFooter(lDaily.m_Reward.m_IsCollected ? FooterType.Claimed : FooterType.None);
	}

	public void SetFooter(FooterType pFooter)
	{
		m_ClaimedLabel.text = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Challenge_Claimed.ToString());
		m_ClaimedLabel.gameObject.SetActive(pFooter == FooterType.Claimed);
	}
}
