/// <summary>
/// What an upgrade of a skateboard gives while the board is ridden (OutfitPowerManager.m_SkateboardPowers).
/// </summary>
public enum eSkateboardPower
{
	None,
	SpeedBoost,
	GrindRecharging,
	ComboMultiplier,
	JumpHeight,
	Magnet,
	Invincibility,
	CoinMultiplier,
	Teleport,
	ScyllaTimer,
	TrailEffect
}
