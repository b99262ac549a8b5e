using UnityEngine;

/// <summary>
/// The area a bullet or a plant leaves on the ground. For m_lifeTime seconds it sends its buff,
/// every m_buffInterval seconds, to the opponents of its owner standing within m_radius.
/// </summary>
public class Aura : MonoBehaviour
{
	public GameObject m_buffPrefab;
	public float m_radius = 2.0f;
	public float m_buffInterval = 0.5f;
	public float m_lifeTime = 5.0f;

	private GameObject m_owner;
	// Which side is hit is known when the owner is set, so the aura works on after its owner dies.
	private bool m_hitCharacters = true;
	private float m_buffTimer = 0.0f;

	public GameObject Owner
	{
		get { return m_owner; }
		set
		{
			m_owner = value;
			m_hitCharacters = !(m_owner && m_owner.tag == Global.CHARACTER_TAG);
		}
	}

	void Update()
	{
		if (LevelInfo.GAME_PAUSE)
		{
			return;
		}

		m_lifeTime -= Time.deltaTime;
		if (m_lifeTime <= 0)
		{
			Destroy(gameObject);
			return;
		}

		m_buffTimer -= Time.deltaTime;
		if (m_buffTimer <= 0 && m_buffPrefab && LevelInfo.Active)
		{
			m_buffTimer = m_buffInterval;
			string layer = m_hitCharacters ? Global.Char_Layer : Global.Enemy_Layer;
			GameObject sender = m_owner ? m_owner : gameObject;
			foreach (GameObject target in LevelInfo.Active.OverlapSphere(transform.position, m_radius, LayerMask.NameToLayer(layer)))
			{
				if (Global.IsValidObject(target))
				{
					Buff.AddBuffViaWeapon(m_buffPrefab, sender, target);
				}
			}
		}
	}
}
