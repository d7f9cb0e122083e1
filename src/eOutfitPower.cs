/// <summary>
/// What a bought outfit piece gives (OutfitPowerManager.m_OutfitPowers).
/// </summary>
public enum eOutfitPower
{
	None,
	MagnetTimer,
	DoubleJumpTimer,
	ScoreMultiplierTimer,
	WingSuitTimer,
	SkateboardTimer,
	ManualTimer,
	PointsDistance,
	PointsDuckJump,
	ScyllaTimer,
	SkateboardCooldownTimer
}
