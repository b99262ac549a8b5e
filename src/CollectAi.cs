using UnityEngine;

/// <summary>
/// A pickup (coin, gem or blueprint) dropped in the level. After lying for m_waitTime seconds it
/// flies to the local player's character and is collected when it reaches it: coins and gems go
/// to the level's gains, a blueprint to the player's blueprints (its name shows over the
/// character); in a mission level the coins also count as the character's collected money.
/// </summary>
public class CollectAi : MonoBehaviour
{
	public enum CollectType
	{
		MONEY,
		GEM,
		BLUEPRINT,
	}

	public float m_waitTime = 0.5f;
	public float m_flySpeed = 10.0f;
	public float m_collectDistance = 0.5f;

	private CollectType m_type = CollectType.MONEY;
	private int m_num = 0;
	private string m_equipName = null;
	private int m_nameId = 0;

	public void Init(CollectType type, int num)
	{
		m_type = type;
		m_num = num;
		AddToLevel();
	}

	public void Init(CollectType type, string equipName, int nameId)
	{
		m_type = type;
		m_num = 1;
		m_equipName = equipName;
		m_nameId = nameId;
		AddToLevel();
	}

	private void AddToLevel()
	{
		if (LevelInfo.Active)
		{
			LevelInfo.Active.m_currentCollectableObjects.Add(gameObject);
		}
	}

	void Update()
	{
		if (LevelInfo.GAME_PAUSE || LevelInfo.Active == null)
		{
			return;
		}
		if (m_waitTime > 0)
		{
			m_waitTime -= Time.deltaTime;
			return;
		}

		Actor collector = LevelInfo.Active.m_myActor;
		if (collector == null || collector.IsDead())
		{
			return;
		}

		Vector3 diff = collector.LastPos - transform.position;
		float step = m_flySpeed * Time.deltaTime;
		if (diff.magnitude <= m_collectDistance + step)
		{
			Collect(collector);
		}
		else
		{
			transform.position += diff.normalized * step;
		}
	}

	private void Collect(Actor collector)
	{
		switch (m_type)
		{
			case CollectType.MONEY:
				LevelInfo.AddGainGlod(m_num);
				if (MissionLevel.Active != null)
				{
					CharacterAi ai = collector.GetComponent<CharacterAi>();
					if (ai)
					{
						ai.Mission_collectMoney = ai.Mission_collectMoney + m_num;
						if (Global.IsNetWork && ai.networkView)
						{
							ai.networkView.RPC("RPC_EventCallMissionCollectMoney", RPCMode.Others, ai.Mission_collectMoney);
						}
					}
				}
				break;
			case CollectType.GEM:
				LevelInfo.AddGemGain(m_num);
				break;
			case CollectType.BLUEPRINT:
				LevelInfo.AddBlueprint(m_equipName);
				LevelInfo.Active.PlayCriticalDamageNumber(collector, DataTables.GetTextDataByID(m_nameId, Global.LanguageType), Color.yellow);
				break;
		}
		Destroy(gameObject);
	}

	void OnDestroy()
	{
		if (LevelInfo.Active)
		{
			LevelInfo.Active.m_currentCollectableObjects.Remove(gameObject);
		}
	}
}
