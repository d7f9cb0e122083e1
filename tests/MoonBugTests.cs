/*
 * Tests the MoonBug debug overlay through the engine host. Each test starts the game on the Main
 * view and opens the overlay with a three-finger touch. It then clicks the overlay's IMGUI buttons
 * by their labels and reads back the drawn screen text. Together the tests check that logs written
 * before opening are kept and sorted onto pages by their bracketed prefix, and that touches away
 * from the edges leave the overlay shut. They also check that the Off state captures nothing, and
 * that the timer, user-function and time-scale helpers work.
 */
using UnityEngine;
using Xunit;

public class MoonBugTests
{
	/// <summary>
	/// Three points: one near the left edge and one near the right edge, both at y=960, and one in
	/// the middle at y=20. OpenPage in the optimisation tests uses the same three points.
	/// </summary>
	static readonly Vector2[] kEdgeTouch = { new Vector2(50, 960), new Vector2(1040, 960), new Vector2(540, 20) };

	/// <summary>
	/// Runs one frame with the given touches down and then one frame with no touches.
	/// </summary>
	static void Open(params Vector2[] touches)
	{
		EngineHost.Touch(touches);
		EngineHost.RunFrames(1);
		EngineHost.Touch();
		EngineHost.RunFrames(1);
	}

	[Fact]
	public void EdgeTouchOpensTheConsoleWithEarlierLogsFiledUnderTheirPages()
	{
		TestHost.Start();
		EngineHost.LoadView("Main");
		EngineHost.RunFrames(2);
		Debug.Log("[Metrics] event sent");
		Debug.Log("plain line");
		MoonBug.Log("[Award] progress");

		Open(kEdgeTouch);
		// The Main tab's frame rate slider leaves the default (unlimited) as it is.
		Assert.Equal(-1, Application.targetFrameRate);
		// Untagged lines show on the default page, but the [Metrics] line does not. It appears
		// only after the All filter is picked.
		Assert.True(EngineHost.ClickGui("Console"));
		EngineHost.RunFrames(1);
		string lScreen = EngineHost.ScreenText();
		Assert.Contains("plain line", lScreen);
		Assert.DoesNotContain("event sent", lScreen);

		EngineHost.ClickGui("Filter");
		EngineHost.ClickGui("All", 2);
		EngineHost.ClickGui("Console");
		lScreen = EngineHost.ScreenText();
		Assert.Contains("[Metrics] event sent", lScreen);
		Assert.Contains("[Award] progress", lScreen);
	}

	[Fact]
	public void TouchesThatDoNotHoldThreeEdgesLeaveItClosed()
	{
		TestHost.Start();
		EngineHost.LoadView("Main");
		EngineHost.RunFrames(1);
		// The second touch sits 10 units to the right of the first, far from the right edge, so
		// the three-edge gesture is never formed.
		Open(new Vector2(50, 960), new Vector2(60, 900), new Vector2(540, 20));
		Assert.False(EngineHost.ClickGui("Console"));
	}

	[Fact]
	public void WhileOffNothingIsCaptured()
	{
		TestHost.Start();
		EngineHost.LoadView("Main");
		// The state is written as a JSON string before any frame runs, so the overlay starts in
		// Off.
		EngineHost.SetField("MoonBug", "MoonBug", "m_State", "\"Off\"");
		EngineHost.RunFrames(1);
		MoonBug.Log("[Metrics] dropped");
		Open(kEdgeTouch);
		Assert.False(EngineHost.ClickGui("Console"));
		Assert.DoesNotContain("== window", EngineHost.ScreenText());
	}

	[Fact]
	public void AnEndTimerWithNoStartIsIgnored()
	{
		TestHost.Start();
		EngineHost.LoadView("Main");
		EngineHost.RunFrames(1);
		// Ending timer 0 before any start must add no entry. The later start and end, one frame
		// apart, give 16.66, which is one 1/60 s frame in milliseconds.
		MoonBug.EndTimer(0);
		MoonBug.StartTimer(0);
		EngineHost.RunFrames(1);
		MoonBug.EndTimer(0);
		Open(kEdgeTouch);
		EngineHost.ClickGui("Helper");
		EngineHost.ClickGui("Code Timers");
		EngineHost.ClickGui("Helpers");
		Assert.Contains("T0:16.66", EngineHost.ScreenText());
	}

	[Fact]
	public void AUserFunctionThatLogsLeavesTheEntriesAfterIt()
	{
		TestHost.Start();
		EngineHost.LoadView("Main");
		EngineHost.RunFrames(1);
		MoonBug.AddFunction(0, "Log a line", () => Debug.Log("[Metrics] event sent"));
		MoonBug.AddFunction(1, "Next", () => { });
		Open(kEdgeTouch);
		EngineHost.ClickGui("User");
		EngineHost.ScreenText();
		// The y of the last laid-out control after the repaint, compared with the same value after
		// the click's pass.
		float lLastY = GUILayoutUtility.GetLastRect().y;
		// The click's pass lays out the page as the repaint does: no entry after the one clicked is skipped.
		Assert.True(EngineHost.ClickGui("Log a line"));
		Assert.Equal(lLastY, GUILayoutUtility.GetLastRect().y);
	}

	[Fact]
	public void TheTimeControlsRunTimeFourTimesFaster()
	{
		TestHost.Start();
		EngineHost.LoadView("Main");
		EngineHost.RunFrames(1);
		Open(kEdgeTouch);
		EngineHost.ClickGui("Helper");
		EngineHost.ClickGui("Time Controls");
		EngineHost.ClickGui("Helpers");
		Assert.True(EngineHost.ClickGui("x4"));
		EngineHost.RunFrames(1);
		Assert.Equal(4f, Time.timeScale);
	}
}
