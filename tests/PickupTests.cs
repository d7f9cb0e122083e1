/*
 * Plays endless runs on chosen track pieces to test pickups. Play overrides the piece list, the
 * placeholder items and the mission pool through SetField, lets the menu run, marks the tutorial
 * done and presses Play. RunTo then steps frames until the runner's z passes a target. The tests
 * cover the start skateboard and the notice shown when none are left, the start boost's score
 * rate, coin lanes and the coin multiplier, the magnet, tokens, the score multiplier,
 * invincibility, the rocket, the coin jump, the double jump, counting a coin once, and how
 * placeholders share out items. Mission counters are read by reflection from the mission manager's
 * private active group.
 */
using System.Linq;
using System.Reflection;
using AssetLookup;
using UnityEngine;
using Xunit;

public class PickupTests
{
	static HugoController Runner { get { return HugoController.Instance; } }

	static PickupManager Pickups { get { return PickupManager.Instance; } }

	static float Z { get { return Runner.m_HugoTransformRoot.position.z; } }

	/// <summary>
	/// A run past the tutorial on these pieces, their placeholders holding these items, with this mission pool.
	/// </summary>
	static void Play(string pPieces, string pItems = null, string pPool = null)
	{
		TestHost.Start();
		EngineHost.LoadView("Main");
		EngineHost.SetField("GameController", "EndlessController", "m_Pieces", pPieces);
		// The item and pool overrides are applied only when given; null keeps the view's own
		// values.
		if (pItems != null)
		{
			EngineHost.SetField("PlaceholderPickupMgr", "PlaceholderPickupMgr", "m_Pickups", pItems);
		}
		if (pPool != null)
		{
			EngineHost.SetField("MissionManager", "MissionManager", "m_MissionPool", pPool);
		}
		EngineHost.RunFrames(180);
		GameController.Instance.tutorialComplete = true;
		Assert.True(EngineHost.Click("ManagedButton Play"));
	}

	static void RunTo(float pZ)
	{
		// Capped at 3000 frames, so a runner that stops short of the target ends the loop rather
		// than hanging. The caller's assertions then fail instead.
		for (int i = 0; i < 3000 && Z < pZ; i++)
		{
			EngineHost.RunFrames(1);
		}
	}

	static void SwipeLeft()
	{
		// Swipes from the screen centre to the left by a fifth of the screen height.
		Vector2 lCentre = new Vector2(Screen.width / 2, Screen.height / 2);
		EngineHost.Swipe(lCentre, lCentre + new Vector2(-Screen.height * 0.2f, 0f), 4);
	}

	static void DoubleTap()
	{
		// Two press-and-release pairs, each touch held for one frame.
		for (int i = 0; i < 2; i++)
		{
			EngineHost.Touch(new Vector2(540f, 960f));
			EngineHost.RunFrames(1);
			EngineHost.Touch();
			EngineHost.RunFrames(1);
		}
	}

	static float Counter(string pMission)
	{
		// The active group is a private field, so it is read through reflection. Single throws
		// unless exactly one mission in the group has the given name.
		FieldInfo lGroup = typeof(MissionManager).GetField("m_ActiveGroup", BindingFlags.Instance | BindingFlags.NonPublic);
		return ((MissionGroup)lGroup.GetValue(MissionManager.Instance)).Missions.Single(m => m.m_Name == pMission).CurrentCounter;
	}

	static int Setting(string pKey)
	{
		int lValue;
		User.Instance.GetSetting(pKey, out lValue);
		return lValue;
	}

	static string Label(string pName) { return UI.Instance.GetLabel(pName).text; }

	static int Count(string pLog) { return EngineHost.Log.Count(l => l.Contains(pLog)); }

	/// <summary>
	/// A quoted JSON string naming an item under view:Track/Items.
	/// </summary>
	static string Item(string pName) { return "\"view:Track/Items/" + pName + "\""; }

	static string Mission(string pName, string pType, int pParam2 = 1)
	{
		// Builds one mission as JSON with a scaling target of 100 and the given second parameter.
		// The token test uses that parameter to pass the pickup's enum value.
		return "{\"m_Name\": \"" + pName + "\", \"m_ObjectiveType\": \"" + pType + "\", \"m_ScalingTarget\": [100], \"m_Param2\": " + pParam2 + "}";
	}

	/// <summary>
	/// A Powerups piece once in 240 units, so that a pickup's time runs out before the next.
	/// </summary>
	const string kOnePowerup = "[\"Track/Powerups\", \"Track/Coins\", \"Track/Coins\", \"Track/Coins\"]";

