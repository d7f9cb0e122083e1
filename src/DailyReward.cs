using System;

/// <summary>
/// What a day of the daily-word streak pays (GameController.dailyRewards, one a streak day).
/// </summary>
[Serializable]
public class DailyReward
{
	public enum RewardType
	{
		Coins,
		MysteryBox
	}

	public RewardType rewardType;

	public int quantity;
}
