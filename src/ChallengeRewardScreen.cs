using UnityEngine;
using System;
using System.Collections.Generic;

public class ChallengeRewardScreen : SingletonMonoBehaviour<ChallengeRewardScreen>
{

	#region Member Data

	#region General References

	/// <summary>
	/// The grid used to contain the rewards
	/// 
	/// Should exist inside this panel
	/// </summary>
	[Header("-General References-")]
	public UIGrid m_RewardsGrid;

	/// <summary>
	/// The blueprint for the reward tiles
	/// </summary>
	public GameObject m_RewardTileTemplate;

	/// <summary>
	/// The claim button
	/// 
	/// Should exist inside this panel
	/// </summary>
	public UIButton m_ClaimButton;

	#endregion

	#region Private Data

	/// <summary>
	/// The coin total.
	/// </summary>
	int m_CoinTotal;

	/// <summary>
	/// The gem total.
	/// </summary>
	int m_GemTotal;

	/// <summary>
	/// The board total.
	/// </summary>
	int m_BoardTotal;

	/// <summary>
	/// The boost total.
	/// </summary>
	int m_BoostTotal;

	/// <summary>
	/// The rewards.
	/// </summary>
	List<ChallengeRewardTile.DataPack> m_Rewards;

	#endregion

	#endregion

	#region Unity Methods

	/// <summary>
	/// Called when things are disabled
	/// </summary>
	void OnDisable()
	{
		// Destroying the tiles here means that old tiles never carry over into the next time the
		// panel is shown.
		if (m_RewardsGrid != null)
		{
			Generic.DestroyChildren(m_RewardsGrid.gameObject);
		}
	}

	#endregion

	#region Public Accessors