	/// <summary>
	/// Coin, magnet and pickup missions, shared by the coin-lane and magnet tests.
	/// </summary>
	static readonly string kCoinMissions = "[" + Mission("Coins", "k_collectCoins") + ", " + Mission("Magnet", "k_coinMagnet") + ", " + Mission("Pickups", "k_collectPickups") + "]";

	[Fact]
	public void TheStartBoardLastsItsTimeHeldWhileGrindingThenTheRunnerIsOnFoot()
	{
		// On a rail-only track the runner is grinding by z 25, and the board's time left is
		// unchanged after 30 frames. Once the board runs out, more than its remaining time plus 1
		// s has passed, so the timer was held during the grind.
		Play("[\"Track/Rail\"]");
		RunTo(25f);
		Assert.Equal(HugoController.eAnimationPrefix.Grind, Runner.AnimationPrefix);
		float lLeft = Pickups.GetActivePickupHandler(ePickups.Skateboard).TimeLeft;
		EngineHost.RunFrames(30);
		Assert.Equal(lLeft, Pickups.GetActivePickupHandler(ePickups.Skateboard).TimeLeft);
		float lStart = Time.time;
		for (int i = 0; i < 3000 && Pickups.Skateboard; i++)
		{
			EngineHost.RunFrames(1);
		}
		Assert.True(Time.time - lStart > lLeft + 1f);
		// The skill award progress is reported once, and the swipe afterwards triggers the OnFoot
		// sound once.
		Assert.Equal(1, Count("ReportProgress SkillsToPayTheBills"));
		SwipeLeft();
		EngineHost.RunFrames(20);
		Assert.Equal(1, Count("Triggering sound: prefix: OnFoot"));
	}

	[Fact]
	public void ADoubleTapWithNoBoardShowsTheNoticeAndABoardCollectedIsRidden()
	{
		Play("[\"Track/Powerups\"]", "[" + Item("Skateboard") + "]");
		// The start board is ended first, so the first double tap finds no board and shows the
		// notice.
		Pickups.EndPickup(ePickups.Skateboard, true);
		DoubleTap();
		Assert.Equal("No skateboards left!", Label("ManagedLabel NoSkateboards"));
		Assert.False(Pickups.Skateboard);
		RunTo(40f);
		// The Skateboard item collected by z 40 is stored as one boost. The second double tap
		// spends it: the runner rides the board, the stored count drops to 0, and one used
		// skateboard is counted.
		Assert.Equal(1, Setting("Boost_Skateboard"));
		DoubleTap();
		Assert.True(Pickups.Skateboard);
		Assert.Equal(HugoController.eAnimationPrefix.Board, Runner.AnimationPrefix);
		Assert.Equal(0, Setting("Boost_Skateboard"));
		Assert.Equal(1, UI.Instance.UsedSkateboards);
	}

	[Fact]
	public void TheStartBoostScoresFourTimesPassingTheMilestoneAndHoldsTheBoard()
	{
		Play("[\"Track/Coins\"]");
		RunTo(15f);
		float lBoard = Pickups.GetActivePickupHandler(ePickups.Skateboard).TimeLeft;
		// The debug flag starts the boost on the next frame.
		Runner.m_DebugTriggerBoostStart = true;
		EngineHost.RunFrames(1);
		Assert.Equal(HugoController.eBoostState.StartBoost, Runner.BoostState);
		Camera lCamera = UI.Instance.m_MainCameraGO.GetComponent<Camera>();
		// Layer 20 is culled during the start boost while layer 25 is drawn. Layer 20 is drawn
		// again once the boost ends.
		Assert.Equal(0, lCamera.cullingMask & (1 << 20));
		Assert.NotEqual(0, lCamera.cullingMask & (1 << 25));
		// A coin collected during the boost is also counted as a boost coin.
		Pickups.OnPickup(null, "Pickup_Coin");
		Assert.Equal(1, UI.Instance.BoostCoins);
		bool lMilestone = false;
		float lZ = Z;
		int lScore = UI.Instance.m_Score;
		while (Runner.BoostState == HugoController.eBoostState.StartBoost)
		{
			EngineHost.RunFrames(1);
			lMilestone |= Label("ManagedLabel Milestone") == "500m";
		}
		Assert.True(lMilestone);
		// During the boost the score grows by about 4 per unit of z, within 8. Afterwards it grows
		// by about 1 per unit, within 2. The board's time left is the same as before the boost.
		Assert.InRange(UI.Instance.m_Score - lScore, (Z - lZ) * 4f - 8f, (Z - lZ) * 4f + 8f);
		Assert.Equal(lBoard, Pickups.GetActivePickupHandler(ePickups.Skateboard).TimeLeft, 2);
		Assert.NotEqual(0, lCamera.cullingMask & (1 << 20));
		lZ = Z;
		lScore = UI.Instance.m_Score;
		EngineHost.RunFrames(60);
		Assert.InRange(UI.Instance.m_Score - lScore, Z - lZ - 2f, Z - lZ + 2f);
	}

