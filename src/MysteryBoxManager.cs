using UnityEngine;

/// <summary>
/// The mystery boxes a player can win: the prize table of each type of box.
/// </summary>
public class MysteryBoxManager : SingletonMonoBehaviour<MysteryBoxManager>
{
	public enum EMysteryBoxType
	{
		Normal,
		Super
	}

	[Tooltip("The prize table of each type of box, in the order of EMysteryBoxType")]
	public MysteryBoxPrizeDistribution[] m_PrizeDistributions = new MysteryBoxPrizeDistribution[0];

	public MysteryBoxPrizeDistribution GetPrizeDistribution(EMysteryBoxType pType)
	{
		return m_PrizeDistributions[(int)pType];
	}
}
