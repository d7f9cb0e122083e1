/// <summary>
/// The pickups. Each name is also the localisation key of the pickup's name, and a mission for one pickup holds
/// its value in m_Param2, so new kinds go at the end. PickupManager calls the runner's PickupCallback_&lt;name&gt; or
/// PickupCollect_&lt;name&gt;.
/// </summary>
public enum ePickups
{
	Rocket,
	Magnet,
	ScoreMultiplier,
	CoinMultiplier,
	CoinJump,
	DoubleJump,
	Skateboard,
	Coin,
	LetterPickup,
	Invincibility,
	BoostStart,
	Token,
	Gem,
	MysteryBox,
	GiftDice
}
