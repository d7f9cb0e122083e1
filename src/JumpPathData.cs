/// <summary>
/// The kinds of jump whose path HugoController.CalculateApproxLocalJumpPositions works out.
/// </summary>
public static class JumpPathData
{
	public enum eJumpType
	{
		NormalJump,
		BoostJump,
		SkyCoinsJump
	}
}
