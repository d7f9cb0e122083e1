/*
 * Turns equipped outfit pieces and skateboard upgrades into gameplay modifiers. Inspector lists
 * define each power by name. RegisterOutfit and RegisterSkateboard rebuild the dictionaries of
 * active powers from purchased items, and the query methods turn stored percentage values into
 * multipliers or HUD score popups. Awake must create the dictionaries before any registration, and
 * Start must cache the HUD page before DistancePower or DuckJumpPower runs.
 */
using UnityEngine;
using System.Collections.Generic;

public class OutfitPowerManager : SingletonMonoBehaviour<OutfitPowerManager>
{
	#region OUTFIT POWERS
	public System.Collections.Generic.List<OutfitPower>	m_OutfitPowers;
	/// <summary>
	/// Holds one entry per power type, with the values of all equipped pieces of that type summed.
	/// </summary>
	private System.Collections.Generic.Dictionary<eOutfitPower, OutfitPower> m_CurrentPowers;
	[System.Serializable]
	public class OutfitPower
	{
		public string m_Name = string.Empty;
		public eOutfitPower m_PowerType;
		public int m_Value;

		/// <summary>
		/// Copies the type and value but not the name, so summing into a registered copy never
		/// changes the template in m_OutfitPowers.
		/// </summary>
		public OutfitPower(OutfitPower lPower)
		{
			this.m_PowerType = lPower.m_PowerType;
			this.m_Value = lPower.m_Value;
		}

		public OutfitPower(string lName)
		{
			this.m_Name = lName;
		}
	}
	#endregion

	#region SKATEBOARD POWERS
	public System.Collections.Generic.List<SkateboardPower>	m_SkateboardPowers;
	private System.Collections.Generic.Dictionary<eSkateboardPower, SkateboardPower> m_CurrentSkateboardPower;
	[System.Serializable]
	public class SkateboardPower
	{
		public string m_Name = string.Empty;
		public int m_Upgrade;
		public eSkateboardPower m_PowerType;
		public int m_Value;
		public float m_ValueFloat;
		public GameObject m_Particles;

		public SkateboardPower(SkateboardPower lPower)
		{
			this.m_PowerType = lPower.m_PowerType;
			this.m_Value = lPower.m_Value;
			this.m_ValueFloat = lPower.m_ValueFloat;
			this.m_Upgrade = lPower.m_Upgrade;
			this.m_Particles = lPower.m_Particles;
		}

		public SkateboardPower(string lName, int lUpgrade)
		{
			this.m_Name = lName;
			this.m_Upgrade = lUpgrade;
		}
	}
	#endregion

	private HUDEndlessPage m_HUDEndlessPage;

	#region AWAKE
	public override void Awake()
	{
		base.Awake();
		this.m_CurrentPowers = new System.Collections.Generic.Dictionary<eOutfitPower, OutfitPower>();
		this.m_CurrentSkateboardPower = new System.Collections.Generic.Dictionary<eSkateboardPower, SkateboardPower>();
	}
	#endregion

	#region START
	public void Start()
	{
		m_HUDEndlessPage = SingletonMonoBehaviour<UI>.Instance.GetHUDEndlessPage;
	}
	#endregion

	#region GET POWER
	/// <summary>
	/// Linear search that returns the first template with a matching name; null or empty names, or
	/// no match, give null.
	/// </summary>
	public OutfitPower GetPower(string lName)
	{
		if(!string.IsNullOrEmpty(lName))
		{
			for(int i = 0 ; i < this.m_OutfitPowers.Count ; i++)
			{
				if(this.m_OutfitPowers[i].m_Name == lName)
					return this.m_OutfitPowers[i];
			}
		}
		return null;
	}
	#endregion

	#region REGISTER OUTFIT
	/// <summary>
	/// Clears the previous outfit and checks each slot's item name, with "_Upgrade1" appended for
	/// Headgear. Unpurchased or unknown items are skipped. Same-type powers add up: MagnetTimer
	/// pieces of 10 and 15 give 25.
	/// </summary>
	public void RegisterOutfit(Dictionary<string, string> lOutfit)
	{
		this.m_CurrentPowers.Clear();

		OutfitPower lPower = null;
		foreach(KeyValuePair<string, string> pair in lOutfit)
		{
			string lName = pair.Value;
			if(pair.Key == "Headgear")
				lName += "_Upgrade1";

			if(SingletonMonoBehaviour<User>.Instance.CheckPurchase(lName))
			{
				lPower = GetPower(lName);
				if(lPower != null)
				{
					if(!this.m_CurrentPowers.ContainsKey(lPower.m_PowerType))
					{
						OutfitPower lCopy = new OutfitPower(lPower);
						this.m_CurrentPowers.Add(lCopy.m_PowerType, lCopy);
					}else
					{
						this.m_CurrentPowers[lPower.m_PowerType].m_Value += lPower.m_Value;
					}
				}
			}
		}
	}
	#endregion

