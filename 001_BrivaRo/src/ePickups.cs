/// <summary>
/// The pickups. Each name is also the localisation key of the pickup's name, and a mission for one pickup holds
/// its value in m_Param2.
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
	LetterPickup
}
