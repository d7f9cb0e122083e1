// Stand-in for WellFired's uSequencer, the cutscene timeline plugin: a sequence plays the events below it in time,
// each on the object its timeline names. No editor stands behind it; a sequence is a view or is built in code.
using System;
using UnityEngine;

namespace WellFired
{
	/// <summary>Names an event in the sequencer's menu.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class USequencerEventAttribute : Attribute
	{
		public readonly string EventPath;
		public USequencerEventAttribute(string eventPath) { EventPath = eventPath; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class USequencerFriendlyNameAttribute : Attribute
	{
		public readonly string FriendlyName;
		public USequencerFriendlyNameAttribute(string friendlyName) { FriendlyName = friendlyName; }
	}

	/// <summary>The GUI layer an event draws on; the game names none.</summary>
	public enum UILayer { }

	/// <summary>A timeline: the events below it act on AffectedObject.</summary>
	public class USTimelineContainer : MonoBehaviour
	{
		public Transform AffectedObject;
	}

	/// <summary>
	/// An event on a timeline: fired at FireTime, processed with the time since then for Duration seconds, ended
	/// once past it; a sequence stopped early stops the events it fired.
	/// </summary>
	public abstract class USEventBase : MonoBehaviour
	{
		[SerializeField] float m_FireTime;
		[SerializeField] float m_Duration;
		internal bool m_Fired;
		internal bool m_Ended;

		public float FireTime { get { return m_FireTime; } set { m_FireTime = value; } }
		public float Duration { get { return m_Duration; } set { m_Duration = value; } }

		public GameObject AffectedObject
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					USTimelineContainer lTimeline = t.GetComponent<USTimelineContainer>();
					if (lTimeline != null) return lTimeline.AffectedObject == null ? null : lTimeline.AffectedObject.gameObject;
				}
				return null;
			}
		}

		public abstract void FireEvent();
		public abstract void ProcessEvent(float runningTime);
		public virtual void EndEvent() { }
		public virtual void StopEvent() { }
		public virtual void UndoEvent() { }
	}

	/// <summary>The "send message" event: when fired, sends its action to the timeline's object.</summary>
	public class USSendMessageEvent : USEventBase
	{
		public string action;

		public override void FireEvent() { AffectedObject.SendMessage(action); }
		public override void ProcessEvent(float runningTime) { }
	}

	/// <summary>Plays the events below it: the running time advances with the scaled frame time while it plays.</summary>
	public class USSequencer : MonoBehaviour
	{
		bool m_Playing;
		float m_RunningTime;

		/// <summary>Plays from the start, or on from where it was paused.</summary>
		public void Play()
		{
			m_Playing = true;
		}

		public void Pause()
		{
			m_Playing = false;
		}

		/// <summary>Stops the events that were fired and rewinds to the start.</summary>
		public void Stop()
		{
			foreach (USEventBase e in GetComponentsInChildren<USEventBase>(true))
			{
				if (e.m_Fired) e.StopEvent();
				e.m_Fired = e.m_Ended = false;
			}
			m_Playing = false;
			m_RunningTime = 0f;
		}

		void Update()
		{
			if (!m_Playing) return;
			m_RunningTime += Time.deltaTime;
			foreach (USEventBase e in GetComponentsInChildren<USEventBase>(true))
			{
				float lEventTime = m_RunningTime - e.FireTime;
				if (lEventTime < 0f || e.m_Ended) continue;
				if (!e.m_Fired)
				{
					e.m_Fired = true;
					e.FireEvent();
				}
				if (lEventTime <= e.Duration) e.ProcessEvent(lEventTime);
				else
				{
					e.m_Ended = true;
					e.EndEvent();
				}
			}
		}
	}
}
