// Stand-in for the Unity engine (UnityEngine.Physics): queries against the colliders' world boxes, no dynamics.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics
	{
		public const int DefaultRaycastLayers = ~4, AllLayers = -1;
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		public static bool queriesHitTriggers = true;
		static readonly HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>();

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit hit;
			return Raycast(origin, direction, out hit, maxDistance, layerMask);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Nearest(Cast(origin, direction, maxDistance, layerMask, Vector3.zero), out hitInfo);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(origin, direction, maxDistance, layerMask, Vector3.zero).ToArray();
		}

		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return RaycastAll(ray.origin, ray.direction, maxDistance, layerMask);
		}

		public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit hit;
			return Linecast(start, end, out hit, layerMask);
		}

		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask);
		}

		// A sphere cast is a ray cast against the boxes grown by the radius.
		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Nearest(Cast(origin, direction, maxDistance, layerMask, Vector3.one * radius), out hitInfo);
		}

		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(origin, direction, maxDistance, layerMask, Vector3.one * radius).ToArray();
		}

		public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return SphereCastAll(ray.origin, radius, ray.direction, maxDistance, layerMask);
		}

		// A capsule cast sweeps the capsule's box (point1..point2 grown by the radius) from its middle.
		public static bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit hit;
			return CapsuleCast(point1, point2, radius, direction, out hit, maxDistance, layerMask);
		}

		public static bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Nearest(CapsuleCastAll(point1, point2, radius, direction, maxDistance, layerMask), out hitInfo);
		}

		public static RaycastHit[] CapsuleCastAll(Vector3 point1, Vector3 point2, float radius, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			Vector3 d = point2 - point1, pad = new Vector3(Math.Abs(d.x), Math.Abs(d.y), Math.Abs(d.z)) * 0.5f + Vector3.one * radius;
			return Cast((point1 + point2) * 0.5f, direction, maxDistance, layerMask, pad).ToArray();
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
		{
			var found = new List<Collider>();
			foreach (Collider c in Candidates(layerMask))
				if ((c.bounds.ClosestPoint(position) - position).sqrMagnitude <= radius * radius) found.Add(c);
			return found.ToArray();
		}

		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
		{
			if (ignore) { ignored.Add((collider1, collider2)); ignored.Add((collider2, collider1)); }
			else { ignored.Remove((collider1, collider2)); ignored.Remove((collider2, collider1)); }
		}

		static IEnumerable<Collider> Candidates(int layerMask)
		{
			foreach (Collider c in Object.Live<Collider>())
				if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && (!c.isTrigger || queriesHitTriggers)) yield return c;
		}

		static bool Nearest(IEnumerable<RaycastHit> hits, out RaycastHit hitInfo)
		{
			hitInfo = default(RaycastHit);
			bool any = false;
			foreach (RaycastHit h in hits)
				if (!any || h.distance < hitInfo.distance) { hitInfo = h; any = true; }
			return any;
		}

		// Slab test of the ray against each box grown by pad; as in Unity, a box the cast starts inside is not hit.
		static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, Vector3 pad)
		{
			var hits = new List<RaycastHit>();
			float len = direction.magnitude;
			if (len < 1e-12f) return hits;
			Vector3 dir = direction / len;
			foreach (Collider c in Candidates(layerMask))
			{
				Bounds b = c.bounds;
				Vector3 lo = b.min - pad, hi = b.max + pad;
				float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
				int axis = 0;
				float sign = 0f;
				bool miss = false;
				for (int i = 0; i < 3 && !miss; i++)
				{
					float o = At(origin, i), d = At(dir, i), l = At(lo, i), h = At(hi, i);
					if (Math.Abs(d) < 1e-12f) { miss = o < l || o > h; continue; }
					float t1 = (l - o) / d, t2 = (h - o) / d, s = -1f;
					if (t1 > t2) { float t = t1; t1 = t2; t2 = t; s = 1f; }
					if (t1 > tmin) { tmin = t1; axis = i; sign = s; }
					tmax = Math.Min(tmax, t2);
				}
				if (miss || tmin > tmax || tmin < 0f || tmin > maxDistance) continue;
				Vector3 n = new Vector3(axis == 0 ? sign : 0f, axis == 1 ? sign : 0f, axis == 2 ? sign : 0f);
				hits.Add(new RaycastHit { collider = c, distance = tmin, normal = n, point = b.ClosestPoint(origin + dir * tmin) });
			}
			// Hits come back sorted nearest first; Unity's RaycastAll, SphereCastAll and
			// CapsuleCastAll give them in no guaranteed order.
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits;
		}

		// Contacts: a collider on a rigidbody and another collider begin or stop meeting (their world boxes overlap).
		// OnTriggerEnter/OnTriggerExit when either is a trigger, else OnCollisionEnter, each side told of the other
		// (on the collider's object and on its rigidbody's object, as Unity sends them); a pair that stops with a
		// collider gone or switched off is dropped without a message.
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		/// <summary>
		/// No OnCollisionStay, OnCollisionExit or OnTriggerStay is ever sent here, while Unity
		/// sends all three.
		/// </summary>
		internal static void Contacts()
		{
			var all = new List<Collider>();
			foreach (Collider c in Object.Live<Collider>()) if (c.enabled) all.Add(c);
			var now = new HashSet<(Collider, Collider)>();
			foreach (Collider a in all)
			{
				Rigidbody ra = a.attachedRigidbody;
				if (ra == null) continue;
				Bounds ba = a.bounds;
				foreach (Collider b in all)
				{
					Rigidbody rb = b.attachedRigidbody;
					if (b == a || rb == ra || now.Contains((b, a)) || ignored.Contains((a, b)) || !ba.Intersects(b.bounds)) continue;
					now.Add((a, b));
					if (touching.Remove((a, b)) || touching.Remove((b, a))) continue;
					if (a.isTrigger || b.isTrigger) { Tell(a, "OnTriggerEnter", b); Tell(b, "OnTriggerEnter", a); }
					else if (!ra.isKinematic || (rb != null && !rb.isKinematic)) { Tell(a, "OnCollisionEnter", new Collision { collider = b }); Tell(b, "OnCollisionEnter", new Collision { collider = a }); }
				}
			}
			foreach (var (a, b) in touching)
				if (a && b && a.enabled && b.enabled && a.gameObject.activeInHierarchy && b.gameObject.activeInHierarchy && (a.isTrigger || b.isTrigger))
				{ Tell(a, "OnTriggerExit", b); Tell(b, "OnTriggerExit", a); }
			touching = now;
		}

		internal static void Reset() { touching.Clear(); ignored.Clear(); }

		static void Tell(Collider c, string message, object other)
		{
			if (!c || !c.gameObject.activeInHierarchy) return;
			c.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
			Rigidbody r = c.attachedRigidbody;
			if (r != null && r.gameObject != c.gameObject) r.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
		}

		static float At(Vector3 v, int i) { return i == 0 ? v.x : i == 1 ? v.y : v.z; }
	}
}
