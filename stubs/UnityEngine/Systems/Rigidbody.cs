// Stand-in for UnityEngine.Rigidbody and Collision (Unity 4 API): body state only; forces change the velocity at once, nothing is simulated.
namespace UnityEngine
{
	public class Rigidbody : Component
	{
		[SerializeField] float m_Mass = 1f;
		[SerializeField] bool m_UseGravity = true;
		[SerializeField] bool m_IsKinematic;

		Vector3 m_Velocity;

		public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
		public float mass { get { return m_Mass; } set { m_Mass = value > 0f ? value : 1E-07f; } }
		public bool useGravity { get { return m_UseGravity; } set { m_UseGravity = value; } }
		public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; } }

		// The velocity change one physics step of this force would give; a kinematic body ignores forces.
		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			if (m_IsKinematic)
				return;
			switch (mode)
			{
				case ForceMode.Force: m_Velocity += force / m_Mass * Time.fixedDeltaTime; break;
				case ForceMode.Acceleration: m_Velocity += force * Time.fixedDeltaTime; break;
				case ForceMode.Impulse: m_Velocity += force / m_Mass; break;
				case ForceMode.VelocityChange: m_Velocity += force; break;
			}
		}

		public void MovePosition(Vector3 position)
		{
			transform.position = position;
		}
	}

	// What OnCollisionEnter/Stay/Exit receive about the other object.
	public class Collision
	{
		readonly Collider m_Collider;

		internal Collision(Collider other)
		{
			m_Collider = other;
		}

		public Collider collider { get { return m_Collider; } }
		public Rigidbody rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }
		public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
		public GameObject gameObject { get { return m_Collider != null ? m_Collider.gameObject : null; } }
	}
}
