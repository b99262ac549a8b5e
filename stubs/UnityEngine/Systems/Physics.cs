// Stand-in for UnityEngine.Physics (Unity 4 API): ray, line, sphere and capsule queries against the bounds of active, enabled colliders; no simulation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
		public const int AllLayers = ~0;

		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

		static readonly HashSet<long> s_IgnoredLayerPairs = new HashSet<long>();
		static readonly HashSet<long> s_IgnoredColliderPairs = new HashSet<long>();

		// ---- rays ----

		public static bool Raycast(Vector3 origin, Vector3 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit hit;
			return Raycast(new Ray(origin, direction), out hit, distance, layerMask);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, distance, layerMask);
		}

		public static bool Raycast(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit hit;
			return Raycast(ray, out hit, distance, layerMask);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (Collider c in Collider.Live(layerMask))
			{
				RaycastHit h;
				if (c.RaycastBounds(ray, distance, out h) && (!found || h.distance < hitInfo.distance))
				{
					hitInfo = h;
					found = true;
				}
			}
			return found;
		}

		public static RaycastHit[] RaycastAll(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in Collider.Live(layerMask))
			{
				RaycastHit h;
				if (c.RaycastBounds(ray, distance, out h))
					hits.Add(h);
			}
			// Hits come back nearest first in this stub; Unity makes no promise about the order of
			// RaycastAll results.
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return RaycastAll(new Ray(origin, direction), distance, layerMask);
		}

		public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit hit;
			return Linecast(start, end, out hit, layerMask);
		}

		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers)
		{
			Vector3 d = end - start;
			float length = d.magnitude;
			if (length < 1E-06f)
			{
				hitInfo = new RaycastHit();
				return false;
			}
			return Raycast(new Ray(start, d), out hitInfo, length, layerMask);
		}

		// ---- volumes ----

		// Colliders whose bounds touch the sphere, nearest first.
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
		{
			List<KeyValuePair<float, Collider>> found = new List<KeyValuePair<float, Collider>>();
			foreach (Collider c in Collider.Live(layerMask))
			{
				float sqr = c.bounds.SqrDistance(position);
				if (sqr <= radius * radius)
					found.Add(new KeyValuePair<float, Collider>(sqr, c));
			}
			// Unity returns overlapping colliders in no set order; this stub sorts them by
			// distance.
			found.Sort((a, b) => a.Key.CompareTo(b.Key));
			Collider[] result = new Collider[found.Count];
			for (int i = 0; i < result.Length; i++)
				result[i] = found[i].Value;
			return result;
		}

		public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers)
		{
			foreach (Collider c in Collider.Live(layerMask))
				if (c.bounds.SqrDistance(position) <= radius * radius)
					return true;
			return false;
		}

		// The capsule is the segment start..end swept by radius.
		public static bool CheckCapsule(Vector3 start, Vector3 end, float radius, int layerMask = DefaultRaycastLayers)
		{
			foreach (Collider c in Collider.Live(layerMask))
				if (SqrDistanceSegmentToBounds(start, end, c.bounds) <= radius * radius)
					return true;
			return false;
		}

		// The distance from a point moving along the segment to a box is convex in the segment parameter,
		// so a ternary search finds its minimum.
		internal static float SqrDistanceSegmentToBounds(Vector3 a, Vector3 b, Bounds box)
		{
			float lo = 0f, hi = 1f;
			for (int i = 0; i < 60; i++)
			{
				float m1 = lo + (hi - lo) / 3f;
				float m2 = hi - (hi - lo) / 3f;
				if (box.SqrDistance(Vector3.Lerp(a, b, m1)) <= box.SqrDistance(Vector3.Lerp(a, b, m2)))
					hi = m2;
				else
					lo = m1;
			}
			float best = box.SqrDistance(Vector3.Lerp(a, b, (lo + hi) * 0.5f));
			return Math.Min(best, Math.Min(box.SqrDistance(a), box.SqrDistance(b)));
		}

		// ---- collision filtering (kept as state: there is no simulation) ----

		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
		{
			if (collider1 == null || collider2 == null)
				return;
			long key = PairKey(collider1.GetInstanceID(), collider2.GetInstanceID());
			if (ignore)
				s_IgnoredColliderPairs.Add(key);
			else
				s_IgnoredColliderPairs.Remove(key);
		}

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			if (layer1 < 0 || layer1 > 31 || layer2 < 0 || layer2 > 31)
			{
				Debug.LogError("layer numbers must be between 0 and 31");
				return;
			}
			long key = PairKey(layer1, layer2);
			if (ignore)
				s_IgnoredLayerPairs.Add(key);
			else
				s_IgnoredLayerPairs.Remove(key);
		}

		public static bool GetIgnoreLayerCollision(int layer1, int layer2)
		{
			return s_IgnoredLayerPairs.Contains(PairKey(layer1, layer2));
		}

		static long PairKey(int a, int b)
		{
			int lo = Math.Min(a, b), hi = Math.Max(a, b);
			return ((long)lo << 32) | (uint)hi;
		}

		internal static void Reset()
		{
			gravity = new Vector3(0f, -9.81f, 0f);
			s_IgnoredLayerPairs.Clear();
			s_IgnoredColliderPairs.Clear();
		}
	}
}
