// Stand-in for Unity's physics queries: box, sphere and capsule colliders with layers and triggers, and the
// sphere and capsule casts the game calls, swept against them (no rigid bodies, no simulation).
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Bounds
	{
		public Vector3 center;
		public Vector3 extents;

		public Bounds(Vector3 center, Vector3 size)
		{
			this.center = center;
			extents = size * 0.5f;
		}

		public Vector3 size { get { return extents * 2f; } }
		public Vector3 min { get { return center - extents; } }
		public Vector3 max { get { return center + extents; } }

		public bool Intersects(Bounds b)
		{
			Vector3 lMin = min, lMax = max, bMin = b.min, bMax = b.max;
			return lMin.x <= bMax.x && lMax.x >= bMin.x && lMin.y <= bMax.y && lMax.y >= bMin.y && lMin.z <= bMax.z && lMax.z >= bMin.z;
		}
	}

	public struct RaycastHit
	{
		internal Collider m_Collider;

		public Vector3 point;
		public Vector3 normal;
		public float distance;

		public Collider collider { get { return m_Collider; } }
		public Transform transform { get { return m_Collider == null ? null : m_Collider.transform; } }
	}

	/// <summary>The base of the colliders: its layer is its object's, and it is found only while enabled on an active object.</summary>
	public abstract class Collider : Component
	{
		internal bool m_Enabled = true;

		public bool isTrigger;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

		/// <summary>The world box around the collider.</summary>
		public abstract Bounds bounds { get; }

		/// <summary>The point of the collider nearest to p (p itself when inside).</summary>
		public abstract Vector3 ClosestPoint(Vector3 position);

		internal static float MaxAbs(Vector3 v) { return Mathf.Max(Mathf.Abs(v.x), Mathf.Max(Mathf.Abs(v.y), Mathf.Abs(v.z))); }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		Vector3 HalfExtents { get { return Vector3.Scale(size, transform.lossyScale) * 0.5f; } }

		public override Bounds bounds
		{
			get
			{
				Quaternion r = transform.rotation;
				Vector3 h = HalfExtents, lExtents = Vector3.zero;
				for (int i = 0; i < 3; i++)
				{
					Vector3 lAxis = r * Axis(i) * Mathf.Abs(h[i]);
					lExtents += new Vector3(Mathf.Abs(lAxis.x), Mathf.Abs(lAxis.y), Mathf.Abs(lAxis.z));
				}
				return new Bounds(transform.TransformPoint(center), lExtents * 2f);
			}
		}

		public override Vector3 ClosestPoint(Vector3 position)
		{
			Quaternion r = transform.rotation;
			Vector3 c = transform.TransformPoint(center), h = HalfExtents, d = position - c, q = c;
			for (int i = 0; i < 3; i++)
			{
				Vector3 lAxis = r * Axis(i);
				q += lAxis * Mathf.Clamp(Vector3.Dot(d, lAxis), -Mathf.Abs(h[i]), Mathf.Abs(h[i]));
			}
			return q;
		}

		static Vector3 Axis(int i) { return i == 0 ? Vector3.right : i == 1 ? Vector3.up : Vector3.forward; }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;

		float WorldRadius { get { return radius * MaxAbs(transform.lossyScale); } }

		public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.one * WorldRadius * 2f); } }

		public override Vector3 ClosestPoint(Vector3 position)
		{
			Vector3 c = transform.TransformPoint(center), d = position - c;
			return d.magnitude <= WorldRadius ? position : c + d.normalized * WorldRadius;
		}
	}

	/// <summary>Along its direction (0 x, 1 y, 2 z): a segment with rounded ends, height including them.</summary>
	public class CapsuleCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		public float height = 2f;
		public int direction = 1;

		void Segment(out Vector3 a, out Vector3 b, out float r)
		{
			Vector3 s = transform.lossyScale, lAxis = direction == 0 ? Vector3.right : direction == 2 ? Vector3.forward : Vector3.up;
			float lLength = Mathf.Abs(s[direction]) * height;
			r = radius * Mathf.Max(Mathf.Abs(s[(direction + 1) % 3]), Mathf.Abs(s[(direction + 2) % 3]));
			float lHalf = Mathf.Max(0f, lLength * 0.5f - r);
			Vector3 c = transform.TransformPoint(center), u = transform.rotation * lAxis;
			a = c - u * lHalf;
			b = c + u * lHalf;
		}

		public override Bounds bounds
		{
			get
			{
				Vector3 a, b;
				float r;
				Segment(out a, out b, out r);
				Vector3 lMin = Vector3.Min(a, b) - Vector3.one * r, lMax = Vector3.Max(a, b) + Vector3.one * r;
				return new Bounds((lMin + lMax) * 0.5f, lMax - lMin);
			}
		}

		public override Vector3 ClosestPoint(Vector3 position)
		{
			Vector3 a, b;
			float r;
			Segment(out a, out b, out r);
			Vector3 q = Physics.OnSegment(a, b, position), d = position - q;
			return d.magnitude <= r ? position : q + d.normalized * r;
		}
	}

	public static class Physics
	{
		const float kSkin = 0.0001f;

		static readonly List<Collider> s_Colliders = new List<Collider>();

		internal static void Register(Collider c) { s_Colliders.Add(c); }
		internal static void Reset() { s_Colliders.Clear(); }

		/// <summary>The first collider in the way, not counting those the sphere overlaps where it starts.</summary>
		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = default(RaycastHit);
			bool lFound = false;
			foreach (RaycastHit h in Cast(origin, origin, radius, direction, maxDistance, layerMask))
			{
				if (h.distance <= 0f || (lFound && h.distance >= hitInfo.distance)) continue;
				hitInfo = h;
				lFound = true;
			}
			return lFound;
		}

		/// <summary>Every collider in the way; one that overlaps the sphere where it starts is hit at distance 0, point zero.</summary>
		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask)
		{
			return Cast(origin, origin, radius, direction, maxDistance, layerMask).ToArray();
		}

		public static RaycastHit[] CapsuleCastAll(Vector3 point1, Vector3 point2, float radius, Vector3 direction, float maxDistance, int layerMask)
		{
			return Cast(point1, point2, radius, direction, maxDistance, layerMask).ToArray();
		}

		internal static Vector3 OnSegment(Vector3 a, Vector3 b, Vector3 p)
		{
			Vector3 ab = b - a;
			float lLength = ab.sqrMagnitude;
			return lLength < 1e-12f ? a : a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / lLength);
		}

		/// <summary>The shortest distance from the segment to the collider, with the collider's point there.</summary>
		static float Distance(Collider c, Vector3 a, Vector3 b, out Vector3 point)
		{
			float lLow = 0f, lHigh = 1f;
			if ((b - a).sqrMagnitude > 1e-12f)
			{
				// The distance to a convex shape is convex along the segment: narrow down on its least.
				for (int i = 0; i < 40; i++)
				{
					float m1 = lLow + (lHigh - lLow) / 3f, m2 = lHigh - (lHigh - lLow) / 3f;
					if (PointDistance(c, Vector3.LerpUnclamped(a, b, m1)) <= PointDistance(c, Vector3.LerpUnclamped(a, b, m2))) lHigh = m2;
					else lLow = m1;
				}
			}
			Vector3 p = Vector3.LerpUnclamped(a, b, (lLow + lHigh) * 0.5f);
			point = c.ClosestPoint(p);
			return (p - point).magnitude;
		}

		static float PointDistance(Collider c, Vector3 p) { return (p - c.ClosestPoint(p)).magnitude; }

		/// <summary>
		/// Sweeps the segment a-b, grown by radius, along direction: each step moves it as far as it can go
		/// without touching the collider, until it touches or passes maxDistance.
		/// </summary>
		static List<RaycastHit> Cast(Vector3 a, Vector3 b, float radius, Vector3 direction, float maxDistance, int layerMask)
		{
			List<RaycastHit> lHits = new List<RaycastHit>();
			Vector3 d = direction.normalized;
			if (d == Vector3.zero) return lHits;
			float lReach = Mathf.Min(maxDistance, 1e6f);
			Vector3 lMin = Vector3.Min(Vector3.Min(a, b), Vector3.Min(a + d * lReach, b + d * lReach)) - Vector3.one * radius;
			Vector3 lMax = Vector3.Max(Vector3.Max(a, b), Vector3.Max(a + d * lReach, b + d * lReach)) + Vector3.one * radius;
			Bounds lSwept = new Bounds((lMin + lMax) * 0.5f, lMax - lMin);
			s_Colliders.RemoveAll(c => c.m_Destroyed);
			foreach (Collider c in s_Colliders.ToArray())
			{
				GameObject go = c.gameObject;
				if (!c.m_Enabled || go.m_IsAsset || !go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0 || !lSwept.Intersects(c.bounds)) continue;
				Vector3 lPoint;
				float lGap = Distance(c, a, b, out lPoint) - radius;
				if (lGap <= 0f)
				{
					lHits.Add(new RaycastHit { m_Collider = c, distance = 0f, point = Vector3.zero, normal = -d });
					continue;
				}
				float t = 0f;
				for (int i = 0; i < 100 && t <= lReach; i++)
				{
					if (lGap <= kSkin)
					{
						Vector3 lCentre = OnSegment(a + d * t, b + d * t, lPoint);
						lHits.Add(new RaycastHit { m_Collider = c, distance = t, point = lPoint, normal = (lCentre - lPoint).normalized });
						break;
					}
					t += lGap;
					lGap = Distance(c, a + d * t, b + d * t, out lPoint) - radius;
				}
			}
			return lHits;
		}
	}
}
