/// <summary>
/// Keys of the localisation table that the code names by enum.
/// </summary>
public enum LocalisationEnum
{
	Days,
	Error_Title,
	Error_Connectivity,
	Error_NoStoreData,
	Message_HugoLocked,
	CharacterMenu_PercentageOff,
	TopRun,
	Week_X,
	TopRunMag_Reward,
	TopRunMag_Loser,
	Success,
	PostedPhoto,
	FacebookShare_LinkName,
	FacebookShare_Caption,
	FacebookShare_Description,
	Condition_Character,
	Condition_SingleRun,
	Condition_InAnyWay,
	Challenge_Claimed,
	Challenge_TitleCollected,
	Challenge_DailyCollected,
	GoalRewards,
	Challenge_GoalsUnlocked_Single,
	Challenge_GoalsUnlocked_Multiple,
	Challenge_FriendVictoryGloat
}
