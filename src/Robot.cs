using UnityEngine;

/// <summary>
/// A robot the player puts in the level for a while: a black hole or a time freeze. While it
/// stands, the level knows it (LevelInfo.ActiveBlackHole / ActiveTimeFreeze), it sends its buff
/// to the enemies within m_checkRaiuds (the black hole's pull, the time freeze's freeze), and the
/// black hole destroys enemy bullets that come within that radius (Bullet).
/// </summary>
public class Robot : MonoBehaviour
{
	public enum RobotType
	{
		BlackHole,
		TimeFreeze,
	}

	public RobotType m_robotType = RobotType.BlackHole;
	public float m_checkRaiuds = 3.0f;
	public GameObject m_buffPrefab;
	/// <summary>
	/// Seconds between two sendings of the buff.
	/// </summary>
	public float m_buffInterval = 0.5f;
	public float m_lifeTime = 10.0f;

	private float m_buffTimer = 0.0f;

	void Start()
	{
		if (LevelInfo.Active)
		{
			if (m_robotType == RobotType.BlackHole)
			{
				LevelInfo.Active.ActiveBlackHole = this;
			}
			else
			{
				LevelInfo.Active.ActiveTimeFreeze = this;
				LevelInfo.Active.m_killNumberDuringTimeFreeze = 0;
			}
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
			foreach (GameObject enemy in LevelInfo.Active.OverlapSphere(transform.position, m_checkRaiuds, LayerMask.NameToLayer(Global.Enemy_Layer)))
			{
				if (Global.IsValidObject(enemy))
				{
					Buff.AddBuff(m_buffPrefab, gameObject, enemy);
				}
			}
		}
	}

	void OnDestroy()
	{
		if (LevelInfo.Active)
		{
			if (LevelInfo.Active.ActiveBlackHole == this)
			{
				LevelInfo.Active.ActiveBlackHole = null;
			}
			if (LevelInfo.Active.ActiveTimeFreeze == this)
			{
				LevelInfo.Active.ActiveTimeFreeze = null;
			}
		}
	}
}
