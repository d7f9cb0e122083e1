using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The missions. The pool holds the mission definitions; the active group of three is dealt from it and saved
/// in a User setting, so that it comes back with its progress at the next start. A mission in the group is out of
/// the pool, and goes back when it leaves the group. The player controller's calls reach the active missions;
/// a mission completed by one is counted, and when a run begins it leaves its slot for a new one from the pool.
/// </summary>
public class MissionManager : SingletonMonoBehaviour<MissionManager>
{
	private const string kActiveGroupsSetting = "ActiveMissionGroups";
	private const string kCompleteMissionsSetting = "TotalCompleteMissions";

	[Tooltip("The mission definitions the active missions are dealt from")]
	public List<Mission> m_MissionPool = new List<Mission>();

	private MissionGroup m_ActiveGroup;

	void Start()
	{
		GameController.Instance.OnDidBeginState += OnDidBeginState;
	}

	void Update()
	{
		if (m_ActiveGroup != null)
		{
			Call(m => true, m => m.UpdateTimedMission());
		}
	}

	/// <summary>
	/// The start-up step: loads the missions.
	/// </summary>
	public IEnumerator LoadMissions()
	{
		GetFromServer();
		yield break;
	}

	/// <summary>
	/// Loads the missions if they are not loaded yet: the saved group comes back, and missions from the pool fill
	/// what it lacks (everything on a first start).
	/// </summary>
	public void GetFromServer()
	{
		if (m_ActiveGroup != null)
		{
			return;
		}
		string lSaved;
		m_ActiveGroup = new MissionGroup();
		if (User.Instance.GetSetting(kActiveGroupsSetting, out lSaved))
		{
			m_ActiveGroup.FromJSON(lSaved);
		}
		m_ActiveGroup.PopulateNulls();
		SaveActiveMissionGroups();
		foreach (Mission lMission in m_ActiveGroup.Missions)
		{
			Debug.Log("[MissionManager] " + lMission.m_Name + ": " + lMission.GetMissionText() + " " + lMission.CurrentCounter + "/" + lMission.GetScaledTarget());
		}
	}

	public Mission GetMissionFromPool(string pName)
	{
		Mission lMission = m_MissionPool.Find(m => m.m_Name == pName);
		m_MissionPool.Remove(lMission);
		return lMission;
	}

	public Mission PopRandomPooledMission()
	{
		Mission lMission = m_MissionPool[UnityEngine.Random.Range(0, m_MissionPool.Count)];
		m_MissionPool.Remove(lMission);
		Debug.Log("[MissionManager] Dealt " + lMission.m_Name + " from the pool");
		return lMission;
	}

	public void SaveActiveMissionGroups()
	{
		JSONBuilder lJson = new JSONBuilder();
		m_ActiveGroup.ToJSON(lJson);
		User.Instance.SetSetting(kActiveGroupsSetting, lJson.ToString());
	}

	public int GetTotalCompleteMissions()
	{
		int lTotal;
		User.Instance.GetSetting(kCompleteMissionsSetting, out lTotal);
		return lTotal;
	}

	public void IncrementMissionScore(Mission.EObjectiveType pType, int pInc)
	{
		Call(m => m.m_ObjectiveType == pType, m => m.IncrementMissionScore(pInc));
	}

	/// <summary>
	/// A pickup of that kind: it counts only for the missions for one kind of pickup, which hold the kind.
	/// </summary>
	public void UsedPickup(ePickups pType, int pInc)
	{
		Call(m => m.m_ObjectiveType == Mission.EObjectiveType.k_collectSpeficicPickup, m => m.UsedPickup(pType, pInc));
	}

	public void SetGrindCombo(int pCombo)
	{
		Call(m => m.m_ObjectiveType == Mission.EObjectiveType.k_grindCombo, m => m.SetGrindComboMax(pCombo));
	}

	public void StartTimedMission(Mission.EObjectiveType pType)
	{
		Call(m => m.m_ObjectiveType == pType, m => m.StartTimedMission());
	}

	public void StopTimedMission(Mission.EObjectiveType pType)
	{
		Call(m => m.m_ObjectiveType == pType, m => m.StopTimedMission());
	}

	public void ResetTimedMission(Mission.EObjectiveType pType)
	{
		Call(m => m.m_ObjectiveType == pType, m => m.ResetTimedMission());
	}

	/// <summary>
	/// The board's flag counts only for the no-crash missions; any other would take it for a running timer.
	/// </summary>
	public void StartSkateboard()
	{
		Call(m => m.m_ObjectiveType == Mission.EObjectiveType.k_skateboardNoCrash, m => m.StartSkateboard());
	}

	public void CancelSkateboard()
	{
		Call(m => m.m_ObjectiveType == Mission.EObjectiveType.k_skateboardNoCrash, m => m.CancelSkateboard());
	}

	public void ToastCurrentProgress()
	{
		Call(m => true, m => m.PushToast());
	}

	/// <summary>
	/// Makes the call on each active mission that it is for. A mission it completes is counted and saved again,
	/// now that it has latched its completion, and the awards see the new count.
	/// </summary>
	private void Call(Predicate<Mission> pFor, Action<Mission> pCall)
	{
		foreach (Mission lMission in m_ActiveGroup.Missions)
		{
			if (!pFor(lMission))
			{
				continue;
			}
			bool lWasComplete = lMission.IsComplete();
			pCall(lMission);
			if (!lWasComplete && lMission.IsComplete())
			{
				User.Instance.IncrementSetting(kCompleteMissionsSetting, 1);
				SaveActiveMissionGroups();
				AwardManager.Instance.OnMissionComplete();
			}
		}
	}

	/// <summary>
	/// When a run begins, the completed missions go back to the pool and make room for new ones from it (the same one
	/// may be dealt again, reset), and the one-run missions start again.
	/// </summary>
	private void OnDidBeginState(GameController.State pOldState, GameController.State pNewState)
	{
		if (pNewState != GameController.State.Endless)
		{
			return;
		}
		Mission[] lMissions = m_ActiveGroup.Missions;
		List<Mission> lCompleted = new List<Mission>();
		for (int i = 0; i < lMissions.Length; i++)
		{
			if (lMissions[i].IsComplete())
			{
				lCompleted.Add(lMissions[i]);
				lMissions[i] = null;
			}
		}
		m_MissionPool.AddRange(lCompleted);
		m_ActiveGroup.PopulateNulls();
		m_ActiveGroup.ResetSessionProgress();
		SaveActiveMissionGroups();
	}
}
