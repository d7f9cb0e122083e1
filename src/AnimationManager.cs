using UnityEngine;

/// <summary>
/// Plays the character's clips by name on its legacy Animation. A name with no clip plays nothing.
/// </summary>
public class AnimationManager : MonoBehaviour
{
	public enum ePlayType
	{
		Instant,
		CrossFade,
		CrossFadeQueue
	}

	/// <summary>
	/// The states of one clip name, run at one speed.
	/// </summary>
	public class AnimationGrouping
	{
		private readonly AnimationState m_State;

		public AnimationGrouping(AnimationState pState)
		{
			m_State = pState;
		}

		public void SetAnimGroupSpeed(float pSpeed)
		{
			m_State.speed = pSpeed;
		}
	}

	public Animation m_Animation;

	/// <summary>
	/// The clip playing now; empty when none is.
	/// </summary>
	public string CurrentAnimation
	{
		get
		{
			foreach (AnimationState lState in m_Animation)
			{
				if (lState.enabled)
				{
					return lState.name;
				}
			}
			return string.Empty;
		}
	}

	public bool AnimationExists(string pName)
	{
		return m_Animation[pName] != null;
	}

	public AnimationGrouping FindAnimation(string pName)
	{
		AnimationState lState = m_Animation[pName];
		return lState == null ? null : new AnimationGrouping(lState);
	}

	public AnimationState GetAnimationState(string pName)
	{
		return m_Animation[pName];
	}

	/// <summary>
	/// The clip of that name; null if the character has none.
	/// </summary>
	public AnimationClip FindAnimationClip(string pName)
	{
		return m_Animation.GetClip(pName);
	}

	public void PlayAnimationInstant(string pName)
	{
		PlayAnimation(ePlayType.Instant, pName);
	}

	/// <summary>
	/// Fades to the clip; pRestart plays it from its start even when it is playing already.
	/// </summary>
	public void PlayAnimation(string pName, bool pRestart)
	{
		if (pRestart)
		{
			m_Animation.Stop(pName);
		}
		PlayAnimation(ePlayType.CrossFade, pName);
	}

	public void PlayAnimation(ePlayType pType, string pName)
	{
		if (!AnimationExists(pName))
		{
			return;
		}
		switch (pType)
		{
		case ePlayType.Instant:
			m_Animation.Play(pName);
			break;
		case ePlayType.CrossFade:
			m_Animation.CrossFade(pName);
			break;
		case ePlayType.CrossFadeQueue:
			m_Animation.CrossFadeQueued(pName);
			break;
		}
	}

	public bool IsPlaying(string pName)
	{
		return m_Animation.IsPlaying(pName);
	}

	/// <summary>
	/// Whether a clip whose name begins with pName plays ("OnFoot_Jump" covers "OnFoot_JumpAscending").
	/// </summary>
	public bool IsPlayingTypeOf(string pName)
	{
		return CurrentAnimation.StartsWith(pName);
	}

	public bool IsPlayingAnyAnim()
	{
		return m_Animation.isPlaying;
	}

	public void Stop()
	{
		m_Animation.Stop();
	}
}