	/// <summary>
	/// Only stores the list and shows a notice. Tiles are built, and rewards credited, in the
	/// notice's callback. The caller should not reuse or clear the list before then.
	/// </summary>
	public static void DisplayRewards(List<ChallengeRewardTile.DataPack> lRewards)
	{
		// just in case
		if (SingletonMonoBehaviour<ChallengeRewardScreen>.Instance == null)
		{
			// If no instance is registered yet, the component is fetched from the "Reward" panel
			// so the list still reaches it.
			var lPanel = SingletonMonoBehaviour<UI>.Instance.GetPanel("Reward");
			lPanel.GetComponent<ChallengeRewardScreen>().m_Rewards = lRewards;
		}
		else
		{
		    SingletonMonoBehaviour<ChallengeRewardScreen>.Instance.m_Rewards = lRewards;
		}

		// Exactly one reward uses the singular text. Zero or several use the plural. "#" in the
		// text is replaced by the count, for example "#" becomes "3" for three rewards.
		var lMessageKey = lRewards.Count == 1 
			? LocalisationEnum.Challenge_GoalsUnlocked_Single.ToString()
			: LocalisationEnum.Challenge_GoalsUnlocked_Multiple.ToString();

		UISingletonScreen<Message>.Instance.DisplaySimpleMessage(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.GoalRewards.ToString()),
		                                                         SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(lMessageKey).Replace ("#", lRewards.Count.ToString()), 
		                                                         RewardsNotificationCallback);
	}

	public static void RewardsNotificationCallback()
	{
		// The panel is shown first so that an instance exists before its tiles are built.
		var lRewardPanel = SingletonMonoBehaviour<UI>.Instance.DisplayPanel("Reward", true);
		// just in case
		if (SingletonMonoBehaviour<ChallengeRewardScreen>.Instance == null)
		{
			var lScript = lRewardPanel.GetComponent<ChallengeRewardScreen>();
			lScript._DisplayRewards();
		}
		else
		{
		    SingletonMonoBehaviour<ChallengeRewardScreen>.Instance._DisplayRewards();
		}
	}

	#endregion
	
	#region Private Accessors

	/// <summary>
	/// Each reward is credited through ChallengeManager.CollectReward as its tile is made. The list
	/// is emptied at the end, so calling this again credits nothing twice and shows an empty grid.
	/// </summary>
	public void _DisplayRewards()
	{
		// reset the tallies
		m_CoinTotal = 0;
		m_GemTotal = 0;
		m_BoardTotal = 0;
		m_BoostTotal = 0;


		// clear our grid
		Generic.DestroyChildren(m_RewardsGrid.gameObject);

		// start creating some tiles!
		for (int i = 0; i < m_Rewards.Count; ++i)
		{
			GameObject lTile = GameObject.Instantiate(m_RewardTileTemplate);
			lTile.name = string.Format("RewardTile_{0}", i);

			// attach the tile
			Generic.ObjectAttach(lTile.transform, m_RewardsGrid.transform);

			// Enum.Parse throws if m_RewardType is not an exact name in ChallengeRewardType, which
			// stops the loop partway. Rewards before that point have already been collected.
			ChallengeManager.ChallengeRewardType lType = 
				(ChallengeManager.ChallengeRewardType)Enum.Parse(typeof(ChallengeManager.ChallengeRewardType), m_Rewards[i].m_Reward.m_RewardType);
			
			// A parsed type that has no case here is left out of every total, but it is still
			// collected and still gets a tile.
			switch (lType)
			{
				case ChallengeManager.ChallengeRewardType.Boosts:
				{
					m_BoostTotal += m_Rewards[i].m_Reward.m_RewardValue;
				}
				break;
				
				case ChallengeManager.ChallengeRewardType.Coins:
				{
					m_CoinTotal += m_Rewards[i].m_Reward.m_RewardValue;
				}
				break;
				
				case ChallengeManager.ChallengeRewardType.Gems:
				{
					m_GemTotal += m_Rewards[i].m_Reward.m_RewardValue;
				}
				break;
				
				case ChallengeManager.ChallengeRewardType.Skateboards:
				{
					m_BoardTotal += m_Rewards[i].m_Reward.m_RewardValue;
				}
				break;
			}

			// collect the reward
			SingletonMonoBehaviour<ChallengeManager>.Instance.CollectReward(m_Rewards[i].m_Reward);

			// initialise it
			ChallengeRewardTile lScript = lTile.GetComponent<ChallengeRewardTile>();

			// and pass the info in
			lScript.Init(m_Rewards[i]);
		}

		// reposition our grid
		m_RewardsGrid.repositionNow = true;

		// ...and reset our scroll view so we can see it
		m_RewardsGrid.transform.parent.GetComponent<UIScrollView>().ResetPosition();


		// update the labels
		UILabel lLabel = SingletonMonoBehaviour<UI>.Instance.GetLabel("ManagedLabel RewardTotal Coins");
		// The totals cover only this batch, because they are reset at the start.
		lLabel.text = m_CoinTotal.ToString();

		lLabel = SingletonMonoBehaviour<UI>.Instance.GetLabel("ManagedLabel RewardTotal Gems");
		lLabel.text = m_GemTotal.ToString();

		lLabel = SingletonMonoBehaviour<UI>.Instance.GetLabel("ManagedLabel RewardTotal Boards");
		lLabel.text = m_BoardTotal.ToString();

		lLabel = SingletonMonoBehaviour<UI>.Instance.GetLabel("ManagedLabel RewardTotal Boosts");
		lLabel.text = m_BoostTotal.ToString();

		// set up the claim button's callback
		m_ClaimButton.onClick = new List<EventDelegate>() { new EventDelegate(_ClaimButtonPressed) };

		// clear the rewards
		m_Rewards.Clear ();
	}

	/// <summary>
	/// Callback for pressing the claim button
	/// </summary>
	void _ClaimButtonPressed()
	{
		// if the claim button is pressed after a friend match, complete that too
		SingletonMonoBehaviour<ChallengeManager>.Instance.AttemptFriendChallenge(null);

		// close the panel
		SingletonMonoBehaviour<UI>.Instance.DisplayPanel("Reward", false);
	}

	#endregion

}
