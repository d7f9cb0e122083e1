/// <summary>
/// What an award counts. AwardModel.EvaluateProgress reads each tier's paramX (and paramY, paramZ where the type
/// needs them) for it.
/// </summary>
public enum eAwardConditionType
{
	CollectXOfPickupY,
	UseXPowerups,
	UseXOfPickupY,
	EarnXGoldMedals,
	PokeFriendsXTimes,
	GrindMultiplierX,
	EscapeScullaXTimes,
	XDailyChallenges,
	CompleteXMissions,
	OwnXNewBoards,
	OwnXFullOutfitsForCharacterY,
	ReachRankXInYWeeks,
	CollectExactlyXCoins
}
