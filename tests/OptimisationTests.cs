/*
 * Tests the optimisation page opened from MoonBug's User tab, along with the pieces it controls.
 * Opening the page shows a six-button grid and sets the time scale to 0. Each button toggles one
 * bit of OptimisationManager.m_CurrentBits and applies its option: the quality level, bloom on the
 * main camera or the decoration level. The exit button sets the time scale back to 1. Other tests
 * call Init with saved bits, remove the bloom component, flip the global particle toggle, and
 * build a uSequencer sequence by hand to check the flash fade and the character clip.
 */
using UnityEngine;
using WellFired;
using Xunit;

public class OptimisationTests
{
	/// <summary>
	/// Looked up on every access, so it still finds the panel after the page is closed and opened
	/// again.
	/// </summary>
	static GameObject Panel { get { return UI.Instance.GetPanel("OptimisationUI").gameObject; } }

	/// <summary>
	/// True while the button's tick sprite is active. In these tests a tick is cleared when that
	/// button's option bit is set.
	/// </summary>
	static bool Tick(string button)
	{
		return GameObject.Find("UI/OptimisationUI/Grid/" + button).transform.FindChild("Sprite Tick").gameObject.activeSelf;
	}

	/// <summary>The menu, then MoonBug's Function page (three-finger edge touch, User tab) and its Optimisation entry.</summary>
	static void OpenPage()
	{
		TestHost.Start();
		EngineHost.LoadView("Main");
		EngineHost.RunFrames(150);
		EngineHost.Touch(new Vector2(50, 960), new Vector2(1040, 960), new Vector2(540, 20));
		EngineHost.RunFrames(1);
		EngineHost.Touch();
		EngineHost.RunFrames(1);
		Assert.True(EngineHost.ClickGui("User"));
		Assert.True(EngineHost.ClickGui("Optimisation"));
		EngineHost.RunFrames(1);
	}

	[Fact]
	public void TheMoonBugEntryOpensThePageAndEachButtonFlipsItsTickAndAppliesItsOption()
	{
		OpenPage();
		Assert.True(Panel.activeInHierarchy);
		// Opening the page sets the time scale to 0, and the exit button sets it back to 1.
		Assert.Equal(0f, Time.timeScale);
		Transform lGrid = Panel.transform.Find("Grid");
		Assert.Equal(6, lGrid.childCount);
		Assert.Equal("World Shadow", lGrid.Find("Button01/Label").GetComponent<UILabel>().text);

		// Button01 switches the quality level between 2 and 1, and its tick clears while the level
		// is 2.
		Assert.True(EngineHost.Click("Button01"));
		Assert.Equal(2, QualitySettings.GetQualityLevel());
		Assert.False(Tick("Button01"));
		EngineHost.Click("Button01");
		Assert.Equal(1, QualitySettings.GetQualityLevel());
		Assert.True(Tick("Button01"));

		EngineHost.Click("Button04");
		Assert.Equal(DecorationLevel.Fastest, GameController.Instance.decorationLevel);
		EngineHost.Click("Button04");
		Assert.Equal(DecorationLevel.Fantastic, GameController.Instance.decorationLevel);

		// Bloom starts enabled; Button03 turns it off, and a second click turns it back on.
		FastBloom lBloom = Camera.main.GetComponent<FastBloom>();
		Assert.True(lBloom.enabled);
		EngineHost.Click("Button03");
		Assert.False(lBloom.enabled);
		EngineHost.Click("Button03");
		Assert.True(lBloom.enabled);

		Assert.True(EngineHost.Click("ManagedButton OptimisationExit"));
		Assert.False(Panel.activeSelf);
		Assert.Equal(1f, Time.timeScale);

		// Opened again, the grid is emptied first: six buttons, their ticks as the bits left them.
		EngineHost.ClickGui("Optimisation");
		EngineHost.RunFrames(1);
		Assert.Equal(6, lGrid.childCount);
		// Button05 is clicked once and the page is opened again, so its tick is rebuilt cleared.
		// Button04, clicked twice earlier, is rebuilt ticked.
		EngineHost.Click("Button05");
		EngineHost.ClickGui("Optimisation");
		EngineHost.RunFrames(1);
		Assert.False(Tick("Button05"));
		Assert.True(Tick("Button04"));
	}

	[Fact]
	public void InitWithSavedBitsAppliesTheirOptionsOutsideAClick()
	{
		TestHost.Start();
		EngineHost.LoadView("Main");
		EngineHost.RunFrames(1);
		// Bits 1 and 4 are the ones Button01 and Button04 set in the first test, so Init applies
		// quality level 2 and Fastest decoration without any click.
		OptimisationManager.Instance.Init(1 << 1 | 1 << 4);
		Assert.Equal(2, QualitySettings.GetQualityLevel());
		Assert.Equal(DecorationLevel.Fastest, GameController.Instance.decorationLevel);
		Assert.Equal(1 << 1 | 1 << 4, OptimisationManager.Instance.m_CurrentBits);
	}

