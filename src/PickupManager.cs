using System.Collections.Generic;
using AssetLookup;
using UnityEngine;

/// <summary>
/// Runs the pickups. OnPickup starts the handler of a timed pickup, calling PickupCallback_&lt;type&gt;(true) on the
/// runner, and PickupCallback_&lt;type&gt;(false) when its time is spent or it is ended; a pickup of no duration
/// calls PickupCollect_&lt;type&gt;() at once. The runner needs no receiver for a type it does not handle. Coins are
/// counted here, on UI; the other pickups that an object on the track gives count for the pickup missions.
/// </summary>
public class PickupManager : SingletonMonoBehaviour<PickupManager>
{
	/// <summary>
	/// A timed pickup while it runs.
	/// </summary>
	public class PickupHandler
	{
		internal Pickup m_Pickup;

		internal bool m_Paused;

		internal float m_StartTime;

		public PickupBase ParentObject { get; internal set; }

		public float Duration { get; internal set; }

		/// <summary>
		/// Seconds left; it counts down each frame unless the handler is paused.
		/// </summary>
		public float TimeLeft { get; internal set; }

		public ePickups Type
		{
			get { return m_Pickup.m_Type; }
		}

		public void ExtraTime(float pTime)
		{
			TimeLeft += pTime;
		}

		public void AddTime(float pTime)
		{
			ExtraTime(pTime);
		}

		/// <summary>
		/// Spends the time left, so the pickup ends on the next frame unless it is ended before.
		/// </summary>
		public void StopCooldown()
		{
			TimeLeft = 0f;
		}
	}

	public List<Pickup> m_Pickups = new List<Pickup>();

	[Tooltip("While a magnet runs, the coins this near the runner are collected")]
	public float m_MagnetRange = 7f;

	private readonly List<PickupHandler> m_Active = new List<PickupHandler>();

	/// <summary>
	/// A handler is active from before the runner's start callback until before its end callback, which read these.
	/// </summary>
	public bool Skateboard { get { return GetActivePickupHandler(ePickups.Skateboard) != null; } }

	public bool DoubleJump { get { return GetActivePickupHandler(ePickups.DoubleJump) != null; } }

	public bool Invincibility { get { return GetActivePickupHandler(ePickups.Invincibility) != null; } }

	public Pickup FindPickupFromTag(string pTag)
	{
		return m_Pickups.Find(p => p.m_Tag == pTag);
	}

	public ParticleSystem GetPickupLoopingEffect(string pTag)
	{
		return FindPickupFromTag(pTag).m_LoopingEffect;
	}

	public float GetUpgradedDuration(Pickup pPickup)
	{
		return pPickup.m_Duration * OutfitPowerManager.Instance.PickupPower(pPickup.m_Type);
	}

	public PickupHandler GetActivePickupHandler(ePickups pType)
	{
		return m_Active.Find(h => h.Type == pType);
	}

	/// <summary>
	/// Picks up what the tag names, started by pObject (null when the game gives it). A timed pickup already
	/// running starts its time again.
	/// </summary>
	public PickupHandler OnPickup(PickupBase pObject, string pTag, bool pFromTrack = true)
	{
		Pickup lPickup = FindPickupFromTag(pTag);
		if (lPickup == null)
		{
			Debug.LogError("[PickupManager] No pickup tagged " + pTag);
			return null;
		}
		if (lPickup.m_Type == ePickups.Coin)
		{
			CollectCoin();
			return null;
		}
		if (pObject != null)
		{
			UI.Instance.PickupCounter++;
			MissionManager.Instance.IncrementMissionScore(Mission.EObjectiveType.k_collectPickups, 1);
			MissionManager.Instance.UsedPickup(lPickup.m_Type, 1);
		}
		if (lPickup.m_Duration <= 0f)
		{
			Debug.Log("[PickupManager] " + lPickup.m_Type + " collected");
			Runner("PickupCollect_" + lPickup.m_Type, null);
			return null;
		}
		PickupHandler lHandler = GetActivePickupHandler(lPickup.m_Type);
		bool lNew = lHandler == null;
		if (lNew)
		{
			lHandler = new PickupHandler() { m_Pickup = lPickup, m_StartTime = Time.time };
			m_Active.Add(lHandler);
		}
		lHandler.ParentObject = pObject;
		lHandler.Duration = lHandler.TimeLeft = GetUpgradedDuration(lPickup);
		Debug.Log("[PickupManager] " + lPickup.m_Type + " for " + lHandler.Duration.ToString("0.0") + "s");
		if (lNew)
		{
			Runner("PickupCallback_" + lPickup.m_Type, true);
		}
		return lHandler;
	}