	/// <summary>
	/// CoinMultiplier and ScoreMultiplier share ScoreMultiplierTimer. The stored percentage becomes
	/// a multiplier, so 25 gives 1.25, and no matching power gives 1.
	/// </summary>
	public float PickupPower(ePickups lPickup)
	{
		eOutfitPower lPower = eOutfitPower.None;
		switch (lPickup)
		{
			case ePickups.Magnet: lPower = eOutfitPower.MagnetTimer; break;
			case ePickups.DoubleJump:	lPower = eOutfitPower.DoubleJumpTimer; break;
			case ePickups.ScoreMultiplier: lPower = eOutfitPower.ScoreMultiplierTimer; break;
			case ePickups.CoinMultiplier: lPower = eOutfitPower.ScoreMultiplierTimer; break;
			case ePickups.Rocket:	lPower = eOutfitPower.WingSuitTimer; break;
			case ePickups.Skateboard: lPower = eOutfitPower.SkateboardTimer; break;
			default:	break;
		}

		// Unmapped pickups stay at eOutfitPower.None and fall through to 1.
		if(lPower != eOutfitPower.None && this.m_CurrentPowers.ContainsKey(lPower))
			return (this.m_CurrentPowers[lPower].m_Value * 0.01f) + 1.0f;

		return 1.0f;
	}

	public float ManualPower()
	{
		if(this.m_CurrentPowers.ContainsKey(eOutfitPower.ManualTimer))
			return (this.m_CurrentPowers[eOutfitPower.ManualTimer].m_Value * 0.01f) + 1.0f;

		return 1.0f;
	}

	public void DistancePower()
	{
		if(this.m_CurrentPowers.ContainsKey(eOutfitPower.PointsDistance))
		{
			m_HUDEndlessPage.SpawnSubScore(this.m_CurrentPowers[eOutfitPower.PointsDistance].m_Value);
		}
	}

	public void DuckJumpPower()
	{
		if(this.m_CurrentPowers.ContainsKey(eOutfitPower.PointsDuckJump))
			m_HUDEndlessPage.SpawnSubScore(this.m_CurrentPowers[eOutfitPower.PointsDuckJump].m_Value);
	}

	/// <summary>
	/// Converts the percentage into a reducing factor: 20 gives 0.8.
	/// </summary>
	public float ScyllaPower()
	{
		if(this.m_CurrentPowers.ContainsKey(eOutfitPower.ScyllaTimer))
			return 1.0f - (this.m_CurrentPowers[eOutfitPower.ScyllaTimer].m_Value * 0.01f);

		return 1.0f;
	}

	/// <summary>
	/// Uses the same reducing factor as ScyllaPower: a value of 30 gives 0.7.
	/// </summary>
	public float SkateboardCooldownPower()
	{
		if(this.m_CurrentPowers.ContainsKey(eOutfitPower.SkateboardCooldownTimer))
			return 1.0f - (this.m_CurrentPowers[eOutfitPower.SkateboardCooldownTimer].m_Value * 0.01f);
		
		return 1.0f;
	}

	public SkateboardPower GetSkateboardPower(string lName)
	{
		if(!string.IsNullOrEmpty(lName))
		{
			for(int i = 0 ; i < this.m_SkateboardPowers.Count ; i++)
			{
				if(this.m_SkateboardPowers[i].m_Name == lName)
					return this.m_SkateboardPowers[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Checks the store items "{name}_Upgrade0" through "_Upgrade2". An item counts when purchased
	/// or when it has no costs. Each counted upgrade must have a distinct power type, because
	/// Dictionary.Add throws on a duplicate key. Returns true only when two or more powers were
	/// registered.
	/// </summary>
	public bool RegisterSkateboard(string lName)
	{
		m_CurrentSkateboardPower.Clear();

		string lId = string.Empty;
		SkateboardPower lPower = null;
		int lPowerCount = 0;
		for(int i = 0 ; i < 3 ; i++)
		{
			lId = string.Format("{0}_Upgrade{1}", lName, i.ToString());

			SelnoRelClient.Store.Core.StoreItem lItem = SingletonMonoBehaviour<StoreManager>.Instance.FindItemName("Skateboard", lId);	
			if(lItem != null)
			{
				if(SingletonMonoBehaviour<User>.Instance.CheckPurchase(lItem.ItemId) || lItem.Costs.Length == 0)
				{
					lPower = GetSkateboardPower(lId);
					if(lPower != null)
					{
						lPowerCount++;
						// Stores the inspector template itself rather than a copy, unlike
						// RegisterOutfit.
						m_CurrentSkateboardPower.Add(lPower.m_PowerType, lPower);
					}
				}
			}
		}

		if(lPowerCount > 1)
			return true;

		return false;
	}

	public GameObject SkateboardTrail()
	{
		if(this.m_CurrentSkateboardPower.ContainsKey(eSkateboardPower.TrailEffect))
		{
			return this.m_CurrentSkateboardPower[eSkateboardPower.TrailEffect].m_Particles;
		}

		return null;
	}

	public bool SkateboardPowerActive(eSkateboardPower lType)
	{
		return this.m_CurrentSkateboardPower.ContainsKey(lType);
	}

	public int SkateboardPowerValue(eSkateboardPower lType)
	{
		// Gives 0 when the skateboard has no power of that type.
		if(this.m_CurrentSkateboardPower.Count > 0 && this.m_CurrentSkateboardPower.ContainsKey(lType))
			return this.m_CurrentSkateboardPower[lType].m_Value;

		return	0;
	}
}
