// Stand-in for Unity's legacy Animation: named clips (blank: a length and a wrap mode, no curves) whose states'
// time runs with the frame, a non-looping one ending at its length, a queued one starting when the others end.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AnimationClip : Object
	{
		public float length = 1f;
		public WrapMode wrapMode = WrapMode.Default;
	}

	public sealed class AnimationState
	{
		internal AnimationClip m_Clip;

		public string name;
		public float time;
		public float speed = 1f;
		public float weight = 1f;
		public bool enabled;
		public WrapMode wrapMode;

		public AnimationClip clip { get { return m_Clip; } }
		public float length { get { return m_Clip.length; } }

		/// <summary>As Unity's tracked references: true while the state exists.</summary>
		public static implicit operator bool(AnimationState state) { return !ReferenceEquals(state, null); }
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		/// <summary>The clip Play() plays.</summary>
		public AnimationClip clip;
		/// <summary>The clips the inspector lists, each a state of its own name.</summary>
		public AnimationClip[] m_Animations = new AnimationClip[0];
		public WrapMode wrapMode = WrapMode.Default;

		List<AnimationState> m_States;
		readonly List<AnimationState> m_Queue = new List<AnimationState>();

		List<AnimationState> States
		{
			get
			{
				if (m_States == null)
				{
					m_States = new List<AnimationState>();
					if (clip != null) AddClip(clip, clip.name);
					foreach (AnimationClip c in m_Animations)
						if (c != null && this[c.name] == null) AddClip(c, c.name);
				}
				return m_States;
			}
		}

		public AnimationState this[string name] { get { return States.Find(s => s.name == name); } }

		public bool isPlaying { get { return States.Exists(s => s.enabled); } }

		public bool IsPlaying(string name) { return States.Exists(s => s.enabled && s.name == name); }

		public void AddClip(AnimationClip clip, string newName)
		{
			AnimationState s = this[newName];
			if (s == null) States.Add(s = new AnimationState { name = newName });
			s.m_Clip = clip;
			s.wrapMode = clip.wrapMode;
		}

		public AnimationClip GetClip(string name)
		{
			AnimationState s = this[name];
			return s == null ? null : s.m_Clip;
		}


		public bool Play() { return clip != null && Play(clip.name); }

		/// <summary>Stops the others and plays the state; one already playing goes on without rewinding.</summary>
		public bool Play(string animation)
		{
			AnimationState s = this[animation];
			if (s == null)
			{
				Debug.LogError("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			m_Queue.Clear();
			foreach (AnimationState o in States)
				if (o != s) Halt(o);
			if (!s.enabled) s.time = 0f;
			s.enabled = true;
			return true;
		}

		/// <summary>No weights are blended here: the fade ends at once.</summary>
		public void CrossFade(string animation) { Play(animation); }
		public void CrossFade(string animation, float fadeLength) { Play(animation); }

		/// <summary>Plays the state once every other one has ended.</summary>
		public AnimationState CrossFadeQueued(string animation)
		{
			AnimationState s = this[animation];
			if (s == null) return null;
			if (!isPlaying) Play(animation);
			else m_Queue.Add(s);
			return s;
		}

		public void Stop()
		{
			m_Queue.Clear();
			foreach (AnimationState s in States) Halt(s);
		}

		public void Stop(string name)
		{
			AnimationState s = this[name];
			if (s != null) Halt(s);
		}

		/// <summary>Poses the object at the states' times; no rig stands behind the stand-in, so nothing moves.</summary>
		public void Sample() { }

		static void Halt(AnimationState s)
		{
			s.enabled = false;
			s.time = 0f;
		}

		internal void Tick(float deltaTime)
		{
			foreach (AnimationState s in States)
			{
				if (!s.enabled) continue;
				s.time += deltaTime * s.speed;
				WrapMode lMode = s.wrapMode != WrapMode.Default ? s.wrapMode : wrapMode;
				if (lMode == WrapMode.ClampForever) s.time = Mathf.Min(s.time, s.length);
				else if ((lMode == WrapMode.Once || lMode == WrapMode.Default) && s.time >= s.length) Halt(s);
			}
			if (!isPlaying && m_Queue.Count > 0)
			{
				AnimationState lNext = m_Queue[0];
				m_Queue.RemoveAt(0);
				lNext.time = 0f;
				lNext.enabled = true;
			}
		}

		public IEnumerator GetEnumerator() { return new List<AnimationState>(States).GetEnumerator(); }

		/// <summary>For EngineHost.ScreenText: the clips playing on active objects.</summary>
		internal static void Describe(System.Text.StringBuilder text)
		{
			foreach (Animation a in Object.FindObjectsOfType<Animation>())
				foreach (AnimationState s in a.States)
					if (s.enabled) text.AppendLine("== animation " + a.name + ": " + s.name + " ==");
		}
	}
}
