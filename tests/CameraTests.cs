/*
 * Checks the camera controller's views and blends, then input handling. It covers the menu's
 * pan-around view, blends between views, culling with overdraw and the boost camera during a run.
 * It also checks that swipes, taps and tilt reach the input controller only while a run is on.
 * Each test starts the game, loads Main and runs frames until the main menu. Extra views are added
 * under CameraController before those frames, so the controller can find them. SetCameraBehaviour
 * then switches views by the name that follows the Camera_ prefix.
 */
using UnityEngine;
using Xunit;

public class CameraTests
{
	static CameraController Controller { get { return CameraController.Instance; } }
	static Transform MainCamera { get { return CameraController.Instance.mainCameraTransform; } }

	static CameraBehaviourPanAround View(string name)
	{
		// A view is found by its object name, Camera_ followed by the name that SetCameraBehaviour
		// takes.
		return GameObject.Find("Camera_" + name).GetComponent<CameraBehaviourPanAround>();
	}

	/// <summary>Another pan view beside Menu, as the view would hold it; added before the first frame.</summary>
	static CameraBehaviourPanAround AddView(string name, float distance, float fieldOfView, float bend)
	{
		GameObject go = new GameObject("Camera_" + name);
		// The view is parented without keeping its world position, so it sits under
		// CameraController like the scene's own views.
		go.transform.SetParent(GameObject.Find("CameraController").transform, false);
		CameraBehaviourPanAround lView = go.AddComponent<CameraBehaviourPanAround>();
		lView.m_Distance = distance;
		lView.fieldOfView = fieldOfView;
		lView.m_XBendSize = bend;
		// A one-second transition. The blend checks below treat each frame as 1/60 of it, so after
		// 30 frames the blend is halfway.
		lView.transitionTime = 1f;
		return lView;
	}

	static void AssertNear(Vector3 expected, Vector3 actual)
	{
		// Two vectors are treated as equal when they are within a thousandth of a unit of each
		// other.
		Assert.True(Vector3.Distance(expected, actual) < 1E-3f, "expected " + expected + ", got " + actual);
	}

	[Fact]
	public void TheMenuCameraCirclesFocusFacingItAtMenusSpeedWithItsFieldOfViewFogAndBend()
	{
		TestHost.Start();
		EngineHost.LoadView("Main");
		EngineHost.RunFrames(150);
		Assert.Contains("== panel MainMenu ==", EngineHost.ScreenText());
		CameraBehaviourPanAround lMenu = View("Menu");
		Vector3 lFocus = Controller.focusTransform.position;
		float lYaw = MainCamera.eulerAngles.y;
		// Checked twice, 60 frames apart. While the camera circles, its height and horizontal
		// radius stay at the view's values. It keeps looking at the focus raised by m_CarHeight.
		for (int i = 0; i < 2; i++)
		{
			Vector3 lOffset = MainCamera.position - lFocus;
			Assert.Equal(lMenu.m_Height, lOffset.y, 3);
			Assert.Equal(lMenu.m_Distance, new Vector2(lOffset.x, lOffset.z).magnitude, 3);
			Assert.True(Vector3.Angle(MainCamera.forward, lFocus + Vector3.up * lMenu.m_CarHeight - MainCamera.position) < 0.1f);
			if (i == 0) EngineHost.RunFrames(60);
		}
		// The yaw change is wrapped into -180..180 before comparing with m_Speed. For example, a
		// move from 350 to 10 degrees gives Repeat(-340 + 180, 360) - 180 = 20.
		Assert.Equal(lMenu.m_Speed, Mathf.Abs(Mathf.Repeat(MainCamera.eulerAngles.y - lYaw + 180f, 360f) - 180f), 2);

		Assert.Equal(lMenu.fieldOfView, Controller.mainCamera.fieldOfView);
		HugoCurvedWorldController lWorld = Controller.CurvedWorldController;
		string lScreen = EngineHost.ScreenText();
		// Shader globals are printed with three decimals, hence ToString("F3").
		Assert.Contains("_V_CW_X_Bend_Size_GLOBAL " + lMenu.m_XBendSize.ToString("F3"), lScreen);
		Assert.Contains("_V_CW_Y_Bend_Size_GLOBAL " + lMenu.m_YBendSize.ToString("F3"), lScreen);
		Assert.Contains("_V_CW_Fog_End_GLOBAL " + lWorld._V_CW_Fog_End_GLOBAL.ToString("F3"), lScreen);
		Assert.Contains("HCW_FOG2_START " + lWorld._Fog_2_Start_GLOBAL.ToString("F3"), lScreen);
		Assert.Contains("keyword V_CW_GLOBAL_FOG_ON", lScreen);
	}

