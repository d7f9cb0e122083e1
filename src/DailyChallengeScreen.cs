/*
 * Builds the daily challenge carousel each time the screen is enabled. Init asks ChallengeManager
 * for the daily challenges, and _ChallengeCallback turns each non-null entry into a tile, takes
 * the entry at DailyChallengeIndex as today's challenge and springs the grid so that tile sits in
 * the centre. _SetTodayPanelClaim and _SetTodayPanelNormal then fill the today panel from
 * m_TodaysChallenge, and the claim button is shown only while the challenge is complete but its
 * reward is uncollected. _ClaimButtonPressed marks the reward collected, passes it to
 * ChallengeManager and switches the panel and tile to the claimed state, while OnDisable destroys
 * the tiles so the next enable rebuilds them.
 */
using System;
using System.Collections.Generic;
using SelnoRelClient.HugoTrollRace2.Challenge;
using UnityEngine;

public class DailyChallengeScreen : SingletonMonoBehaviour<DailyChallengeScreen>
{
	[Header("-Todays Challenge-")]
	public UILabel m_GoalLabel;

	public UILabel m_ConditionLabel;

	public UILabel m_CompleteLabel;

	public GameObject m_DistanceSprite;

	public GameObject m_CoinSprite;

	public GameObject m_ScoreSprite;

	public GameObject m_HideForClaim;

	[Header("-Other-")]
	public GameObject m_GoalTileTemplate;

	public UIGrid m_GoalGrid;

	public FFNGUIScrollView m_ScrollView;

	private SpringPanel m_SpringPanel;

	private UIPanel m_ScrollViewPanel;

	private UIButton m_ClaimButton;

	private DailyChallengeTile m_TodayTile;

	private SelnorelChallengeDaily m_TodaysChallenge;

	private void OnEnable()
	{
		// Stores the object and transform in fields declared outside this class, then requests the
		// challenges again on every enable.
		this.m_GameObject = base.gameObject;
		this.m_Transform = base.transform;
		this.Init();
	}

	private void OnDisable()
	{
		if (this.m_GoalGrid != null)
		{
			Generic.DestroyChildren(this.m_GoalGrid.gameObject);
		}
	}

	public void Init()
	{
		SingletonMonoBehaviour<ChallengeManager>.Instance.RequestDailyChallenges(this._ChallengeCallback);
	}

	/// <summary>
	/// Later steps need the entry at DailyChallengeIndex to be a non-null SelnorelChallengeDaily,
	/// because m_TodaysChallenge is read without checks.
	/// </summary>
	private void _ChallengeCallback(List<SelnorelChallengeBasic> lChallenges)
	{
		this.m_TodaysChallenge = null;
		// The panel and claim button are looked up on every response, not once.
		this.m_ScrollViewPanel = this.m_ScrollView.GetComponent<UIPanel>();
		this.m_ClaimButton = SingletonMonoBehaviour<UI>.Instance.GetButton("ManagedButton Claim Daily");
		// Removes tiles from an earlier response so a repeated callback does not stack a second
		// set in the grid.
		Generic.DestroyChildren(this.m_GoalGrid.gameObject);
		GameObject tileObject = null;
		DailyChallengeTile dailyChallengeTile = null;
		for (int i = 0; i < lChallenges.Count; i++)
		{
			if (lChallenges[i] != null)
			{
				tileObject = UnityEngine.Object.Instantiate(this.m_GoalTileTemplate);
				// Tiles are named by list index, so skipped null entries leave gaps in the
				// numbering.
				tileObject.name = string.Format("DailyGoal_{0}", i);
				Generic.ObjectAttach(tileObject.transform, this.m_GoalGrid.transform);
				dailyChallengeTile = tileObject.GetComponent<DailyChallengeTile>();
				dailyChallengeTile.Init(lChallenges[i], i);
				// m_TodaysChallenge stays null when the entry at DailyChallengeIndex is null or is
				// not a SelnorelChallengeDaily, because the as cast yields null.
				if (i == SingletonMonoBehaviour<ChallengeManager>.Instance.DailyChallengeIndex)
				{
					this.m_TodaysChallenge = (lChallenges[i] as SelnorelChallengeDaily);
					this.m_TodayTile = dailyChallengeTile;
				}
			}
			else
			{
				Debug.LogError("Encountered a null challenge.");
			}
		}
		this.m_GoalGrid.repositionNow = true;
		this.m_ScrollView.ResetPosition();
		// Allows overscroll of half the clip width left over after one cell, enough to centre the
		// first or last tile; a clip width of 800 and cells of 200 give 300.
		this.m_ScrollView.m_BoundsOverAllowance = (this.m_ScrollViewPanel.finalClipRegion.z - this.m_GoalGrid.cellWidth) * 0.5f;
		// Starts from the offset that centres tile 0 and moves one cell left per index; with 7
		// tiles of width 200, (1400 - 200) * 0.5 = 600, and index 3 gives 600 - 600 = 0, the
		// middle tile.
		float centreOffset = (this.m_GoalGrid.cellWidth * this.m_GoalGrid.GetChildList().Count - this.m_GoalGrid.cellWidth) * 0.5f;
		centreOffset -= SingletonMonoBehaviour<ChallengeManager>.Instance.DailyChallengeIndex * this.m_GoalGrid.cellWidth;
		// Animates the scroll view to that offset with a spring strength of 10 instead of
		// snapping.
		SpringPanel.Begin(this.m_ScrollView.gameObject, new Vector3(centreOffset, 0f, 0f), 10f);
		// Both panel setters read m_TodaysChallenge, so they must run after the loop has set it.
		this._SetTodayPanelClaim();
		this._SetTodayPanelNormal();
		// The claim button replaces the m_HideForClaim content only in the
		// complete-but-uncollected case; every other case shows the normal content.
		if (this.m_TodaysChallenge.m_IsComplete && !this.m_TodaysChallenge.m_Reward.m_IsCollected)
		{
			this.m_HideForClaim.SetActive(false);
			this.m_ClaimButton.gameObject.SetActive(true);
		}
		else
		{
			this.m_HideForClaim.SetActive(true);
			this.m_ClaimButton.gameObject.SetActive(false);
		}
	}

