/*
 * Checks the small scene components on their own: each test puts one component on a bare
 * GameObject in a fresh host, sets its public fields, runs frames with a fixed frame time and
 * compares the transform or active state with hand-worked values. The TrackTheme test needs no
 * host and only checks how theme names convert to the enum.
 */
using UnityEngine;
using Xunit;

public class SceneComponentTests
{
	/// <summary>
	/// Output equals input from 0 to 1, so each expected value is the elapsed fraction of the
	/// period times the range.
	/// </summary>
	static AnimationCurve Linear() { return AnimationCurve.Linear(0f, 0f, 1f, 1f); }

	[Fact]
	public void GenericRotatorFollowsItsCurveAndLoops()
	{
		TestHost.Start();
		GenericRotator r = TestHost.Add<GenericRotator>("Rotator");
		r._axis = Vector3.up;
		r._minAngle = 0f;
		r._maxAngle = 90f;
		r._rotationTime = 1f;
		r._rotationCurve = Linear();
		// Two 0.25 s frames are half of the 1 s period: 0.5 × 90 = 45°.
		EngineHost.RunFrames(2, 0.25f);
		Assert.Equal(45f, r.transform.localEulerAngles.y, 2);
		// 1.25 s in total wraps to 0.25 s of the next cycle: 0.25 × 90 = 22.5°.
		EngineHost.RunFrames(3, 0.25f);
		Assert.Equal(22.5f, r.transform.localEulerAngles.y, 2);
	}

	[Fact]
	public void GenericMoverFollowsItsCurveAndLoops()
	{
		TestHost.Start();
		GenericMover m = TestHost.Add<GenericMover>("Mover");
		m.transform.localPosition = new Vector3(5f, 0f, 0f);
		m._axis = Vector3.up;
		m._lowerDistance = 1f;
		m._upperDistance = 3f;
		m._movementTime = 1f;
		m._movementCurve = Linear();
		// At 0.5 s the offset along up is 1 + 0.5 × (3 − 1) = 2, added to the starting y of 0
		// while x stays 5.
		EngineHost.RunFrames(2, 0.25f);
		Assert.Equal(new Vector3(5f, 2f, 0f), m.transform.localPosition);
		// At 1 s the cycle wraps back to the lower distance, 1.
		EngineHost.RunFrames(2, 0.25f);
		Assert.Equal(new Vector3(5f, 1f, 0f), m.transform.localPosition);
	}

	[Fact]
	public void GenericFlickerTogglesTheCountThenWaitsAndRepeats()
	{
		TestHost.Start();
		GenericFlicker f = TestHost.Add<GenericFlicker>("Flicker");
		f._target = new GameObject("Target");
		f._flickerDelayTime = 1f;
		f._flickerToggleTime = 0.25f;
		f._flickerToggleCount = 2;
		// One character per 0.25 s frame, so the whole on/off timeline is checked in one assert.
		string lStates = "";
		for (int i = 0; i < 14; i++)
		{
			EngineHost.RunFrames(1, 0.25f);
			lStates += f._target.activeSelf ? "1" : "0";
		}
		// Waits a second, flips twice a quarter-second apart, then waits again.
		Assert.Equal("11110011111001", lStates);
	}

	[Fact]
	public void FollowGameObjectKeepsDistanceAndHeightFromAMovingTarget()
	{
		TestHost.Start();
		Transform lTarget = new GameObject("Target").transform;
		FollowGameObject f = TestHost.Add<FollowGameObject>("Follower");
		f.followGameObject = lTarget;
		f.distance = 3f;
		f.height = 1f;
		f.transform.localPosition = new Vector3(0f, 1f, 5f);
		EngineHost.RunFrames(1);
		// With the target at the origin, the follower moves to 3 units away horizontally along its
		// current direction and to the target's y plus 1.
		Assert.Equal(new Vector3(0f, 1f, 3f), f.transform.localPosition);
		lTarget.localPosition = new Vector3(10f, 0f, 0f);
		EngineHost.RunFrames(1);
		Vector3 lOffset = f.transform.localPosition - lTarget.localPosition;
		Assert.Equal(1f, lOffset.y, 4);
		Assert.Equal(3f, new Vector2(lOffset.x, lOffset.z).magnitude, 4);
		// The follower's forward must point along the flat direction toward the target.
		Assert.True(Vector3.Dot(f.transform.forward, -new Vector3(lOffset.x, 0f, lOffset.z).normalized) > 0.999f);
	}

	[Fact]
	public void UICloudDrifterDriftsAndTurnsAtTheScreenEdge()
	{
		TestHost.Start();
		// Fixed seed, so the drifter's random values are the same on every run.
		EngineHost.Seed(7);
		UICloudDrifter d = TestHost.Add<UICloudDrifter>("Cloud");
		float lMin = 0f, lMax = 0f;
		for (int i = 0; i < 400; i++)
		{
			EngineHost.RunFrames(1, 0.5f);
			float x = d.transform.localPosition.x;
			lMin = Mathf.Min(lMin, x);
			lMax = Mathf.Max(lMax, x);
		}
		// Over 200 s the cloud passes ±540 on both sides, but by no more than 25, before turning.
		Assert.True(lMax > 540f && lMax <= 540f + 25f);
		Assert.True(lMin < -540f && lMin >= -540f - 25f);
	}

	[Fact]
	public void UICloudScrollerFollowsItsScrollView()
	{
		TestHost.Start();
		Transform lScrollView = new GameObject("ScrollView").transform;
		UICloudScroller s = TestHost.Add<UICloudScroller>("Cloud");
		s.transform.localPosition = new Vector3(30f, 0f, 0f);
		s.m_ScrollView = lScrollView;
		lScrollView.localPosition = new Vector3(0f, 700f, 0f);
		EngineHost.RunFrames(1);
		// x stays 30; the two samples fit y = 0.4 × scroll y − 160.
		Assert.Equal(new Vector3(30f, 120f, 0f), s.transform.localPosition);
		lScrollView.localPosition = new Vector3(0f, -100f, 0f);
		EngineHost.RunFrames(1);
		Assert.Equal(new Vector3(30f, -200f, 0f), s.transform.localPosition);
	}

	[Fact]
	public void UIRotationTurnsAgainstTheDrag()
	{
		TestHost.Start();
		UIRotation r = TestHost.Add<UIRotation>("Character");
		r.m_Speed = Vector3.up;
		// One 0.1 s frame first, so the drag is measured with a 0.1 s frame time.
		EngineHost.RunFrames(1, 0.1f);
		Assert.True(EngineHost.Drag("Character", new Vector2(10f, 0f)));
		// 10 px is 1 unit of "Mouse X": 1 * (1080 * 0.1) * 0.1 s, against the drag.
		Assert.Equal(360f - 10.8f, r.transform.localEulerAngles.y, 2);
	}

	[Fact]
	public void TrackThemeConvertsEachThemeNameOnly()
	{
		TrackThemeType lType;
		foreach (TrackThemeType t in new[] { TrackThemeType.Forest, TrackThemeType.Mines, TrackThemeType.Mountain, TrackThemeType.Pipe })
		{
			Assert.True(TrackTheme.ConvertToEnum(t.ToString(), out lType));
			Assert.Equal(t, lType);
		}
		// The Core name is not one of the convertible theme names.
		Assert.False(TrackTheme.ConvertToEnum(TrackTheme.Core, out lType));
	}
}
