/*
 * Drives the game from its loading view into a run on chosen track pieces and checks what the
 * runner, HUD and game state do as it meets obstacles. Play writes the piece list into the endless
 * controller, waits out the load and clicks Play. The tests then move the runner forward with
 * RunTo, steer it with Swipe, and read panels, labels, runner state and log lines. Because RunTo
 * stops when the runner leaves the Running state, a crash ends the wait early and the test carries
 * on from there.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class RunTests
{
	static HugoController Runner { get { return HugoController.Instance; } }

	/// <summary>
	/// World z of the runner's transform root; RunTo and the assertions measure progress along the
	/// track with it.
	/// </summary>
	static float Z { get { return Runner.m_HugoTransformRoot.position.z; } }

	/// <summary>
	/// The game up to the main menu with these pieces, then Play; the tutorial only if asked for.
	/// </summary>
	static void Play(string pPieces, bool pTutorial = false)
	{
		TestHost.Start();
		EngineHost.LoadView("Main");
		// The piece list is a JSON array of resource paths, set after the view loads and before
		// any frame runs.
		EngineHost.SetField("GameController", "EndlessController", "m_Pieces", pPieces);
		// 180 frames leaves room beyond the 131 frames StartTests needs to reach the main menu.
		EngineHost.RunFrames(180);
		if (!pTutorial)
		{
			// Set after the menu is up and before Play, so the run starts without the tutorial.
			GameController.Instance.tutorialComplete = true;
		}
		// Click returns whether the button was found and pressed, so a missing button fails the
		// test here.
		Assert.True(EngineHost.Click("ManagedButton Play"));
	}

	static void Swipe(float pX, float pY)
	{
		// Screen.width / 2 and Screen.height / 2 are integer divisions, so the centre is a whole
		// pixel.
		Vector2 lCentre = new Vector2(Screen.width / 2, Screen.height / 2);
		// The swipe length is 20% of screen height per unit; at a height of 1080, Swipe(-1, 0)
		// drags 216 px to the left.
		EngineHost.Swipe(lCentre, lCentre + new Vector2(pX, pY) * (Screen.height * 0.2f), 4);
	}

	/// <summary>
	/// Runs frames until the runner reaches z (or, for a run that stops, until the frames run out).
	/// </summary>
	static void RunTo(float pZ)
	{
		// Ends at z pZ, at 2000 frames, or as soon as the state is not Running, so after a death
		// it returns at once.
		for (int i = 0; i < 2000 && Z < pZ && Runner.HugoState == HugoController.eState.Running; i++)
		{
			EngineHost.RunFrames(1);
		}
	}

	/// <summary>
	/// Reads the panel's own activeSelf flag, not whether its parents are active.
	/// </summary>
	static bool Shown(string pPanel) { return UI.Instance.GetPanel(pPanel).gameObject.activeSelf; }

	/// <summary>
	/// Counts log lines containing the text; tests use it to prove an event happened exactly once.
	/// </summary>
	static int Count(string pLog) { return EngineHost.Log.Count(l => l.Contains(pLog)); }

	[Fact]
	public void PlayRunsTheTutorialOnTheBoardThenScoresTheDistance()
	{
		Play("[\"Track/Block\"]", true);
		EngineHost.RunFrames(1);
		Assert.Equal(GameController.State.Endless, GameController.Instance.state);
		Assert.Equal(HugoController.eAnimationPrefix.Board, Runner.AnimationPrefix);
		Assert.True(Shown("HUDEndless"));
		// The up swipe at z 30 is the jump the tutorial asks for.
		RunTo(30f);
		Swipe(0f, 1f);
		RunTo(65f);
		// The score stays 0 while the tutorial prompt is still shown.
		Assert.Equal(0, UI.Instance.m_Score);
		Assert.Equal("Swipe up to jump!", UI.Instance.GetLabel("ManagedLabel Tutorial").text);
		RunTo(100f);
		Assert.Equal("Well done! Now keep running.", UI.Instance.GetLabel("ManagedLabel Tutorial").text);
		Assert.Contains("_V_CW_Fog_Density_GLOBAL 0.035", EngineHost.ScreenText());
		Assert.True(GameController.Instance.tutorialComplete);
		// By z 100 the tutorial is done and the score is between 25 and 31, and the score label
		// matches it.
		Assert.InRange(UI.Instance.m_Score, 25, 31);
		Assert.Equal(UI.Instance.m_Score.ToString(), UI.Instance.GetLabel("ManagedLabel Score").text);
	}

	[Fact]
	public void TheTutorialsLowBlockFlashesAndPutsTheRunnerBack()
	{
		Play("[\"Track/Block\"]", true);
		RunTo(38f);
		bool lFlashed = false;
		// Samples Flash each frame, because it may be up only briefly; the loop ends once z falls
		// below 10, when the runner is put back.
		for (int i = 0; i < 10 && Z > 10f; i++)
		{
			EngineHost.RunFrames(1);
			lFlashed |= Shown("Flash");
		}
		Assert.True(lFlashed);
		Assert.InRange(Z, 5f, 6f);
		Assert.Equal(HugoController.eState.Running, Runner.HugoState);
		Assert.Equal(HugoController.eAnimationPrefix.Board, Runner.AnimationPrefix);
		EngineHost.RunFrames(30);
		Assert.False(Shown("Flash"));
	}

	[Fact]
	public void ALaneChangePassesTheBlockAndASecondBouncesOffTheWall()
	{
		Play("[\"Track/Block\"]");
		RunTo(20f);
		Swipe(-1f, 0f);
		RunTo(40f);
		// Compared to 2 decimal places; one left swipe moves the runner to lane x = -3.
		Assert.Equal(-3f, Runner.m_HugoTransformRoot.position.x, 2);
		Assert.Equal(1, Count("Triggering sound: prefix: Board"));
		Assert.Equal(HugoController.eAnimationPrefix.Board, Runner.AnimationPrefix);
		Swipe(-1f, 0f);
		bool lBounced = false;
		// Each frame checks that the runner never passes x = -4 while the bounce animation plays.
		for (int i = 0; i < 30; i++)
		{
			EngineHost.RunFrames(1);
			lBounced |= Runner.m_HugoAnimationManager.CurrentAnimation == "Board_BounceL";
			Assert.True(Runner.m_HugoTransformRoot.position.x > -4f);
		}
		Assert.True(lBounced);
		Assert.Equal(-3f, Runner.m_HugoTransformRoot.position.x, 2);
		Assert.True(Scylla.Instance.BossFollowPlayer);
	}

	[Fact]
	public void ABlockCostsTheBoardThenEndsTheRunOnFoot()
	{
		Play("[\"Track/Block\"]");
		// The first block is near z 30; the 3 extra frames let the hit register.
		RunTo(29.5f);
		EngineHost.RunFrames(3);
		Assert.True(Shown("Crack"));
		Assert.Equal(HugoController.eAnimationPrefix.OnFoot, Runner.AnimationPrefix);
		Assert.False(PickupManager.Instance.Skateboard);
		// On foot, the second block near z 90 is fatal.
		RunTo(89.5f);
		Assert.Equal(HugoController.eState.Damaged, Runner.HugoState);
		Assert.True(Shown("FlashDeath"));
		EngineHost.RunFrames(3);
		Assert.True(Shown("SaveMe"));
		Assert.False(Shown("HUDEndless"));
		Assert.Equal(1, Count("[GameController] Death"));
	}

	[Fact]
	public void SaveMeRunsOnPastTheBlockAndSkippingItEndsTheRun()
	{
		Play("[\"Track/Block\"]");
		RunTo(29.5f);
		// Returns straight away if the first block already stopped the run.
		RunTo(89.5f);
		EngineHost.RunFrames(3);
		Assert.True(EngineHost.Click("ManagedButton SaveMe"));
		RunTo(100f);
		Assert.Equal(HugoController.eState.Running, Runner.HugoState);
		Assert.True(Shown("HUDEndless"));
		// After the save the run goes on until a later hit; the score is then above 100.
		RunTo(150f);
		EngineHost.RunFrames(3);
		int lScore = UI.Instance.m_Score;
		Assert.True(lScore > 100);
		Assert.True(EngineHost.Click("ManagedButton SaveMeSkip"));
		Assert.Equal(1, Count("State Endless -> Result"));
		Assert.True(Shown("Result"));
		Assert.True(EngineHost.Click("ManagedButton ResultExit"));
		Assert.Equal(1, Count("State Result -> MainMenu"));
		Assert.True(Shown("MainMenu"));
		// The score stays on the main menu and only resets when the next run starts.
		Assert.Equal(lScore, UI.Instance.m_Score);
		Assert.True(EngineHost.Click("ManagedButton Play"));
		Assert.Equal(0, UI.Instance.m_Score);
		Assert.InRange(Z, 0f, 0.5f);
	}

	[Fact]
	public void SaveMeRunsOutToTheEndOfTheRun()
	{
		Play("[\"Track/Block\"]");
		RunTo(29.5f);
		RunTo(89.5f);
		EngineHost.RunFrames(3);
		// Restarts the SaveMe countdown; the panel is still up 280 frames later, and the game is
		// in Result 30 frames after that.
		SaveMeScreen.Instance.ResetTime();
		EngineHost.RunFrames(280);
		Assert.True(Shown("SaveMe"));
		EngineHost.RunFrames(30);
		Assert.Equal(GameController.State.Result, GameController.Instance.state);
	}

	[Fact]
	public void AJumpClearsTheLowWallAndADuckPassesUnderTheBarrierWhileACrashIsNoLeap()
	{
		Play("[\"Track/Jump\", \"Track/Duck\"]");
		RunTo(22f);
		Swipe(0f, 1f);
		RunTo(45f);
		// A cleared low wall logs the LookBeforeYouLeap progress once.
		Assert.Equal(1, Count("ReportProgress LookBeforeYouLeap"));
		Assert.False(Shown("Crack"));
		Assert.Equal(HugoController.eAnimationPrefix.Board, Runner.AnimationPrefix);
		RunTo(86f);
		Swipe(0f, -1f);
		RunTo(100f);
		Assert.Equal(1, Count("ReportProgress WatchYourHead"));
		Assert.Equal(HugoController.eAnimationPrefix.Board, Runner.AnimationPrefix);
		// With no input the runner crashes into the next obstacle and loses the board, but the
		// jump count and the progress count stay at 1.
		RunTo(155f);
		Assert.False(PickupManager.Instance.Skateboard);
		Assert.Equal(1, Count("ReportProgress LookBeforeYouLeap"));
		int lJumps;
		User.Instance.GetSetting("Stat_JumpObsticle", out lJumps);
		Assert.Equal(1, lJumps);
	}

	[Fact]
	public void TheBoardGrindsTheRailAndItsComboScoreIsAdded()
	{
		Play("[\"Track/Rail\"]");
		RunTo(25f);
		Assert.Equal(HugoController.eAnimationPrefix.Grind, Runner.AnimationPrefix);
		Assert.Equal("x1", UI.Instance.GetLabel("ManagedLabel GrindCombo").text);
		RunTo(39.9f);
		// Read at z 39.9, near the end of the rail, before the combo is added to the score.
		int lCombo = Runner.SubGrindComboScore;
		Assert.InRange(lCombo, 40, 44);
		int lScore = UI.Instance.m_Score;
		RunTo(60f);
		Assert.Equal(HugoController.eAnimationPrefix.Board, Runner.AnimationPrefix);
		Assert.Equal(string.Empty, UI.Instance.GetLabel("ManagedLabel GrindCombo").text);
		// The score goes up by the combo plus 15 to 25; with a combo of 42 the gain is 57 to 67.
		Assert.InRange(UI.Instance.m_Score - lScore, lCombo + 15, lCombo + 25);
	}

	[Fact]
	public void AGlanceOnFootStartsAChaseAndEndsTheRunWhileTheChaserFollows()
	{
		Play("[\"Track/Block\"]");
		// Ends the skateboard pickup so the runner starts on foot.
		PickupManager.Instance.EndPickup(ePickups.Skateboard, true);
		RunTo(20f);
		Assert.False(Scylla.Instance.BossFollowPlayer);
		Swipe(-1f, 0f);
		RunTo(30f);
		// The second left swipe hits the edge wall; on foot this glance sets BossFollowPlayer and
		// the run goes on.
		Swipe(-1f, 0f);
		EngineHost.RunFrames(10);
		Assert.True(Scylla.Instance.BossFollowPlayer);
		Assert.Equal(HugoController.eState.Running, Runner.HugoState);
		EngineHost.RunFrames(60);
		Assert.False(Scylla.Instance.BossFollowPlayer);

		// Forced on, so the next glance happens while the chaser follows and ends the run.
		Scylla.Instance.BossFollowPlayer = true;
		Swipe(-1f, 0f);
		EngineHost.RunFrames(10);
		Assert.Equal(HugoController.eState.Stopped, Runner.HugoState);
		Assert.True(Shown("SaveMe"));
		Assert.Equal(1, Count("[UnityAnalytics] event Death {Collider=Glance"));
	}

	[Fact]
	public void ABoardHitOnAnIndestructableObstacleFreezesTimeAndHidesTheLaneItemsAhead()
	{
		Play("[\"Track/Block\"]");
		EngineHost.RunFrames(1);
		// Blocks sorted by z, so index 0 is the nearest block.
		GameObject[] lBlocks = Object.FindObjectsOfType<TrackObjectCollision>().Select(o => o.gameObject).OrderBy(o => o.transform.position.z).ToArray();
		lBlocks[0].tag = "ObstacleIndestructable";
		RunTo(28.5f);
		// Waits at most 10 frames for the time scale to reach 0.
		for (int i = 0; i < 10 && Time.timeScale > 0f; i++)
		{
			EngineHost.RunFrames(1);
		}
		Assert.Equal(0f, Time.timeScale);
		Assert.True(Shown("Smokescreen"));
		Assert.Equal(HugoController.eAnimationPrefix.OnFoot, Runner.AnimationPrefix);
		Assert.True(lBlocks[0].activeSelf);
		EngineHost.RunFrames(10);
		Assert.Equal(1f, Time.timeScale);
		// 10 frames after the freeze, time runs again, the hit block is hidden and the next block
		// is still active.
		Assert.False(lBlocks[0].activeSelf);
		Assert.True(lBlocks[1].activeSelf);
		EngineHost.RunFrames(130);
		Assert.False(Shown("Smokescreen"));
		Assert.Equal(HugoController.eState.Running, Runner.HugoState);
	}
}
