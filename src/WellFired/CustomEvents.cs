/*
 * Two uSequencer cutscene events. The first plays a named clip on the Hugo controller's Animation
 * component. While the sequence runs, it sets the clip time from the time value passed to
 * ProcessEvent and samples the pose, so the character shows the matching frame. The second drives
 * the alpha of the CutsceneFlash UI panel from an animation curve evaluated at that passed time.
 * It shows the panel on first use and hides it on end, stop or undo.
 */
using UnityEngine;
using WellFired;

namespace WellFired
{
    [USequencerEvent("BrivaRo/Play Animation")]
    [USequencerFriendlyName("Play Animation (Character)")]
    public class USCharacterPlayAnimEvent : USEventBase
    {
        public WrapMode wrapMode;

        AnimationClip animationClip;
        public string animationName = string.Empty;

        public float playbackSpeed = 1.0f;

        /// <summary>
        /// For non-looping modes, keeps the event length equal to the clip at the current speed; a
        /// 2 s clip at speed 2 lasts 1 s. Does nothing until FireEvent has found the clip.
        /// </summary>
        public void Update()
        {
            if (wrapMode != WrapMode.Loop)
                if (animationClip != null)
                    Duration = animationClip.length / playbackSpeed;
        }

        public override void FireEvent()
        {
            // The clip is looked up by name on each fire; an unknown name leaves animationClip
            // null, so Update and ProcessEvent do nothing.
            animationClip = SingletonMonoBehaviour<HugoController>.Instance.m_HugoAnimationManager.FindAnimationClip(animationName);

            if (!animationClip)
                return;

            Animation anim = SingletonMonoBehaviour<HugoController>.Instance.m_HugoAnimationManager.m_Animation;
            if (!anim)
            {
                Debug.Log("Attempting to play an animation on a GameObject without an Animation Component from USPlayAnimEvent.FireEvent");
                return;
            }
            anim.wrapMode = wrapMode;
            anim.Play(animationClip.name);

            // The state is found by clip name after Play, and its speed is set there.
            AnimationState state = anim[animationClip.name];
            if (!state)
                return;

            state.speed = playbackSpeed;
        }

        public override void ProcessEvent(float deltaTime)
        {
            #region Get the Animation
            Animation anim = null;
            if (SingletonMonoBehaviour<HugoController>.Instance != null && SingletonMonoBehaviour<HugoController>.Instance.m_HugoAnimationManager != null)
                anim = SingletonMonoBehaviour<HugoController>.Instance.m_HugoAnimationManager.m_Animation;
            if (!animationClip)
                return;

            // Falls back to adding an Animation component on AffectedObject, not on Hugo.
            if (!anim)
            {
                Debug.LogError("Trying to play an animation : " + animationClip.name + " but : " + AffectedObject + " doesn't have an animation component, we will add one, this time, though you should add it manually");
                anim = AffectedObject.AddComponent<Animation>();
            }

            if (anim[animationClip.name] == null)
            {
                Debug.LogError("Trying to play an animation : " + animationClip.name + " but it isn't in the animation list. I will add it, this time, though you should add it manually.");
                anim.AddClip(animationClip, animationClip.name);
            }

            AnimationState animState = anim[animationClip.name];
            #endregion

            if (!anim.IsPlaying(animationClip.name))
            {
                anim.wrapMode = wrapMode;
                anim.Play(animationClip.name);
            }

            animState.speed = playbackSpeed;
            // Clip time is the passed time multiplied by speed; 0.5 at speed 2 samples the clip at
            // 1.0 s.
            animState.time = deltaTime * playbackSpeed;
            // Enabling the state only around Sample poses the object at that exact time, then
            // disabling it keeps the animation system from advancing it on its own.
            animState.enabled = true;
            anim.Sample();
            animState.enabled = false;
        }

        public override void StopEvent()
        {
            // Stops every clip on Hugo's Animation, not only this event's, and only when
            // AffectedObject exists.
            if (!AffectedObject)
                return;

            if (SingletonMonoBehaviour<HugoController>.Instance != null && SingletonMonoBehaviour<HugoController>.Instance.m_HugoAnimationManager != null)
            {
                Animation anim = SingletonMonoBehaviour<HugoController>.Instance.m_HugoAnimationManager.m_Animation;
                if (anim)
                {
                    anim.Stop();
                }
            }
        }
    }
}

[USequencerEvent("BrivaRo/NGUI Fade Screen")]
[USequencerFriendlyName("NGUI Fade Screen")]
public class USNGUIFadeScreenEvent : USEventBase
{
    public UILayer uiLayer;
    /// <summary>
    /// The default curve fades in over the first second, holds at full until 3 s and fades out by 4
    /// s.
    /// </summary>
    public AnimationCurve fadeCurve = new AnimationCurve(new Keyframe[] { new Keyframe(0.0f, 0.0f), new Keyframe(1.0f, 1.0f), new Keyframe(3.0f, 1.0f), new Keyframe(4.0f, 0.0f) });
    public static Texture2D texture = null;
    public Color fadeColour = Color.black;
    float currentCurveSampleTime;
    UIPanel m_FadePanel = null;

    public override void FireEvent()
    {
        // The Application.isPlaying guards keep editor preview outside play mode from touching the
        // UI singletons.
        if (Application.isPlaying)
        {
            Setup();
            m_FadePanel.alpha = 0.0f;
        }
    }

    public override void ProcessEvent(float deltaTime)
    {
        if (Application.isPlaying)
        {
            Setup();
            currentCurveSampleTime = deltaTime;
            float currentCurveValue = fadeCurve.Evaluate(currentCurveSampleTime);
            // Clamped to 0..1, since curve keys may go outside the panel's alpha range.
            currentCurveValue = Mathf.Min(Mathf.Max(0.0f, currentCurveValue), 1.0f);
            m_FadePanel.alpha = currentCurveValue;
        }
    }

    public override void EndEvent()
    {
        if (Application.isPlaying)
        {
            SingletonMonoBehaviour<UI>.Instance.DisplayPanel("CutsceneFlash", false);
            // Clearing the reference makes the next FireEvent or ProcessEvent call Setup, which
            // displays the panel again.
            m_FadePanel = null;
        }
    }

    public override void StopEvent()
    {
        // Stopping resets the alpha and hides the panel exactly as undo does.
        UndoEvent();
    }

    public override void UndoEvent()
    {
        if (Application.isPlaying)
        {
            Setup();
            currentCurveSampleTime = 0;
            m_FadePanel.alpha = 0.0f;
            SingletonMonoBehaviour<UI>.Instance.DisplayPanel("CutsceneFlash", false);
            m_FadePanel = null;
        }
    }

    void Setup()
    {
        // Only the first call after a reset shows the panel and tints its sprite, so a changed
        // fadeColour takes effect on the next display.
        if (m_FadePanel == null)
        {
            m_FadePanel = SingletonMonoBehaviour<UI>.Instance.DisplayPanel("CutsceneFlash", true);

            UISprite fadeSprite = SingletonMonoBehaviour<UI>.Instance.GetSprite("ManagedSprite CutsceneFlash");
            fadeSprite.color = fadeColour;
        }
    }
}