	public void PausePickups(bool pPause)
	{
		foreach (PickupHandler lHandler in m_Active)
		{
			lHandler.m_Paused = pPause;
		}
	}

	public void PausePickup(ePickups pType, bool pPause)
	{
		PickupHandler lHandler = GetActivePickupHandler(pType);
		if (lHandler != null)
		{
			lHandler.m_Paused = pPause;
		}
	}

	/// <summary>
	/// Ends the pickup of that type now; pCallback says whether the runner is told.
	/// </summary>
	public void EndPickup(ePickups pType, bool pCallback)
	{
		PickupHandler lHandler = GetActivePickupHandler(pType);
		if (lHandler != null)
		{
			End(lHandler, pCallback);
		}
	}

	public void ClearPickups()
	{
		foreach (PickupHandler lHandler in m_Active.ToArray())
		{
			End(lHandler, true);
		}
	}

	void Update()
	{
		foreach (PickupHandler lHandler in m_Active.ToArray())
		{
			if (lHandler.m_Paused)
			{
				continue;
			}
			lHandler.TimeLeft -= Time.deltaTime;
			if (lHandler.TimeLeft <= 0f)
			{
				End(lHandler, true);
			}
		}
		if (Magnet && HugoController.Instance.GameRunning)
		{
			// The coins are on layer 16.
			foreach (RaycastHit lHit in Physics.SphereCastAll(HugoController.Instance.m_HugoTransform.position, m_MagnetRange, Vector3.forward, 0f, 65536))
			{
				lHit.collider.SendMessage("OnTriggerEnter", null, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	private bool Magnet
	{
		get { return GetActivePickupHandler(ePickups.Magnet) != null; }
	}

	/// <summary>
	/// A coin counts 1, or 2 while a coin multiplier runs; it also counts as a boost coin during a boost and as a
	/// magnet coin while a magnet runs.
	/// </summary>
	private void CollectCoin()
	{
		UI lUI = UI.Instance;
		int lCoins = GetActivePickupHandler(ePickups.CoinMultiplier) != null ? 2 : 1;
		lUI.m_Coins += lCoins;
		if (HugoController.Instance.BoostState != HugoController.eBoostState.None)
		{
			lUI.BoostCoins += lCoins;
		}
		MissionManager.Instance.IncrementMissionScore(Mission.EObjectiveType.k_collectCoins, lCoins);
		if (Magnet)
		{
			lUI.MagnetCoins += lCoins;
			MissionManager.Instance.IncrementMissionScore(Mission.EObjectiveType.k_coinMagnet, lCoins);
		}
		lUI.UpdateValues();
	}

	private void End(PickupHandler pHandler, bool pCallback)
	{
		if (!m_Active.Remove(pHandler))
		{
			return;
		}
		Debug.Log("[PickupManager] " + pHandler.Type + " ended after " + (Time.time - pHandler.m_StartTime).ToString("0.0") + "s");
		if (pCallback)
		{
			Runner("PickupCallback_" + pHandler.Type, false);
		}
	}

	private void Runner(string pMessage, object pValue)
	{
		HugoController lRunner = HugoController.Instance;
		if (lRunner != null)
		{
			lRunner.SendMessage(pMessage, pValue, SendMessageOptions.DontRequireReceiver);
		}
	}
}
