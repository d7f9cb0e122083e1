// Stand-in for Unity's AnimationCurve and Keyframe: Hermite interpolation between keys with Unity's wrap modes.
using System;

namespace UnityEngine
{
	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }

	[Serializable]
	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;

		public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}
	}

	[Serializable]
	public class AnimationCurve
	{
		/// <summary>
		/// Unlike Unity, whose keys property hands back a copy of the array, this stub exposes the
		/// array itself, so changing an element changes the curve, and an array assigned here is
		/// used unsorted.
		/// </summary>
		public Keyframe[] keys;
		public WrapMode preWrapMode = WrapMode.ClampForever;
		public WrapMode postWrapMode = WrapMode.ClampForever;

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys ?? new Keyframe[0];
			Array.Sort(this.keys, (a, b) => a.time.CompareTo(b.time));
		}
		public AnimationCurve() : this(new Keyframe[0]) { }

		public int length { get { return keys.Length; } }
		public Keyframe this[int index] { get { return keys[index]; } }

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float slope = (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
		}


		public float Evaluate(float time)
		{
			if (keys.Length == 0) return 0f;
			if (keys.Length == 1) return keys[0].value;
			float start = keys[0].time, end = keys[keys.Length - 1].time, span = end - start;
			if (time < start) time = Wrap(time, start, span, preWrapMode);
			else if (time > end) time = Wrap(time, start, span, postWrapMode);
			int i = 1;
			while (i < keys.Length - 1 && keys[i].time < time) i++;
			Keyframe k0 = keys[i - 1], k1 = keys[i];
			float dt = k1.time - k0.time;
			if (dt <= 0f) return k1.value;
			float m0 = k0.outTangent * dt, m1 = k1.inTangent * dt;
			if (float.IsInfinity(m0) || float.IsInfinity(m1)) return k0.value;
			float s = (time - k0.time) / dt, s2 = s * s, s3 = s2 * s;
			return (2f * s3 - 3f * s2 + 1f) * k0.value + (s3 - 2f * s2 + s) * m0 + (-2f * s3 + 3f * s2) * k1.value + (s3 - s2) * m1;
		}

		static float Wrap(float time, float start, float span, WrapMode mode)
		{
			if (span <= 0f) return start;
			switch (mode)
			{
				case WrapMode.Loop: return start + Mathf.Repeat(time - start, span);
				case WrapMode.PingPong: return start + Mathf.PingPong(time - start, span);
				default: return Mathf.Clamp(time, start, start + span);
			}
		}
	}
}