	private void _SetTodayPanelClaim()
	{
		UILabel claimLabel = SingletonMonoBehaviour<UI>.Instance.GetLabel("ManagedLabel DailyChallengeClaim");
		UISprite coinSprite = SingletonMonoBehaviour<UI>.Instance.GetSprite("ManagedSprite ClaimDaily Coin");
		UISprite gemSprite = SingletonMonoBehaviour<UI>.Instance.GetSprite("ManagedSprite ClaimDaily Gem");
		UISprite skateboardSprite = SingletonMonoBehaviour<UI>.Instance.GetSprite("ManagedSprite ClaimDaily Skateboard");
		UISprite boostSprite = SingletonMonoBehaviour<UI>.Instance.GetSprite("ManagedSprite ClaimDaily Boost");
		// Enum.Parse matches the reward type string against the enum names and throws
		// ArgumentException when nothing matches.
		ChallengeManager.ChallengeRewardType challengeRewardType = (ChallengeManager.ChallengeRewardType)Enum.Parse(typeof(ChallengeManager.ChallengeRewardType), this.m_TodaysChallenge.m_Reward.m_RewardType);
		// A reward type outside these four cases leaves the sprites as they were.
		switch (challengeRewardType)
		{
		case ChallengeManager.ChallengeRewardType.Coins:
			coinSprite.gameObject.SetActive(true);
			gemSprite.gameObject.SetActive(false);
			skateboardSprite.gameObject.SetActive(false);
			boostSprite.gameObject.SetActive(false);
			break;
		case ChallengeManager.ChallengeRewardType.Skateboards:
			coinSprite.gameObject.SetActive(false);
			gemSprite.gameObject.SetActive(false);
			skateboardSprite.gameObject.SetActive(true);
			boostSprite.gameObject.SetActive(false);
			break;
		case ChallengeManager.ChallengeRewardType.Gems:
			coinSprite.gameObject.SetActive(false);
			gemSprite.gameObject.SetActive(true);
			skateboardSprite.gameObject.SetActive(false);
			boostSprite.gameObject.SetActive(false);
			break;
		case ChallengeManager.ChallengeRewardType.Boosts:
			coinSprite.gameObject.SetActive(false);
			gemSprite.gameObject.SetActive(false);
			skateboardSprite.gameObject.SetActive(false);
			boostSprite.gameObject.SetActive(true);
			break;
		}
		// The text is built from the raw reward value and type string, e.g. value 1 with type
		// Coins gives "Claim 1 Coins".
		string claimText = string.Concat(new object[]
		{
			"Claim ",
			this.m_TodaysChallenge.m_Reward.m_RewardValue,
			" ",
			this.m_TodaysChallenge.m_Reward.m_RewardType.ToString()
		});
		// Drops one trailing "s" only when the value is exactly 1, so "Claim 1 Coins" becomes
		// "Claim 1 Coin" while "Claim 5 Coins" stays.
		if (this.m_TodaysChallenge.m_Reward.m_RewardValue == 1 && claimText.EndsWith("s"))
		{
			claimText = claimText.Substring(0, claimText.Length - 1);
		}
		claimLabel.text = claimText;
		// Assigning a new list instead of adding keeps a single handler when the callback runs
		// more than once.
		this.m_ClaimButton.onClick = new List<EventDelegate>
		{
			new EventDelegate(this._ClaimButtonPressed)
		};
	}

