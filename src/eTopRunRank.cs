/// <summary>
/// The weekly top run's medal, as the server's rank: lower is better, from platinum at 0 (the order of the
/// leaderboard's rank names).
/// </summary>
public enum eTopRunRank
{
	Platinum = 0,
	First = 1,
	Second = 2,
	Third = 3
}
