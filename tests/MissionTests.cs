/*
 * Checks mission dealing, counting, completion toasts and saving through the mission manager.
 * Start can replace the mission pool with JSON definitions such as kJump, loads the main menu and
 * runs three frames. It returns the data folder so a later Start can restart on it. Active reads
 * the manager's non-public active group by reflection. Counters maps each active mission's name to
 * its counter, so whole sets can be compared in one assertion.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class MissionTests
{
	/// <summary>
	/// Each constant is one pool entry: a name, an objective type and a target list. Only kRoll
	/// sets a one-session length.
	/// </summary>
	const string kJump = "{\"m_Name\": \"Jump\", \"m_ObjectiveType\": \"k_jump\", \"m_ScalingTarget\": [5]}";
	const string kRoll = "{\"m_Name\": \"Roll\", \"m_ObjectiveType\": \"k_roll\", \"m_MissionLength\": \"k_oneSession\", \"m_ScalingTarget\": [5]}";
	const string kSameLane = "{\"m_Name\": \"SameLane\", \"m_ObjectiveType\": \"k_runInSameLane\", \"m_ScalingTarget\": [10]}";
	const string kBoards = "{\"m_Name\": \"Boards\", \"m_ObjectiveType\": \"k_useSkateboards\", \"m_ScalingTarget\": [3]}";
	const string kNoCrash = "{\"m_Name\": \"NoCrash\", \"m_ObjectiveType\": \"k_skateboardNoCrash\", \"m_ScalingTarget\": [5]}";
	const string kTrip = "{\"m_Name\": \"Trip\", \"m_ObjectiveType\": \"k_tripOver\", \"m_ScalingTarget\": [5]}";

	static MissionManager Missions { get { return MissionManager.Instance; } }

	/// <summary>
	/// The game started on this data (a new folder for null) with this pool set in the inspector, if any, up to the
	/// frame after the start-up steps load the missions and the awards that count them.
	/// </summary>
	static string Start(string pData, params string[] pPool)
	{
		string lData = TestHost.Start(pData);
		EngineHost.LoadView("Main");
		if (pPool.Length > 0)
		{
			EngineHost.SetField("MissionManager", "MissionManager", "m_MissionPool", "[" + string.Join(",", pPool) + "]");
		}
		EngineHost.RunFrames(3);
		return lData;
	}

	static Mission[] Active()
	{
		FieldInfo lGroup = typeof(MissionManager).GetField("m_ActiveGroup", BindingFlags.Instance | BindingFlags.NonPublic);
		return ((MissionGroup)lGroup.GetValue(Missions)).Missions;
	}

	/// <summary>
	/// Single throws unless exactly one active mission has this name.
	/// </summary>
	static Mission Active(string pName) { return Active().Single(m => m.m_Name == pName); }

	static Dictionary<string, float> Counters() { return Active().ToDictionary(m => m.m_Name, m => m.CurrentCounter); }

	static bool ToastShown() { return UI.Instance.GetPanel("Toast").gameObject.activeSelf; }

	[Fact]
	public void AStartDealsThreeMissionsThatARestartBringsBackWithTheirCounters()
	{
		// The default pool deals three distinct missions, each counter at zero.
		Start(null);
		Assert.Equal(3, EngineHost.Log.Count(l => l.StartsWith("Log: [MissionManager] Dealt ")));
		Assert.Equal(3, Active().Select(m => m.m_Name).Distinct().Count());
		Assert.All(Active(), m => Assert.Equal(0f, m.CurrentCounter));

		string lData = Start(null, kJump, kRoll, kSameLane);
		Missions.IncrementMissionScore(Mission.EObjectiveType.k_jump, 2);
		Missions.IncrementMissionScore(Mission.EObjectiveType.k_roll, 1);
		Missions.StartTimedMission(Mission.EObjectiveType.k_runInSameLane);
		// Three frames of 0.125 s while the timer runs give 0.375. The two frames after the stop
		// add nothing.
		EngineHost.RunFrames(3, 0.125f);
		Missions.StopTimedMission(Mission.EObjectiveType.k_runInSameLane);
		EngineHost.RunFrames(2, 0.125f);
		Dictionary<string, float> lBefore = Counters();
		Assert.Equal(new Dictionary<string, float> { { "Jump", 2f }, { "Roll", 1f }, { "SameLane", 0.375f } }, lBefore);

		// Restarting with a fourth pool entry keeps the saved three missions and their counters,
		// and logs no deal.
		Start(lData, kJump, kRoll, kSameLane, kBoards);
		Assert.Equal(lBefore, Counters());
		Assert.DoesNotContain(EngineHost.Log, l => l.Contains("Dealt"));
		Assert.Contains("Log: [MissionManager] SameLane: Stay in the same lane for 10 seconds 0.375/10", EngineHost.Log);
	}

	[Fact]
	public void ReachingTheTargetToastsOnceAndCountsTheMissionEvenAfterARestart()
	{
		string lData = Start(null, kBoards, kJump, kRoll);
		for (int i = 0; i < 3; i++)
		{
			Missions.IncrementMissionScore(Mission.EObjectiveType.k_useSkateboards, 1);
		}
		EngineHost.RunFrames(1);
		string lScreen = EngineHost.ScreenText();
		// Line endings are normalised to \n before matching the screen text.
		Assert.Contains("== panel Toast ==\n  | Use 3 skateboards\n  | 3/3", lScreen.Replace("\r", ""));
		Assert.Equal(1, Missions.GetTotalCompleteMissions());

		// Then the toast of the award for a first mission complete.
		EngineHost.RunFrames(4, 1f);
		Assert.Contains("== panel Toast ==\n  | Mission Master", EngineHost.ScreenText().Replace("\r", ""));
		EngineHost.RunFrames(4, 1f);
		Assert.False(ToastShown());
		// Once the mission is complete and its toasts are gone, another increment shows no toast.
		Missions.IncrementMissionScore(Mission.EObjectiveType.k_useSkateboards, 1);
		EngineHost.RunFrames(1);
		Assert.False(ToastShown());

		// After a restart the counter stays at its target of 3 and the complete count stays at 1.
		Start(lData, kBoards, kJump, kRoll);
		Missions.IncrementMissionScore(Mission.EObjectiveType.k_useSkateboards, 1);
		EngineHost.RunFrames(1);
		Assert.False(ToastShown());
		Assert.Equal(1, Missions.GetTotalCompleteMissions());
		Assert.Equal(3f, Active("Boards").CurrentCounter);
	}

	[Fact]
	public void AForcedCompletionToastsTheMission()
	{
		Start(null, kBoards, kJump, kRoll);
		Active("Boards").ForceComplete();
		EngineHost.RunFrames(1);
		Assert.Contains("== panel Toast ==\n  | Use 3 skateboards\n  | 3/3", EngineHost.ScreenText().Replace("\r", ""));
	}

	[Fact]
	public void TheBoardFlagCountsOnlyForNoCrashMissionsAndOnlyOnceStarted()
	{
		Start(null, kJump, kNoCrash, kRoll);
		// Before StartSkateboard, no-crash increments are ignored.
		Missions.IncrementMissionScore(Mission.EObjectiveType.k_skateboardNoCrash, 1);
		Assert.Equal(0f, Active("NoCrash").CurrentCounter);

		Missions.StartSkateboard();
		// Thirty frames on a board must not count as jumps.
		EngineHost.RunFrames(30);
		Assert.Equal(0f, Active("Jump").CurrentCounter);
		Missions.IncrementMissionScore(Mission.EObjectiveType.k_skateboardNoCrash, 1);
		Assert.Equal(1f, Active("NoCrash").CurrentCounter);
	}

	[Fact]
	public void ARunBeginningResetsOneRunMissionsAndReplacesCompletedOnesFromThePoolTheyGoBackTo()
	{
		// A pool of three: all are dealt, so the completed one is dealt again, reset.
		string lData = Start(null, kJump, kNoCrash, kRoll);
		Missions.IncrementMissionScore(Mission.EObjectiveType.k_roll, 2);
		Missions.IncrementMissionScore(Mission.EObjectiveType.k_jump, 5);
		Missions.StartSkateboard();
		Missions.IncrementMissionScore(Mission.EObjectiveType.k_skateboardNoCrash, 1);

		// Entering Endless begins a run. Roll, a one-session mission, resets to 0, and the
		// completed Jump is dealt again at 0, while NoCrash keeps its 1.
		GameController.Instance.state = GameController.State.Endless;
		Assert.Equal(new Dictionary<string, float> { { "Jump", 0f }, { "NoCrash", 1f }, { "Roll", 0f } }, Counters());

		// With Trip added to the pool, the restart still keeps the saved three missions and their
		// counters.
		Start(lData, kJump, kNoCrash, kRoll, kTrip);
		Assert.Equal(new Dictionary<string, float> { { "Jump", 0f }, { "NoCrash", 1f }, { "Roll", 0f } }, Counters());
	}
}