	[Fact]
	public void WithNoBloomOnTheMainCameraTheBloomButtonChangesNothing()
	{
		OpenPage();
		// Object.Destroy takes effect at the end of the frame, which is why a frame is run before
		// the click. With no component to switch off, the bit stays 0 and the tick stays set.
		Object.Destroy(Camera.main.GetComponent<FastBloom>());
		EngineHost.RunFrames(1);
		EngineHost.Click("Button03");
		Assert.True(Tick("Button03"));
		Assert.Equal(0, OptimisationManager.Instance.m_CurrentBits);
	}

	[Fact]
	public void AParticleObjectHidesItselfAsItIsEnabledOnlyWhileGlobalParticlesIsOff()
	{
		TestHost.Start();
		EngineHost.LoadView("Main");
		EngineHost.RunFrames(1);
		GameObject lGrind = HugoController.Instance.m_GrindEffect.gameObject;

		// With the flag false, SetActive(true) on a particle object leaves it inactive. With the
		// flag true, the object stays active.
		OptimisationManager.Instance.m_GlobalParticleToggle = false;
		lGrind.SetActive(true);
		Assert.False(lGrind.activeSelf);

		OptimisationManager.Instance.m_GlobalParticleToggle = true;
		lGrind.SetActive(true);
		Assert.True(lGrind.activeSelf);
	}

	/// <summary>
	/// Adds one event of type T as a child of the timeline and sets its fire time and duration.
	/// </summary>
	static T AddEvent<T>(GameObject timeline, float fireTime, float duration) where T : USEventBase
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.transform.SetParent(timeline.transform, false);
		T lEvent = go.AddComponent<T>();
		lEvent.FireTime = fireTime;
		lEvent.Duration = duration;
		return lEvent;
	}

	[Fact]
	public void ASequenceFadesTheFlashPanelOnItsCurveAndPlaysTheCharactersClipAtItsSpeed()
	{
		TestHost.Start();
		EngineHost.LoadView("Main");
		EngineHost.RunFrames(150);
		Animation lAnimation = HugoController.Instance.m_HugoAnimationManager.m_Animation;

		// As a cutscene's sequence asset holds them: a timeline on the character, the events from 0.5 s.
		GameObject lSequence = new GameObject("Sequence");
		USSequencer lSequencer = lSequence.AddComponent<USSequencer>();
		GameObject lTimeline = new GameObject("Timeline");
		lTimeline.transform.SetParent(lSequence.transform, false);
		lTimeline.AddComponent<USTimelineContainer>().AffectedObject = lAnimation.transform;
		// The fade starts at 0.5 s and lasts 4 s, with red as its colour.
		USNGUIFadeScreenEvent lFade = AddEvent<USNGUIFadeScreenEvent>(lTimeline, 0.5f, 4f);
		lFade.fadeColour = Color.red;
		USCharacterPlayAnimEvent lPlay = AddEvent<USCharacterPlayAnimEvent>(lTimeline, 0.5f, 0.9f);
		lPlay.animationName = "OnFoot_Duck";
		lPlay.wrapMode = WrapMode.Once;
		lPlay.playbackSpeed = 0.5f;
		// A third event names a clip the animation lacks. It must add no state and, as checked at
		// the end, log no error or exception.
		USCharacterPlayAnimEvent lMissing = AddEvent<USCharacterPlayAnimEvent>(lTimeline, 0.5f, 1f);
		lMissing.animationName = "NoSuchClip";
		UIPanel lFlash = UI.Instance.GetPanel("CutsceneFlash");
		AnimationState lState = lAnimation["OnFoot_Duck"];

		lSequencer.Play();
		// Two frames of 0.5 s reach 1.0 s, which is 0.5 s into both events. The fade is at alpha
		// 0.5, and the duck clip, playing at speed 0.5, is at 0.25 s.
		EngineHost.RunFrames(2, 0.5f);
		Assert.True(lFlash.gameObject.activeSelf);
		Assert.Equal(Color.red, UI.Instance.GetSprite("ManagedSprite CutsceneFlash").color);
		Assert.Equal(0.5f, lFlash.alpha, 3);
		Assert.Equal(0.5f, lState.speed);
		Assert.Equal(0.25f, lState.time, 3);
		Assert.Null(lAnimation["NoSuchClip"]);

		// Stop hides the flash panel, stops the animation and rewinds the clip to 0.
		lSequencer.Stop();
		Assert.False(lFlash.gameObject.activeSelf);
		Assert.False(lAnimation.isPlaying);
		Assert.Equal(0f, lState.time);

		// Played again from the start: the fade follows its curve and hides at the end.
		lSequencer.Play();
		// One entry for each 0.5 s frame, starting at the fire time. The alpha rises to 1 over the
		// first second, holds, and falls to 0 over the last second of the 4 s duration.
		float[] lAlpha = { 0f, 0.5f, 1f, 1f, 1f, 1f, 1f, 0.5f, 0f };
		for (int i = 0; i < lAlpha.Length; i++)
		{
			EngineHost.RunFrames(1, 0.5f);
			Assert.Equal(lAlpha[i], lFlash.alpha, 3);
		}
		// The tenth frame lands past the event's end, so the panel is hidden.
		EngineHost.RunFrames(1, 0.5f);
		Assert.False(lFlash.gameObject.activeSelf);
		Assert.DoesNotContain(EngineHost.Log, l => l.StartsWith("Error") || l.StartsWith("Exception"));
	}
}