	[Fact]
	public void SwitchingBlendsPoseFieldOfViewAndBendOverTheTransitionThenEndsTheOldView()
	{
		TestHost.Start();
		EngineHost.LoadView("Main");
		CameraBehaviourPanAround lWide = AddView("Wide", 12f, 80f, 6f);
		EngineHost.RunFrames(150);
		CameraBehaviourPanAround lMenu = View("Menu");

		// true asks for a blended switch. Passing false cuts straight to the view, as the next
		// test shows.
		GameController.Instance.SetCameraBehaviour("Wide", true);
		EngineHost.RunFrames(30);
		// After 30 of 60 frames the local position and the field of view are both halfway between
		// the views.
		AssertNear(Vector3.Lerp(lMenu.m_Transform.localPosition, lWide.m_Transform.localPosition, 0.5f), MainCamera.localPosition);
		Assert.Equal((lMenu.fieldOfView + lWide.fieldOfView) / 2f, Controller.mainCamera.fieldOfView, 2);
		// The bend takes the weight from before this frame's step.
		Assert.Equal(Mathf.Lerp(lMenu.m_XBendSize, lWide.m_XBendSize, 0.5f - 1f / 60f), Controller.CurvedWorldController._V_CW_X_Bend_Size_GLOBAL, 3);

		// 31 more frames pass the end of the transition. After that only the new view is in use.
		EngineHost.RunFrames(31);
		Assert.False(Controller.InTransition);
		AssertNear(lWide.m_Transform.localPosition, MainCamera.localPosition);
		Assert.Equal(lWide.fieldOfView, Controller.mainCamera.fieldOfView);
		Assert.True(lWide.inUse);
		Assert.False(lMenu.inUse);
	}

	[Fact]
	public void AnUnknownNameChangesNothingASwitchMidBlendEndsTheOutgoingViewAndACutIsAtOnce()
	{
		TestHost.Start();
		EngineHost.LoadView("Main");
		CameraBehaviourPanAround lWide = AddView("Wide", 12f, 80f, 6f);
		CameraBehaviourPanAround lSide = AddView("Side", 4f, 40f, 0f);
		EngineHost.RunFrames(150);
		CameraBehaviourPanAround lMenu = View("Menu");

		// An unknown name leaves the current view and the camera pose unchanged.
		GameController.Instance.SetCameraBehaviour("Nope", true);
		EngineHost.RunFrames(1);
		Assert.Same(lMenu, Controller.CurrentBehaviour);
		AssertNear(lMenu.m_Transform.localPosition, MainCamera.localPosition);

		GameController.Instance.SetCameraBehaviour("Wide", true);
		EngineHost.RunFrames(10);
		// A switch while Menu is blending to Wide ends Menu at once, before any frame runs.
		GameController.Instance.SetCameraBehaviour("Side", true);
		Assert.False(lMenu.inUse);
		EngineHost.RunFrames(1);
		// The new blend starts from Wide's pose, not from the mixed one. One frame in, the camera
		// is 1/60 of the way from Wide to Side.
		AssertNear(Vector3.Lerp(lWide.m_Transform.localPosition, lSide.m_Transform.localPosition, 1f / 60f), MainCamera.localPosition);

		// false cuts: after a single frame the transition is over and the pose and field of view
		// are Menu's.
		GameController.Instance.SetCameraBehaviour("Menu", false);
		EngineHost.RunFrames(1);
		Assert.False(Controller.InTransition);
		AssertNear(lMenu.m_Transform.localPosition, MainCamera.localPosition);
		Assert.Equal(lMenu.fieldOfView, Controller.mainCamera.fieldOfView);
	}

	[Fact]
	public void OverdrawCullsAt179AndRendersAtTheViewsFieldOfViewAndWhenOffCullsAtItsOwn()
	{
		TestHost.Start();
		EngineHost.LoadView("Main");
		EngineHost.RunFrames(150);
		// With overdraw on, culling uses 179 degrees while rendering keeps the view's 50.
		Assert.Contains("field of view 50.00, culled at 179.00", EngineHost.ScreenText());
		// With overdraw off, culling follows the field of view.
		EngineHost.SetField("MainCamera", "CameraCullController", "m_EnableOverdraw", "false");
		EngineHost.RunFrames(1);
		Assert.Contains("field of view 50.00, culled at 50.00", EngineHost.ScreenText());
	}