	private void _SetTodayPanelNormal()
	{
		// All goal sprites are hidden first so that only the one matching the goal type is left
		// showing.
		this.m_DistanceSprite.SetActive(false);
		this.m_CoinSprite.SetActive(false);
		this.m_ScoreSprite.SetActive(false);
		// A collected reward shows only the complete label and hides the goal and condition.
		if (this.m_TodaysChallenge.m_IsComplete && this.m_TodaysChallenge.m_Reward.m_IsCollected)
		{
			this.m_CompleteLabel.gameObject.SetActive(true);
			this.m_GoalLabel.gameObject.SetActive(false);
			this.m_ConditionLabel.gameObject.SetActive(false);
		}
		else
		{
			this.m_CompleteLabel.gameObject.SetActive(false);
			this.m_GoalLabel.gameObject.SetActive(true);
			this.m_ConditionLabel.gameObject.SetActive(true);
			ChallengeManager.ChallengeGoalType challengeGoalType = (ChallengeManager.ChallengeGoalType)Enum.Parse(typeof(ChallengeManager.ChallengeGoalType), this.m_TodaysChallenge.m_GoalType);
			switch (challengeGoalType)
			{
			case ChallengeManager.ChallengeGoalType.Coins:
				this.m_CoinSprite.SetActive(true);
				break;
			case ChallengeManager.ChallengeGoalType.Score:
				this.m_ScoreSprite.SetActive(true);
				break;
			case ChallengeManager.ChallengeGoalType.Distance:
				this.m_DistanceSprite.SetActive(true);
				break;
			}
			// Each "#" in the summary text is replaced by the challenge's target value.
			this.m_GoalLabel.text = SingletonMonoBehaviour<ChallengeManager>.Instance.GetSummary(this.m_TodaysChallenge).Replace("#", this.m_TodaysChallenge.m_TargetValue.ToString());
			// Joins the character condition and the single-run condition with ", " and falls back
			// to the "in any way" text when neither applies.
			string conditionText = string.Empty;
			GameController.Character challengeCharacter = SingletonMonoBehaviour<ChallengeManager>.Instance.GetChallengeCharacter(this.m_TodaysChallenge);
			if (challengeCharacter != GameController.Character.Any)
			{
				conditionText += SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Condition_Character.ToString()).Replace("#", challengeCharacter.ToString());
			}
			if (this.m_TodaysChallenge.m_InSingleRun)
			{
				if (conditionText.Length > 0)
				{
					conditionText += ", ";
				}
				conditionText += SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Condition_SingleRun.ToString());
			}
			if (conditionText.Length == 0)
			{
				conditionText = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Condition_InAnyWay.ToString());
			}
			this.m_ConditionLabel.text = conditionText;
		}
	}

	private void _ClaimButtonPressed()
	{
		// The flag is set before the panel refresh below, so _SetTodayPanelNormal sees the reward
		// as collected and shows the complete label.
		this.m_TodaysChallenge.m_Reward.m_IsCollected = true;
		SingletonMonoBehaviour<ChallengeManager>.Instance.CollectReward(this.m_TodaysChallenge.m_Reward);
		SingletonMonoBehaviour<ChallengeManager>.Instance.UpdateAlertValue(0);
		SingletonUIPanel<Message>.Instance.DisplaySimpleMessage(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Challenge_TitleCollected.ToString()), SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Challenge_DailyCollected.ToString()), null);
		this._SetTodayPanelNormal();
		this.m_HideForClaim.SetActive(true);
		this.m_ClaimButton.gameObject.SetActive(false);
		this.m_TodayTile.SetFooter(DailyChallengeTile.FooterType.Claimed);
	}

	private static void _DebugLog(string lMessage)
	{
		// Prefixes each message so its source can be identified in the log.
		MoonBug.Log(string.Format("[UI]DailyChallengeScreen: {0}", lMessage), false);
	}
}
