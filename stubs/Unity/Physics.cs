// Stand-in for Unity's physics, plain: axis-aligned box and sphere colliders, ray/line/sphere queries by
// layer mask, the layer collision matrix, trigger enter/stay/exit each fixed step, rigidbody gravity
// and a body resting on the colliders it may collide with.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
		public Vector3 GetPoint(float d) { return origin + direction * d; }
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
		public Rigidbody rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public Collider() { Physics.Colliders.Add(this); }
		public Rigidbody attachedRigidbody
		{
			get { for (Transform t = transform; t != null; t = t.parent) { Rigidbody r = t.GetComponent<Rigidbody>(); if (r != null) return r; } return null; }
		}
		internal bool Active { get { return enabled && !m_bDestroyed && m_rGameObject != null && gameObject.activeInHierarchy; } }
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		public Vector3 ClosestPointOnBounds(Vector3 p) { return bounds.ClosestPoint(p); }
		internal virtual bool Overlaps(Vector3 c, float r) { Vector3 q = bounds.ClosestPoint(c); return (q - c).sqrMagnitude <= r * r; }
		/// <summary>Distance along the ray to the collider's box, or -1.</summary>
		internal float RayDistance(Vector3 o, Vector3 d) { return new Ray(o, d).RayOnBox(bounds); }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero, size = Vector3.one;
		public override Bounds bounds
		{
			// The box keeps its size on the world axes whatever its rotation, unlike Unity, whose
			// bounds enclose the rotated box; the ray, overlap, separation and trigger tests in
			// this stub then all treat a box collider as this axis-aligned box.
			get { Vector3 s = transform.lossyScale; return new Bounds(transform.TransformPoint(center), new Vector3(Mathf.Abs(s.x * size.x), Mathf.Abs(s.y * size.y), Mathf.Abs(s.z * size.z))); }
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); } }
		public override Bounds bounds { get { float r = WorldRadius * 2; return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r)); } }
		internal override bool Overlaps(Vector3 c, float r) { float d = WorldRadius + r; return (transform.TransformPoint(center) - c).sqrMagnitude <= d * d; }
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity = Vector3.zero;
		public bool useGravity = true, isKinematic, freezeRotation;
		internal Vector3? m_vMoveTo;
		internal Quaternion? m_qRotateTo;
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		public void MovePosition(Vector3 p) { m_vMoveTo = p; }
		public void MoveRotation(Quaternion q) { m_qRotateTo = q; }
		public bool SweepTest(Vector3 direction, out RaycastHit hit, float fDistance)
		{
			hit = new RaycastHit();
			Collider rBody = GetComponent<Collider>();
			if (rBody == null) return false;
			Bounds b = rBody.bounds;
			direction = direction.normalized;
			float fBest = float.MaxValue;
			foreach (Collider c in Physics.Solid(rBody))
			{
				Bounds o = c.bounds;
				Bounds grown = new Bounds(o.center, o.size + b.size);
				float d = new Ray(b.center, direction).RayOnBox(grown);
				// hit.normal is left at zero, unlike Unity's SweepTest, which fills in the contact
				// normal.
				if (d >= 0 && d <= fDistance && d < fBest) { fBest = d; hit.collider = c; hit.distance = d; hit.point = b.center + direction * d; }
			}
			return hit.collider != null;
		}
	}

	static class RayBox
	{
		public static float RayOnBox(this Ray r, Bounds b)
		{
			float tMin = 0, tMax = float.MaxValue;
			for (int i = 0; i < 3; ++i)
			{
				if (Mathf.Abs(r.direction[i]) < 1e-8f) { if (r.origin[i] < b.min[i] || r.origin[i] > b.max[i]) return -1; continue; }
				float t1 = (b.min[i] - r.origin[i]) / r.direction[i], t2 = (b.max[i] - r.origin[i]) / r.direction[i];
				tMin = Math.Max(tMin, Math.Min(t1, t2));
				tMax = Math.Min(tMax, Math.Max(t1, t2));
				if (tMin > tMax) return -1;
			}
			return tMin;
		}
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		public const int kDefaultRaycastLayers = ~4;
		internal static readonly List<Collider> Colliders = new List<Collider>();
		static readonly HashSet<int> s_rIgnored = new HashSet<int>();
		static HashSet<Tuple<Collider, Collider>> s_rTouching = new HashSet<Tuple<Collider, Collider>>();

		internal static void Reset() { Colliders.Clear(); s_rIgnored.Clear(); s_rTouching.Clear(); }

		public static void IgnoreLayerCollision(int a, int b, bool bIgnore)
		{
			int k = Math.Min(a, b) * 32 + Math.Max(a, b);
			if (bIgnore) s_rIgnored.Add(k); else s_rIgnored.Remove(k);
		}
		public static bool GetIgnoreLayerCollision(int a, int b) { return s_rIgnored.Contains(Math.Min(a, b) * 32 + Math.Max(a, b)); }

		static IEnumerable<Collider> Query(int iMask)
		{
			return Colliders.ToArray().Where(c => c.Active && (iMask & (1 << c.gameObject.layer)) != 0);
		}

		/// <summary>The solid colliders that a body may collide with: not its own, nor on an ignored layer.</summary>
		internal static IEnumerable<Collider> Solid(Collider rBody)
		{
			Rigidbody rOwn = rBody.attachedRigidbody;
			return Colliders.ToArray().Where(c => c.Active && !c.isTrigger && c.attachedRigidbody != rOwn && !GetIgnoreLayerCollision(c.gameObject.layer, rBody.gameObject.layer));
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float fDistance, int iMask)
		{
			hit = new RaycastHit();
			direction = direction.normalized;
			float fBest = float.MaxValue;
			foreach (Collider c in Query(iMask))
			{
				float d = c.RayDistance(origin, direction);
				// A sphere collider is hit on its bounding box, a collider that contains the
				// origin is hit at distance 0, and the normal always points back along the ray,
				// unlike Unity, which hits the sphere itself, skips colliders around the origin
				// and gives the surface normal.
				if (d >= 0 && d <= fDistance && d < fBest) { fBest = d; hit.collider = c; hit.distance = d; hit.point = origin + direction * d; hit.normal = -direction; }
			}
			return hit.collider != null;
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float fDistance) { return Raycast(origin, direction, out hit, fDistance, kDefaultRaycastLayers); }
		public static bool Raycast(Vector3 origin, Vector3 direction, float fDistance, int iMask) { RaycastHit h; return Raycast(origin, direction, out h, fDistance, iMask); }
		public static bool Raycast(Vector3 origin, Vector3 direction, float fDistance) { RaycastHit h; return Raycast(origin, direction, out h, fDistance); }
		public static bool Raycast(Ray ray, out RaycastHit hit, float fDistance, int iMask) { return Raycast(ray.origin, ray.direction, out hit, fDistance, iMask); }
		public static bool Raycast(Ray ray, out RaycastHit hit, float fDistance) { return Raycast(ray.origin, ray.direction, out hit, fDistance); }
		public static bool Raycast(Ray ray, out RaycastHit hit) { return Raycast(ray.origin, ray.direction, out hit, Mathf.Infinity); }
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hit, int iMask) { return Raycast(start, end - start, out hit, (end - start).magnitude, iMask); }
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hit) { return Linecast(start, end, out hit, kDefaultRaycastLayers); }
		public static bool Linecast(Vector3 start, Vector3 end, int iMask) { RaycastHit h; return Linecast(start, end, out h, iMask); }
		public static bool Linecast(Vector3 start, Vector3 end) { return Linecast(start, end, kDefaultRaycastLayers); }
		public static Collider[] OverlapSphere(Vector3 p, float r, int iMask) { return Query(iMask).Where(c => c.Overlaps(p, r)).ToArray(); }
		public static Collider[] OverlapSphere(Vector3 p, float r) { return OverlapSphere(p, r, kDefaultRaycastLayers); }
		public static bool CheckSphere(Vector3 p, float r, int iMask) { return OverlapSphere(p, r, iMask).Length > 0; }
		public static bool CheckSphere(Vector3 p, float r) { return CheckSphere(p, r, kDefaultRaycastLayers); }

		internal static void Step(float dt)
		{
			foreach (Rigidbody rb in Colliders.ToArray().Where(c => c.Active).Select(c => c.GetComponent<Rigidbody>()).Where(r => r != null).Distinct().ToArray())
			{
				if (rb.m_qRotateTo.HasValue) { rb.rotation = rb.m_qRotateTo.Value; rb.m_qRotateTo = null; }
				if (rb.m_vMoveTo.HasValue) { rb.position = rb.m_vMoveTo.Value; rb.m_vMoveTo = null; }
				if (rb.isKinematic) continue;
				if (rb.useGravity) rb.velocity += gravity * dt;
				rb.position += rb.velocity * dt;
				Collider rBody = rb.GetComponents<Collider>().FirstOrDefault(c => c.Active && !c.isTrigger);
				if (rBody == null) continue;
				// Solid contacts only push the body apart; no OnCollisionEnter, OnCollisionStay or
				// OnCollisionExit is sent, unlike Unity.
				foreach (Collider c in Solid(rBody)) Separate(rb, rBody, c);
			}
			Triggers();
		}

		/// <summary>Pushes the body out of an overlapping solid along the axis of least penetration.</summary>
		static void Separate(Rigidbody rb, Collider rBody, Collider rOther)
		{
			Bounds a = rBody.bounds, b = rOther.bounds;
			if (!a.Intersects(b)) return;
			int iAxis = -1; float fPush = float.MaxValue;
			for (int i = 0; i < 3; ++i)
			{
				float up = b.max[i] - a.min[i], down = a.max[i] - b.min[i];
				float p = up < down ? up : -down;
				if (Mathf.Abs(p) < Mathf.Abs(fPush)) { fPush = p; iAxis = i; }
			}
			Vector3 d = Vector3.zero; d[iAxis] = fPush;
			rb.position += d;
			Vector3 v = rb.velocity;
			if (v[iAxis] * fPush < 0) { v[iAxis] = 0; rb.velocity = v; }
		}

		static void Triggers()
		{
			Collider[] rActive = Colliders.Where(c => c.Active).ToArray();
			HashSet<Tuple<Collider, Collider>> rNow = new HashSet<Tuple<Collider, Collider>>();
			for (int i = 0; i < rActive.Length; ++i)
				for (int j = i + 1; j < rActive.Length; ++j)
				{
					Collider a = rActive[i], b = rActive[j];
					if (!a.isTrigger && !b.isTrigger) continue;
					if (a.attachedRigidbody == b.attachedRigidbody || GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer)) continue;
					if (a.bounds.Intersects(b.bounds)) rNow.Add(Tuple.Create(a, b));
				}
			foreach (Tuple<Collider, Collider> p in rNow)
				Notify(p, s_rTouching.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter");
			foreach (Tuple<Collider, Collider> p in s_rTouching)
				if (!rNow.Contains(p) && p.Item1 != null && p.Item2 != null) Notify(p, "OnTriggerExit");
			s_rTouching = rNow;
		}

		static void Notify(Tuple<Collider, Collider> p, string strMessage)
		{
			if (p.Item1 != null && p.Item2 != null && p.Item1.gameObject.activeInHierarchy) p.Item1.gameObject.SendMessage(strMessage, p.Item2, SendMessageOptions.DontRequireReceiver);
			if (p.Item1 != null && p.Item2 != null && p.Item2.gameObject.activeInHierarchy) p.Item2.gameObject.SendMessage(strMessage, p.Item1, SendMessageOptions.DontRequireReceiver);
		}
	}
}