	[Fact]
	public void TheStartBoostBlendsTheRunsCameraIntoFollowBoostAndBackWhenItEnds()
	{
		TestHost.Start();
		EngineHost.LoadView("Main");
		EngineHost.SetField("GameController", "EndlessController", "m_Pieces", "[\"Track/Coins\"]");
		EngineHost.RunFrames(180);
		GameController.Instance.tutorialComplete = true;
		Assert.True(EngineHost.Click("ManagedButton Play"));
		EngineHost.RunFrames(120);
		CameraBehaviour lFollow = Controller.CurrentBehaviour;
		Assert.Equal("Camera_Follow", lFollow.name);

		// The debug flag starts the boost. 15 frames later the boost view is current and the field
		// of view is midway between the two views.
		HugoController.Instance.m_DebugTriggerBoostStart = true;
		EngineHost.RunFrames(15);
		CameraBehaviour lBoost = Controller.CurrentBehaviour;
		Assert.Equal("Camera_FollowBoost", lBoost.name);
		Assert.True(lBoost.fieldOfView > lFollow.fieldOfView);
		Assert.Equal((lFollow.fieldOfView + lBoost.fieldOfView) / 2f, Controller.mainCamera.fieldOfView, 2);

		// Waits frame by frame for the boost to end. The follow view is then current again while
		// still blending back, and it is fully back 30 frames later.
		while (HugoController.Instance.BoostState != HugoController.eBoostState.None)
		{
			EngineHost.RunFrames(1);
		}
		Assert.Same(lFollow, Controller.CurrentBehaviour);
		Assert.True(Controller.InTransition);
		EngineHost.RunFrames(30);
		Assert.Equal(lFollow.fieldOfView, Controller.mainCamera.fieldOfView);
	}

	/// <summary>The gestures that became active in each of the next frames.</summary>
	static string Gestures(int frames)
	{
		// Each frame, every state that WasActivated in that frame is added once, in enum order,
		// separated by spaces.
		string lSeen = "";
		for (int i = 0; i < frames; i++)
		{
			EngineHost.RunFrames(1);
			for (InputController.State s = InputController.State.Left; s < InputController.State._Count; s++)
				if (SwipeInterpreter.Instance.InputController.WasActivated(s)) lSeen += (lSeen.Length > 0 ? " " : "") + s;
		}
		return lSeen;
	}

	static void Swipe(float dx, float dy)
	{
		// Every gesture starts from the screen centre, using integer halves of the width and
		// height.
		Vector2 lCentre = new Vector2(Screen.width / 2, Screen.height / 2);
		EngineHost.Swipe(lCentre, lCentre + new Vector2(dx, dy), 4);
	}

	[Fact]
	public void InARunEachSwipeTapDoubleTapAndTiltReachTheInputController()
	{
		TestHost.Start();
		EngineHost.LoadView("Main");
		EngineHost.RunFrames(150);
		// Gestures and tilt are only read in the Endless state.
		GameController.Instance.state = GameController.State.Endless;
		Swipe(-400f, 0f);
		Assert.Equal("Left", Gestures(8));
		Swipe(400f, 0f);
		Assert.Equal("Right", Gestures(8));
		Swipe(0f, 400f);
		Assert.Equal("Up", Gestures(8));
		Swipe(0f, -400f);
		Assert.Equal("Down", Gestures(8));
		// Three zero-length swipes in a row. The second is read together with the first as a
		// double tap, and the third starts a new tap.
		for (int i = 0; i < 3; i++) Swipe(0f, 0f);
		Assert.Equal("Tap DoubleTap Tap", Gestures(24));
		EngineHost.Tilt(0.5f);
		EngineHost.RunFrames(1);
		// The tilt reaches the input controller as the value that was set.
		Assert.Equal(0.5f, SwipeInterpreter.Instance.InputController.m_Tilt);
	}

	[Fact]
	public void OutOfARunNothingIsReadAndInOneA45DegreeSwipeIsVerticalAndAShortDragATap()
	{
		TestHost.Start();
		EngineHost.LoadView("Main");
		EngineHost.RunFrames(150);
		// Outside a run, neither the swipe nor the tilt is read, and m_Tilt stays 0.
		Swipe(-400f, 0f);
		EngineHost.Tilt(0.5f);
		Assert.Equal("", Gestures(8));
		Assert.Equal(0f, SwipeInterpreter.Instance.InputController.m_Tilt);

		GameController.Instance.state = GameController.State.Endless;
		// Equal x and y give exactly 45 degrees, which counts as vertical in either direction.
		Swipe(300f, 300f);
		Assert.Equal("Up", Gestures(8));
		Swipe(-300f, -300f);
		Assert.Equal("Down", Gestures(8));
		// A drag of 3.9% of the screen height is short enough to count as a tap.
		Swipe(0f, Screen.height * 0.039f);
		Assert.Equal("Tap", Gestures(8));
	}
}
