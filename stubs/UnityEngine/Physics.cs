// Stand-in for UnityEngine physics (engine replacement; no rendering): colliders, ray and sphere queries by layer mask, trigger enter messages, CharacterController, Rigidbody.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

	[Flags]
	public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

	public struct LayerMask
	{
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "", "Building" };

		public int value;

		public static implicit operator int(LayerMask m) { return m.value; }

		public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }

		/// <summary>
		/// Only the names in this fixed table resolve, and an unknown name gives -1. Unity instead
		/// reads user layer names from the project's settings.
		/// </summary>
		public static int NameToLayer(string name) { return string.IsNullOrEmpty(name) ? -1 : Array.IndexOf(names, name); }
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Collider collider;

		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	// Every collider is a convex core (a box, a point or a segment, in world space) grown by a radius.
	public abstract class Collider : Component
	{
		internal static readonly List<Collider> all = new List<Collider>();

		[SerializeField] bool m_Enabled = true;
		public bool isTrigger;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

		internal override void OnAttached() { all.Add(this); }

		internal override void OnDetached() { all.Remove(this); Physics.Forget(this); }

		internal bool Live { get { return m_Enabled && !destroyed && go != null && go.activeInHierarchy; } }

		internal abstract Vector3 CoreClosest(Vector3 p);

		internal abstract float Radius { get; }

		internal abstract bool RayCore(Vector3 o, Vector3 d, out float t);

		internal abstract Vector3 CoreStart { get; }

		internal abstract float Extent { get; }

		internal static float MaxAbs(Vector3 v) { return Math.Max(Math.Abs(v.x), Math.Max(Math.Abs(v.y), Math.Abs(v.z))); }

		internal static Vector3 OnSegment(Vector3 a, Vector3 b, Vector3 p)
		{
			Vector3 ab = b - a;
			float len = Vector3.Dot(ab, ab);
			float t = len < 1e-12f ? 0f : Mathf.Clamp01(Vector3.Dot(p - a, ab) / len);
			return a + ab * t;
		}

		// Ray against a capsule (segment a-b, radius r): nearest entry distance, none if the origin is inside.
		internal static bool RayCapsule(Vector3 o, Vector3 d, Vector3 a, Vector3 b, float r, out float t)
		{
			t = float.PositiveInfinity;
			if ((o - OnSegment(a, b, o)).sqrMagnitude <= r * r)
				return false;
			RaySphere(o, d, a, r, ref t);
			RaySphere(o, d, b, r, ref t);
			Vector3 ba = b - a, oa = o - a;
			float baba = Vector3.Dot(ba, ba), bard = Vector3.Dot(ba, d), baoa = Vector3.Dot(ba, oa);
			float A = baba - bard * bard;
			if (baba > 1e-12f && A > 1e-9f)
			{
				float B = baba * Vector3.Dot(oa, d) - baoa * bard;
				float C = baba * Vector3.Dot(oa, oa) - baoa * baoa - r * r * baba;
				float h = B * B - A * C;
				if (h >= 0f)
				{
					float tc = (-B - (float)Math.Sqrt(h)) / A;
					float y = baoa + tc * bard;
					if (tc >= 0f && y > 0f && y < baba && tc < t)
						t = tc;
				}
			}
			return !float.IsPositiveInfinity(t);
		}

		static void RaySphere(Vector3 o, Vector3 d, Vector3 c, float r, ref float t)
		{
			Vector3 oc = o - c;
			float b = Vector3.Dot(oc, d), h = b * b - (Vector3.Dot(oc, oc) - r * r);
			if (h < 0f)
				return;
			float ts = -b - (float)Math.Sqrt(h);
			if (ts >= 0f && ts < t)
				t = ts;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		Vector3 Half { get { Vector3 s = Vector3.Scale(size, transform.lossyScale); return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)) * 0.5f; } }

		internal override float Radius { get { return 0f; } }

		internal override Vector3 CoreStart { get { return transform.TransformPoint(center); } }

		internal override float Extent { get { return Half.magnitude; } }

		internal override Vector3 CoreClosest(Vector3 p)
		{
			Quaternion rot = transform.rotation;
			Vector3 c = transform.TransformPoint(center), h = Half;
			Vector3 l = Quaternion.Inverse(rot) * (p - c);
			l = new Vector3(Mathf.Clamp(l.x, -h.x, h.x), Mathf.Clamp(l.y, -h.y, h.y), Mathf.Clamp(l.z, -h.z, h.z));
			return c + rot * l;
		}

		// Slab test in the box's frame (rotation keeps lengths, the scale is in the half extents).
		internal override bool RayCore(Vector3 o, Vector3 d, out float t)
		{
			Quaternion inv = Quaternion.Inverse(transform.rotation);
			Vector3 lo = inv * (o - transform.TransformPoint(center)), ld = inv * d, h = Half;
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				float oi = i == 0 ? lo.x : i == 1 ? lo.y : lo.z, di = i == 0 ? ld.x : i == 1 ? ld.y : ld.z, hi = i == 0 ? h.x : i == 1 ? h.y : h.z;
				if (Math.Abs(di) < 1e-9f)
				{
					if (oi < -hi || oi > hi)
					{
						t = 0f;
						return false;
					}
					continue;
				}
				float t1 = (-hi - oi) / di, t2 = (hi - oi) / di;
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
			}
			t = near;
			return near <= far && near >= 0f;
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;

		internal override float Radius { get { return radius * MaxAbs(transform.lossyScale); } }

		internal override Vector3 CoreStart { get { return transform.TransformPoint(center); } }

		internal override Vector3 CoreClosest(Vector3 p) { return CoreStart; }

		internal override float Extent { get { return Radius; } }

		internal override bool RayCore(Vector3 o, Vector3 d, out float t)
		{
			Vector3 c = CoreStart;
			return RayCapsule(o, d, c, c, Radius, out t);
		}
	}

	// A capsule upright along the transform's Y axis; Move shifts the transform plainly, with no collision response.
	public class CharacterController : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		public float height = 2f;

		internal override float Radius { get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.z)); } }

		void Segment(out Vector3 a, out Vector3 b)
		{
			float r = Radius, half = Math.Max(0f, height * Math.Abs(transform.lossyScale.y) * 0.5f - r);
			Vector3 c = transform.TransformPoint(center), up = transform.rotation * Vector3.up;
			a = c - up * half;
			b = c + up * half;
		}

		internal override Vector3 CoreStart { get { return transform.TransformPoint(center); } }

		internal override float Extent { get { Vector3 s = transform.lossyScale; return Math.Max(Radius, height * Math.Abs(s.y) * 0.5f); } }

		internal override Vector3 CoreClosest(Vector3 p)
		{
			Vector3 a, b;
			Segment(out a, out b);
			return OnSegment(a, b, p);
		}

		internal override bool RayCore(Vector3 o, Vector3 d, out float t)
		{
			Vector3 a, b;
			Segment(out a, out b);
			return RayCapsule(o, d, a, b, Radius, out t);
		}

		/// <summary>
		/// The result is always None here. Unity reports Sides, Above or Below when the move
		/// touches something.
		/// </summary>
		public CollisionFlags Move(Vector3 motion)
		{
			transform.position += motion;
			return CollisionFlags.None;
		}
	}

	public class Rigidbody : Component
	{
		public bool isKinematic;
		public bool useGravity = true;
		public float mass = 1f;
		public Vector3 velocity;
		public Vector3 angularVelocity;

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			if (isKinematic)
				return;
			if (mode == ForceMode.Force || mode == ForceMode.Impulse)
				force /= mass;
			if (mode == ForceMode.Force || mode == ForceMode.Acceleration)
				force *= Time.deltaTime;
			velocity += force;
		}

		// Pushes away from the explosion with linear falloff over the radius; straight up when at the centre.
		public void AddExplosionForce(float force, Vector3 explosionPosition, float radius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
		{
			Vector3 d = position - explosionPosition;
			float dist = d.magnitude;
			if (radius > 0f && dist > radius)
				return;
			d.y += upwardsModifier;
			Vector3 dir = d.sqrMagnitude < 1e-8f ? Vector3.up : d.normalized;
			AddForce(dir * force * (radius > 0f ? 1f - dist / radius : 1f), mode);
		}
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);
		public const int AllLayers = ~0;

		static readonly HashSet<long> touching = new HashSet<long>();

		static IEnumerable<Collider> Candidates(int mask)
		{
			foreach (Collider c in Collider.all.ToArray())
				if ((mask & (1 << c.gameObject.layer)) != 0 && c.Live)
					yield return c;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit hit;
			return Raycast(origin, direction, out hit, maxDistance, layerMask);
		}

		// Nearest collider along the ray within maxDistance; a collider holding the origin is not hit.
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = new RaycastHit();
			Vector3 d = direction.normalized;
			if (d == Vector3.zero)
				return false;
			float best = maxDistance;
			foreach (Collider c in Candidates(layerMask))
			{
				float t;
				if (c.RayCore(origin, d, out t) && t <= best)
				{
					best = t;
					hitInfo.collider = c;
				}
			}
			if (hitInfo.collider == null)
				return false;
			hitInfo.distance = best;
			hitInfo.point = origin + d * best;
			return true;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
		{
			List<Collider> found = new List<Collider>();
			foreach (Collider c in Candidates(layerMask))
				if ((c.CoreClosest(position) - position).magnitude <= radius + c.Radius)
					found.Add(c);
			return found.ToArray();
		}

		public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers)
		{
			foreach (Collider c in Candidates(layerMask))
				if ((c.CoreClosest(position) - position).magnitude <= radius + c.Radius)
					return true;
			return false;
		}

		// Distance between two convex cores by alternating closest points, then compared with both radii.
		static bool Overlap(Collider a, Collider b)
		{
			Vector3 p = a.CoreStart, q = b.CoreClosest(p);
			for (int i = 0; i < 24; i++)
			{
				p = a.CoreClosest(q);
				q = b.CoreClosest(p);
			}
			return (p - q).magnitude <= a.Radius + b.Radius + 1e-3f;
		}

		static Component Body(Collider c)
		{
			for (Transform t = c.transform; t != null; t = t.parent)
			{
				Component b = t.gameObject.GetComponent<Rigidbody>();
				if (b == null)
					b = t.gameObject.GetComponent<CharacterController>();
				if (b != null)
					return b;
			}
			return null;
		}

		static long Key(Collider a, Collider b) { return ((long)a.GetInstanceID() << 32) | (uint)b.GetInstanceID(); }

		internal static void Forget(Collider c)
		{
			touching.RemoveWhere(k => (int)(k >> 32) == c.GetInstanceID() || (int)k == c.GetInstanceID());
		}

		// Called by the player loop each frame: OnTriggerEnter(other) goes to both objects when a trigger starts
		// to touch another collider, if one of them moves with a Rigidbody or CharacterController (as in the engine).
		internal static void Simulate()
		{
			List<Collider> live = new List<Collider>();
			foreach (Collider c in Collider.all)
				if (c.Live)
					live.Add(c);
			int n = live.Count;
			Vector3[] centre = new Vector3[n];
			float[] extent = new float[n];
			for (int i = 0; i < n; i++)
			{
				centre[i] = live[i].CoreStart;
				extent[i] = live[i].Extent;
			}
			HashSet<long> now = new HashSet<long>();
			List<Collider[]> entered = new List<Collider[]>();
			for (int i = 0; i < n; i++)
			{
				Collider trig = live[i];
				if (!trig.isTrigger)
					continue;
				Component tb = null;
				bool tbKnown = false;
				for (int j = 0; j < n; j++)
				{
					Collider other = live[j];
					if (j == i || (other.isTrigger && j < i) || (centre[i] - centre[j]).magnitude > extent[i] + extent[j])
						continue;
					if (!tbKnown)
					{
						tb = Body(trig);
						tbKnown = true;
					}
					Component ob = Body(other);
					if ((tb == null && ob == null) || tb == ob || !Overlap(trig, other))
						continue;
					long key = Key(trig, other);
					now.Add(key);
					if (!touching.Contains(key))
						entered.Add(new Collider[] { trig, other });
				}
			}
			// Only enter messages come from here. Unity also sends OnTriggerStay while touching
			// and OnTriggerExit when the pair separates.
			touching.Clear();
			touching.UnionWith(now);
			foreach (Collider[] pair in entered)
			{
				if (pair[0].Live && pair[1].Live)
					pair[0].gameObject.SendMessage("OnTriggerEnter", pair[1], SendMessageOptions.DontRequireReceiver);
				if (pair[0].Live && pair[1].Live)
					pair[1].gameObject.SendMessage("OnTriggerEnter", pair[0], SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