	[Fact]
	public void CoinsCountInTheirLaneOnlyAndTwiceWithTheMultiplier()
	{
		// Coins, then Powerups holding a coin multiplier, then Coins. No coin is taken up to z 85,
		// even after the swipe left. The multiplier is active by z 100, and the count reaches 20
		// by z 175.
		Play("[\"Track/Coins\", \"Track/Powerups\", \"Track/Coins\"]", "[" + Item("CoinMultiplier") + "]", kCoinMissions);
		RunTo(55f);
		Assert.Equal(0, UI.Instance.m_Coins);
		SwipeLeft();
		RunTo(85f);
		Assert.Equal(0, UI.Instance.m_Coins);
		RunTo(100f);
		Assert.NotNull(Pickups.GetActivePickupHandler(ePickups.CoinMultiplier));
		RunTo(175f);
		Assert.Equal(20, UI.Instance.m_Coins);
		// The label and the Coins mission show the same 20. The multiplier counts once as a
		// pickup, and no coin is counted as a boost or magnet coin.
		Assert.Equal("20", Label("ManagedLabel Coins"));
		Assert.Equal(20f, Counter("Coins"));
		Assert.Equal(0f, Counter("Magnet"));
		Assert.Equal(1f, Counter("Pickups"));
		Assert.Equal(0, UI.Instance.BoostCoins);
		Assert.Equal(0, UI.Instance.MagnetCoins);
	}

	[Fact]
	public void AMagnetWithNoHandlerOnTheRunnerCollectsTheCoinsOfTheOtherLanes()
	{
		// A Magnet piece with the shipped items; by z 50 fifteen coins are taken, every one
		// counted as a magnet coin, and no Error line is logged.
		Play("[\"Track/Magnet\"]", null, kCoinMissions);
		RunTo(20f);
		Assert.NotNull(Pickups.GetActivePickupHandler(ePickups.Magnet));
		RunTo(50f);
		Assert.Equal(15, UI.Instance.m_Coins);
		Assert.Equal(15, UI.Instance.MagnetCoins);
		Assert.Equal(15f, Counter("Magnet"));
		Assert.DoesNotContain(EngineHost.Log, l => l.StartsWith("Error"));
	}

	[Fact]
	public void ATokenAddsToTheHuntCountAndCountsForThePickupMissions()
	{
		// Param2 carries the token's enum value for the specific-pickup mission, while the Magnets
		// mission keeps the default of 1.
		string lPool = "[" + Mission("Pickups", "k_collectPickups") + ", " + Mission("Tokens", "k_collectSpeficicPickup", (int)ePickups.Token) + ", " + Mission("Magnets", "k_collectSpeficicPickup") + "]";
		Play("[\"Track/Powerups\"]", "[" + Item("Token") + "]", lPool);
		RunTo(40f);
		// One token raises the weekly hunt setting, the UI token count, the pickup counter and
		// both the generic and the token missions, but not the Magnets mission.
		Assert.Equal(1, Setting("WeeklyHuntTokens"));
		Assert.Equal(1, UI.Instance.m_Tokens);
		Assert.Equal(1, UI.Instance.PickupCounter);
		Assert.Equal(1f, Counter("Pickups"));
		Assert.Equal(1f, Counter("Tokens"));
		Assert.Equal(0f, Counter("Magnets"));
	}

	[Fact]
	public void AScoreMultiplierShowsX2ForItsTimeThenX1()
	{
		// With one Powerups piece every 240 units there is only one multiplier. It still shows x2
		// after 520 more frames and shows x1 60 frames after that.
		Play(kOnePowerup, "[" + Item("ScoreMultiplier") + "]");
		RunTo(40f);
		Assert.Equal("x2", Label("ManagedLabel ScoreMultiplier"));
		Assert.Equal(2, Runner.CurrentScoreMultiplier);
		EngineHost.RunFrames(520);
		Assert.Equal("x2", Label("ManagedLabel ScoreMultiplier"));
		EngineHost.RunFrames(60);
		Assert.Equal("x1", Label("ManagedLabel ScoreMultiplier"));
	}

	[Fact]
	public void InvincibilityPassesABlockWithTheBoard()
	{
		// A block follows the powerup. With invincibility the crack panel stays hidden and the
		// runner keeps running on the board.
		Play("[\"Track/Powerups\", \"Track/Block\"]", "[" + Item("Invincibility") + "]");
		RunTo(40f);
		Assert.True(Pickups.Invincibility);
		RunTo(100f);
		Assert.False(UI.Instance.GetPanel("Crack").gameObject.activeSelf);
		Assert.True(Pickups.Skateboard);
		Assert.Equal(HugoController.eState.Running, Runner.HugoState);
	}

