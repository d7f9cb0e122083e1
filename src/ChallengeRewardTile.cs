/*
 * Shows one challenge reward as a tile in the reward grid. Init copies a DataPack's name, summary
 * and value into labels, parses the reward type string into ChallengeManager.ChallengeRewardType,
 * turns on the matching icon and builds an English share message. It shows the share button only
 * while the player is logged into Facebook. Pressing that button posts to the Facebook feed, using
 * the stored message for ordinary rewards or a localised gloat naming the friend challenger for
 * friend-challenge rewards, and the post's result either reports an error or hides the button.
 */
using UnityEngine;
using System;

public class ChallengeRewardTile : MonoBehaviour
{

	#region Data Packs

	/// <summary>
	/// Pack to use for initialising the tile
	/// </summary>
	public class DataPack
	{
		// attributes
		public string m_ChallengeName;
		public string m_ChallengeSummary;
		public SelnoRelClient.HugoTrollRace2.Challenge.SelnorelChallengeReward m_Reward;
		/// <summary>
		/// Chooses what _ShareButtonPressed posts: false uses m_ShareMessage, true uses the
		/// localised friend-victory text.
		/// </summary>
		public bool m_WasFriendChallengeReward;
	}

	#endregion

	#region Member Data

	#region General References

	/// <summary>
	/// The challenge name
	/// </summary>
	[Header("-Labels-")]
	public UILabel m_ChallengeName;

	/// <summary>
	/// The challenge summary label
	/// </summary>
	public UILabel m_ChallengeSummary;

	/// <summary>
	/// The value label
	/// </summary>
	public UILabel m_ValueLabel;


	/// <summary>
	/// The coins icon.
	/// </summary>
	[Header("-Icons-")]
	public GameObject m_CoinsIcon;

	/// <summary>
	/// The gems icon.
	/// </summary>
	public GameObject m_GemsIcon;

	/// <summary>
	/// The boosts icon.
	/// </summary>
	public GameObject m_BoostsIcon;

	/// <summary>
	/// The boards icon.
	/// </summary>
	public GameObject m_BoardsIcon;


	/// <summary>
	/// The share button
	/// </summary>
	[Header("-Other-")]
	public UIButton m_ShareButton;

	/// <summary>
	/// The share message.
	/// </summary>
	string m_ShareMessage;
	#endregion

	#region Private Data

	/// <summary>
	/// Pack from the last Init call; the tile keeps its own reference, so the screen clearing its
	/// list afterwards leaves this intact.
	/// </summary>
	ChallengeRewardTile.DataPack m_DataPack;

	#endregion

	#endregion

	public void Init(ChallengeRewardTile.DataPack lData)
	{
		// store the data
		m_DataPack = lData;

		m_ChallengeName.text = m_DataPack.m_ChallengeName;
		m_ChallengeSummary.text = m_DataPack.m_ChallengeSummary;
		m_ValueLabel.text = m_DataPack.m_Reward.m_RewardValue.ToString();

		// Enum.Parse throws if m_RewardType names no member of the enum, and the match is
		// case-sensitive.
		ChallengeManager.ChallengeRewardType lType = 
			(ChallengeManager.ChallengeRewardType)Enum.Parse(typeof(ChallengeManager.ChallengeRewardType), m_DataPack.m_Reward.m_RewardType);

		// Each case turns on exactly one of the four icons. A type outside these four cases leaves
		// the icons and m_ShareMessage as they were.
		switch (lType)
		{
		case ChallengeManager.ChallengeRewardType.Boosts:
			{
				m_ShareMessage = "I just earned " + m_DataPack.m_Reward.m_RewardValue +
					" Boosts from a Hugo Troll Race Challenge!";

				m_CoinsIcon.SetActive(false);
				m_GemsIcon.SetActive(false);
				m_BoostsIcon.SetActive(true);
				m_BoardsIcon.SetActive(false);
			}
			break;
			
		case ChallengeManager.ChallengeRewardType.Coins:
			{
				m_ShareMessage = "I just earned " + m_DataPack.m_Reward.m_RewardValue +
					" Coins from a Hugo Troll Race Challenge!";

				m_CoinsIcon.SetActive(true);
				m_GemsIcon.SetActive(false);
				m_BoostsIcon.SetActive(false);
				m_BoardsIcon.SetActive(false);
			}
			break;
			
		case ChallengeManager.ChallengeRewardType.Gems:
			{
				m_ShareMessage = "I just earned " + m_DataPack.m_Reward.m_RewardValue +
					" Gems from a Hugo Troll Race Challenge!";

				m_CoinsIcon.SetActive(false);
				m_GemsIcon.SetActive(true);
				m_BoostsIcon.SetActive(false);
				m_BoardsIcon.SetActive(false);
			}
			break;

		case ChallengeManager.ChallengeRewardType.Skateboards:
			{
				m_ShareMessage = "I just earned " + m_DataPack.m_Reward.m_RewardValue +
					" Skateboards from a Hugo Troll Race Challenge!";

				m_CoinsIcon.SetActive(false);
				m_GemsIcon.SetActive(false);
				m_BoostsIcon.SetActive(false);
				m_BoardsIcon.SetActive(true);
			}
			break;
		}

		// check for facebook
		var lIsLoggedIn = FB.IsLoggedIn;
		// Login is read once here: the button is hidden when logged out, and the click handler is
		// assigned only when logged in.
		if (!lIsLoggedIn)
		{
			m_ShareButton.gameObject.SetActive(false);
		}
		else
		{
			m_ShareButton.gameObject.SetActive(true);

			// add the callback
			m_ShareButton.onClick = new System.Collections.Generic.List<EventDelegate>() { new EventDelegate(_ShareButtonPressed) };
		}
	}

	void _ShareButtonPressed()
	{
		// check whether we are dealing with friend challenge rewards
		if (!m_DataPack.m_WasFriendChallengeReward)
		{
			// Login is checked again at press time, since it may have changed after Init; if
			// logged out, the press does nothing.
			if (FB.IsLoggedIn)
			{
				Facebook.FacebookDelegate lCallback = this._FacebookCallback;
				FB.Feed(string.Empty, "http://www.game-studio.example", "Hugo Troll Race 2", string.Empty, m_ShareMessage, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
				        null, lCallback);
			}
		}
		else
		{
			if (FB.IsLoggedIn)
			{
				var lMessage = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Challenge_FriendVictoryGloat.ToString());
				// Every '#' in the localised text becomes the challenger's display name, so
				// ActiveFriendChallenge must be set when the button is pressed.
				lMessage = lMessage.Replace("#", SingletonMonoBehaviour<ChallengeManager>.Instance.ActiveFriendChallenge.Challenger.DisplayName);
				
				Facebook.FacebookDelegate lCallback = this._FacebookCallback;
				FB.Feed(string.Empty, "http://www.game-studio.example", "Hugo Troll Race 2", string.Empty, lMessage, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
				        null, lCallback);
			}
		}
	}
	
	void _FacebookCallback(FBResult lResult)
	{
		// A non-empty Error means the post failed and the button stays visible for another try;
		// otherwise it is hidden.
		if (!string.IsNullOrEmpty(lResult.Error))
		{
			UISingletonScreen<Message>.Instance.DisplaySimpleMessage("Facebook", "Unable to post");
		}
		else
		{
			m_ShareButton.gameObject.SetActive(false);
		}
	}
}
