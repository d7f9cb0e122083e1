using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The page that opens a won mystery box, of the type set before it is shown: it draws a rarity of the box's table
/// by probability (leaving out the tiers ShouldBeIgnored names today), a prize of it by probability and a quantity
/// in the prize's range, adds the quantity to the setting the prize's m_Id names, and shows it.
/// </summary>
public class MysteryBoxRewardsPage : UISingletonScreen<MysteryBoxRewardsPage>
{
	private static MysteryBoxManager.EMysteryBoxType s_Type;

	public static void SetType(MysteryBoxManager.EMysteryBoxType pType)
	{
		s_Type = pType;
	}

	public void ShowMenu()
	{
		DisplayPanel("MysteryBoxRewards", true);

		MysteryBoxPrizeDistribution lDistribution = MysteryBoxManager.Instance.GetPrizeDistribution(s_Type);
		MysteryBoxPrizeDistribution.Rarities lRarity = Draw(lDistribution.m_rarities.FindAll(r => !r.ShouldBeIgnored()), r => r.probability);
		MysteryBoxPrizeDistribution.MysteryBoxPrize lPrize = Draw(lRarity.prizes, p => p.probability);
		lPrize.quantityAwarded = Random.Range(lPrize.quantityMin, lPrize.quantityMax + 1);
		int lTotal = User.Instance.IncrementSetting(lPrize.m_Id, lPrize.quantityAwarded);
		Debug.Log("[MysteryBox] " + s_Type + " box: " + lRarity.m_Id + ", " + lPrize.quantityAwarded + " " + lPrize.m_Id + " (now " + lTotal + ")");

		LocalisationManager lText = LocalisationManager.Instance;
		GetLabel("ManagedLabel MysteryBox_Prize").text = string.Format(lText.GetLocalisation("MysteryBox_Prize"), lPrize.quantityAwarded,
			lText.GetLocalisationPlural(lPrize.m_Id, lPrize.quantityAwarded));
	}

	public void ContinueCallback()
	{
		DisplayPanel("MysteryBoxRewards", false);
	}

	/// <summary>
	/// One of the items, each as likely as its share of the weights.
	/// </summary>
	private static T Draw<T>(List<T> pItems, System.Func<T, float> pWeight)
	{
		float lTotal = 0f;
		foreach (T lItem in pItems)
		{
			lTotal += pWeight(lItem);
		}
		float lRoll = Random.value * lTotal;
		foreach (T lItem in pItems)
		{
			lRoll -= pWeight(lItem);
			if (lRoll < 0f)
			{
				return lItem;
			}
		}
		return pItems[pItems.Count - 1];
	}
}
