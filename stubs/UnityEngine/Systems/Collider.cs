// Stand-in for UnityEngine.Collider and its kinds (Unity 4 API): world bounds from the transform and the shape's size; queries test those bounds.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		// Every collider ever created; Live() drops the destroyed ones.
		static readonly List<Collider> s_All = new List<Collider>();

		[SerializeField] bool m_Enabled = true;
		[SerializeField] bool m_IsTrigger;

		public Collider()
		{
			s_All.Add(this);
		}

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		internal override bool IsEnabledInternal { get { return m_Enabled; } }

		public bool isTrigger
		{
			get { return m_IsTrigger; }
			set { m_IsTrigger = value; }
		}

		// The rigidbody on this object or the nearest parent that has one.
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody body = t.GetComponent<Rigidbody>();
					if (body != null)
						return body;
				}
				return null;
			}
		}

		// World-space axis-aligned box around the shape.
		public Bounds bounds
		{
			get { return transform == null ? new Bounds() : WorldBounds(); }
		}

		// A plain collider has no shape: a point at the transform.
		internal virtual Bounds WorldBounds()
		{
			return new Bounds(transform.position, Vector3.zero);
		}

		public Vector3 ClosestPointOnBounds(Vector3 position)
		{
			return bounds.ClosestPointTo(position);
		}

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			return RaycastBounds(ray, distance, out hitInfo);
		}

		// A ray that starts inside the box does not hit it, as in Unity.
		internal bool RaycastBounds(Ray ray, float maxDistance, out RaycastHit hit)
		{
			hit = new RaycastHit();
			Bounds b = bounds;
			Vector3 o = ray.origin, d = ray.direction, lo = b.min, hi = b.max;
			float tEnter = float.NegativeInfinity, tExit = float.PositiveInfinity;
			int axis = -1;
			float sign = 0f;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1E-08f)
				{
					if (o[i] < lo[i] || o[i] > hi[i])
						return false;
					continue;
				}
				float t1 = (lo[i] - o[i]) / d[i];
				float t2 = (hi[i] - o[i]) / d[i];
				float near = Math.Min(t1, t2), far = Math.Max(t1, t2);
				if (near > tEnter)
				{
					tEnter = near;
					axis = i;
					sign = d[i] > 0f ? -1f : 1f;
				}
				tExit = Math.Min(tExit, far);
				if (tEnter > tExit)
					return false;
			}
			if (axis < 0 || tEnter < 0f || tEnter > maxDistance)
				return false;
			Vector3 normal = Vector3.zero;
			normal[axis] = sign;
			hit.point = ray.GetPoint(tEnter);
			hit.normal = normal;
			hit.distance = tEnter;
			hit.collider = this;
			return true;
		}

		// Colliders that queries see: alive, enabled, in an active object of the scene, on a layer of the mask.
		internal static List<Collider> Live(int layerMask)
		{
			List<Collider> live = new List<Collider>();
			for (int i = s_All.Count - 1; i >= 0; i--)
			{
				Collider c = s_All[i];
				if (c == null)
				{
					s_All.RemoveAt(i);
					continue;
				}
				GameObject go = c.gameObject;
				if (c.m_Enabled && go != null && !go.m_isTemplate && go.activeInHierarchy && ((1 << go.layer) & layerMask) != 0)
					live.Add(c);
			}
			live.Reverse();
			return live;
		}

		// Box around the given local-space box after the transform (rotation, scale, position).
		internal Bounds TransformBox(Vector3 localCenter, Vector3 localSize)
		{
			Vector3 e = localSize * 0.5f;
			Bounds result = new Bounds(transform.TransformPoint(localCenter - e), Vector3.zero);
			for (int i = 1; i < 8; i++)
			{
				Vector3 corner = new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z);
				result.Encapsulate(transform.TransformPoint(localCenter + corner));
			}
			return result;
		}

		internal static float MaxAbs(float a, float b) { return Math.Max(Math.Abs(a), Math.Abs(b)); }
	}

	public class BoxCollider : Collider
	{
		[SerializeField] Vector3 m_Center = Vector3.zero;
		[SerializeField] Vector3 m_Size = Vector3.one;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public Vector3 size { get { return m_Size; } set { m_Size = value; } }

		internal override Bounds WorldBounds()
		{
			return TransformBox(m_Center, m_Size);
		}
	}

	public class SphereCollider : Collider
	{
		[SerializeField] Vector3 m_Center = Vector3.zero;
		[SerializeField] float m_Radius = 0.5f;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public float radius { get { return m_Radius; } set { m_Radius = value; } }

		internal override Bounds WorldBounds()
		{
			Vector3 s = transform.lossyScale;
			float r = Math.Abs(m_Radius) * Math.Max(MaxAbs(s.x, s.y), Math.Abs(s.z));
			return new Bounds(transform.TransformPoint(m_Center), Vector3.one * (2f * r));
		}
	}

	public class CapsuleCollider : Collider
	{
		[SerializeField] Vector3 m_Center = Vector3.zero;
		[SerializeField] float m_Radius = 0.5f;
		[SerializeField] float m_Height = 2f;
		[SerializeField] int m_Direction = 1;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public float radius { get { return m_Radius; } set { m_Radius = value; } }
		public float height { get { return m_Height; } set { m_Height = value; } }
		// 0, 1, 2 = the X, Y, Z axis of the object.
		public int direction { get { return m_Direction; } set { m_Direction = value; } }

		internal override Bounds WorldBounds()
		{
			return CapsuleBounds(this, m_Center, m_Radius, m_Height, m_Direction);
		}

		// The segment between the two sphere centres, swept by the radius scaled by the cross axes.
		internal static Bounds CapsuleBounds(Collider c, Vector3 center, float radius, float height, int direction)
		{
			Transform t = c.transform;
			Vector3 axis = Vector3.zero;
			axis[Mathf.Clamp(direction, 0, 2)] = 1f;
			float r = Math.Abs(radius);
			float half = Math.Max(Math.Abs(height) * 0.5f - r, 0f);
			Vector3 s = t.lossyScale;
			float rs = direction == 0 ? MaxAbs(s.y, s.z) : direction == 2 ? MaxAbs(s.x, s.y) : MaxAbs(s.x, s.z);
			Vector3 ext = Vector3.one * (r * rs);
			Vector3 p1 = t.TransformPoint(center + axis * half);
			Vector3 p2 = t.TransformPoint(center - axis * half);
			Bounds b = new Bounds(p1, ext * 2f);
			b.Encapsulate(new Bounds(p2, ext * 2f));
			return b;
		}
	}

	public class MeshCollider : Collider
	{
		[SerializeField] Mesh m_SharedMesh;
		[SerializeField] bool m_Convex;

		public Mesh sharedMesh { get { return m_SharedMesh; } set { m_SharedMesh = value; } }
		public bool convex { get { return m_Convex; } set { m_Convex = value; } }

		internal override Bounds WorldBounds()
		{
			if (m_SharedMesh == null)
				return base.WorldBounds();
			Bounds local = m_SharedMesh.bounds;
			return TransformBox(local.center, local.size);
		}
	}

	// Moves its transform; the capsule (Y axis) is its collider shape. No collision resolution.
	public class CharacterController : Collider
	{
		[SerializeField] Vector3 m_Center = Vector3.zero;
		[SerializeField] float m_Radius = 0.5f;
		[SerializeField] float m_Height = 2f;

		Vector3 m_Velocity;
		bool m_IsGrounded;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public float radius { get { return m_Radius; } set { m_Radius = value; } }
		public float height { get { return m_Height; } set { m_Height = value; } }
		public Vector3 velocity { get { return m_Velocity; } }
		public bool isGrounded { get { return m_IsGrounded; } }

		internal override Bounds WorldBounds()
		{
			return CapsuleCollider.CapsuleBounds(this, m_Center, m_Radius, m_Height, 1);
		}

		// Grounded when, after the move, another collider lies within a small gap under the capsule's bottom.
		public CollisionFlags Move(Vector3 motion)
		{
			Transform t = transform;
			t.position = t.position + motion;
			m_Velocity = Time.deltaTime > 0f ? motion / Time.deltaTime : Vector3.zero;
			Bounds b = bounds;
			Vector3 foot = new Vector3(b.center.x, b.min.y, b.center.z);
			m_IsGrounded = false;
			foreach (Collider c in Live(Physics.DefaultRaycastLayers))
			{
				if (c == this || c.isTrigger)
					continue;
				Bounds o = c.bounds;
				if (foot.x >= o.min.x && foot.x <= o.max.x && foot.z >= o.min.z && foot.z <= o.max.z
					&& foot.y >= o.max.y - 0.1f && foot.y <= o.max.y + 0.1f)
				{
					m_IsGrounded = true;
					break;
				}
			}
			return m_IsGrounded ? CollisionFlags.Below : CollisionFlags.None;
		}

		// Moves horizontally by speed for this frame's time; gravity would need collision resolution, so none is applied.
		public bool SimpleMove(Vector3 speed)
		{
			Move(new Vector3(speed.x, 0f, speed.z) * Time.deltaTime);
			return m_IsGrounded;
		}
	}
}