	[Fact]
	public void ARocketFliesForItsTimeAndACoinJumpStartsBelowItsItem()
	{
		Play("[\"Track/Powerups\"]", "[" + Item("Rocket") + "]");
		RunTo(40f);
		// The rocket switches to the wingsuit prefix. After 480 frames the boost has ended and the
		// runner is back on the board.
		Assert.Equal(HugoController.eBoostState.RocketBoost, Runner.BoostState);
		Assert.Equal(HugoController.eAnimationPrefix.Wingsuit, Runner.AnimationPrefix);
		EngineHost.RunFrames(480);
		Assert.Equal(HugoController.eBoostState.None, Runner.BoostState);
		Assert.Equal(HugoController.eAnimationPrefix.Board, Runner.AnimationPrefix);

		// A second Play starts a fresh game, this time with a coin jump item.
		Play("[\"Track/Powerups\"]", "[" + Item("CoinJump") + "]");
		RunTo(40f);
		PickupManager.PickupHandler lJump = Pickups.GetActivePickupHandler(ePickups.CoinJump);
		// The handler's parent object is the collected item, going by its tag. Sixty frames later
		// the runner is above y 1.
		Assert.Equal("Pickup_CoinJump", lJump.ParentObject.tag);
		EngineHost.RunFrames(60);
		Assert.True(Runner.m_HugoTransform.position.y > 1f);
	}

	[Fact]
	public void DoubleJumpsEndLeavesTheRunnerOnFoot()
	{
		Play(kOnePowerup, "[" + Item("DoubleJump") + "]");
		// With the start board ended, the double jump shows the spring boots prefix. After 610
		// frames it has ended and the runner is on foot.
		Pickups.EndPickup(ePickups.Skateboard, true);
		RunTo(40f);
		Assert.Equal(HugoController.eAnimationPrefix.SpringBoots, Runner.AnimationPrefix);
		EngineHost.RunFrames(610);
		Assert.False(Pickups.DoubleJump);
		Assert.Equal(HugoController.eAnimationPrefix.OnFoot, Runner.AnimationPrefix);
	}

	[Fact]
	public void ACoinTouchedOnSeveralFramesCountsOnceAndShowsAgainAfterTheLaneItemsAreReset()
	{
		Play("[\"Track/Coins\"]");
		EngineHost.RunFrames(1);
		// The nearest coin's collider is stretched to 8 units along z, so the runner overlaps it
		// for several frames after swiping into its lane. The coin count must still be 1.
		GameObject lCoin = Object.FindObjectsOfType<PickupBase>().OrderBy(p => p.transform.position.z).First().gameObject;
		lCoin.GetComponent<BoxCollider>().size = new Vector3(1f, 1f, 8f);
		SwipeLeft();
		RunTo(27.5f);
		Assert.Equal(1, UI.Instance.m_Coins);
		Assert.False(lCoin.activeSelf);
		RunTo(40f);
		// After the reset request, two frames pass before the hidden coin is active again.
		GameController.Instance.ResetLaneItemsNextFixedUpdate();
		EngineHost.RunFrames(2);
		Assert.True(lCoin.activeSelf);
	}

	[Fact]
	public void PlaceholdersTakeTheItemsInTurnUpToAKindsNumberForTheRun()
	{
		TestHost.Start();
		EngineHost.LoadView("Main");
		EngineHost.SetField("GameController", "EndlessController", "m_Pieces", "[\"Track/Powerups\"]");
		EngineHost.SetField("PlaceholderPickupMgr", "PlaceholderPickupMgr", "m_Pickups", "[" + Item("Token") + ", " + Item("Gem") + "]");
		EngineHost.RunFrames(180);
		GameController.Instance.tutorialComplete = true;
		// Tokens are capped at 2 for this run. Placeholders alternate token and gem until the cap
		// is reached, and every later one gets a gem.
		PlaceholderPickupMgr.Instance.OverrideMaxPickups(ePickups.Token, 2);
		Assert.True(EngineHost.Click("ManagedButton Play"));
		// Sorted by z and then by x, so each placeholder's turn can be read in track order.
		string[] lTags = Object.FindObjectsOfType<PickupBase>().OrderBy(p => p.transform.position.z).ThenBy(p => p.transform.position.x).Select(p => p.tag).ToArray();
		Assert.True(lTags.Length >= 6);
		Assert.Equal(new[] { "Pickup_Token", "Pickup_Gem", "Pickup_Token", "Pickup_Gem", "Pickup_Gem", "Pickup_Gem" }, lTags.Take(6));
		Assert.Equal(2, lTags.Count(t => t == "Pickup_Token"));
	}
}
