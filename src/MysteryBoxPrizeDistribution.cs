/*
 * Serializable inspector data for mystery box prizes, grouped into rarity tiers that each have
 * their own probability, colour and panel scale. A tier tagged with a jackpot type is skipped or
 * kept depending on whether the current daily event is a mystery box bonus.
 */
using UnityEngine;
using System.Collections.Generic;
using eDailyEventType = SelnoRelClient.HugoTrollRace2.DailyEventBulletins.DailyEventBulletin.eType;

[System.Serializable]
public class MysteryBoxPrizeDistribution
{
	public enum eJackPotType
	{
		None,
		NormalJackpot,
		DailyEventJackpot
	}

	[System.Serializable]
	public class Rarities
	{
		public List<MysteryBoxPrize> prizes;
		public Color m_CategoryColour;

		public float probability;
		public float prizePanelScale;

		[Tooltip("On JackPot daily bonus days the some of the poorer mystery boxes should be ignored.")]
		public eJackPotType jackpotType = eJackPotType.None;

		public bool ShouldBeIgnored()
		{
			// An untagged tier never gets skipped.
			if(jackpotType == eJackPotType.None)
				return false;

			if(SingletonMonoBehaviour<DailyEventManager>.Instance.currentEvent != null &&
				SingletonMonoBehaviour<DailyEventManager>.Instance.currentEvent.type == eDailyEventType.MysteryBoxBonus)
			{
				// On mystery box bonus days, normal jackpot tiers drop out and daily-event jackpot
				// tiers stay; on other days, and with no current event, the reverse applies.
				return jackpotType == eJackPotType.NormalJackpot;
			}

			return jackpotType == eJackPotType.DailyEventJackpot;
		}

		public string m_Id = "_Platform";
	}

	[System.Serializable]
	public class MysteryBoxPrize
	{
		public UIAtlas m_atlas;
		public string m_atlasSprite;
		public GameObject m_rewardModel;

		public float probability;

		public int quantityMin; //Currency min
		public int quantityMax; //Currency max
		
		[HideInInspector]
		public int quantityAwarded;

		public void SetSpriteName(string name)
		{
			m_atlasSprite = name;
		}

		public string m_Id = "_Platform";		
	}

	public List<Rarities> m_rarities;
}
