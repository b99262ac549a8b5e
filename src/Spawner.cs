using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A spawn point of a wave, on an object tagged Global.SPAWNER_TAG. Once the characters are in the
/// level it sends m_enemyNumber[j] enemies of each m_enemyPrefabs[j] in turn, one every
/// m_spawnInterval seconds, around its position, and puts them in the level's enemy lists. The
/// enemies come from EnemyPool (offline); the network server, and a looping spawner whose pooled
/// enemies are spent, make them here. A looping spawner sends its round again once every enemy of
/// the last round is dead.
/// </summary>
public class Spawner : MonoBehaviour
{
	public GameObject[] m_enemyPrefabs;
	public int[] m_enemyNumber;
	public bool m_loop = false;

	/// <summary>
	/// Seconds before the first enemy.
	/// </summary>
	public float m_startDelay = 0.0f;
	public float m_spawnInterval = 1.0f;
	/// <summary>
	/// Enemies appear at a random point within this distance of the spawner.
	/// </summary>
	public float m_spawnRadius = 1.0f;
	/// <summary>
	/// Coins dropped by the destructible objects this spawner sends (StationaryActor).
	/// </summary>
	public int m_enemyCoinDrop = 1;

	private int m_prefabIndex = 0;
	private int m_spawnedNumber = 0;
	private float m_spawnTimer = 0.0f;
	private List<GameObject> m_roundEnemies = new List<GameObject>();

	void Start()
	{
		m_spawnTimer = m_startDelay;
	}

	void Update()
	{
		if (LevelInfo.GAME_PAUSE)
		{
			return;
		}
		if (LevelInfo.Active == null || !LevelInfo.m_createDone)
		{
			return;
		}
		// In network play the server spawns; the enemies reach the clients by Network.Instantiate.
		if (Global.IsNetWork && !Network.isServer)
		{
			return;
		}

		// Empty slots and spent entries are passed over.
		while (m_prefabIndex < m_enemyPrefabs.Length &&
			(m_enemyPrefabs[m_prefabIndex] == null || m_spawnedNumber >= m_enemyNumber[m_prefabIndex]))
		{
			m_prefabIndex++;
			m_spawnedNumber = 0;
		}

		if (m_prefabIndex >= m_enemyPrefabs.Length)
		{
			// The round is out.
			if (m_loop)
			{
				foreach (GameObject enemy in m_roundEnemies)
				{
					if (Global.IsLivingObject(enemy) || (enemy && enemy.GetComponent<StationaryActor>()))
					{
						return;
					}
				}
				m_roundEnemies.Clear();
				m_prefabIndex = 0;
				m_spawnedNumber = 0;
				m_spawnTimer = m_spawnInterval;
			}
			return;
		}

		m_spawnTimer -= Time.deltaTime;
		if (m_spawnTimer > 0)
		{
			return;
		}
		m_spawnTimer = m_spawnInterval;

		Spawn(m_prefabIndex);
		m_spawnedNumber++;
	}

	public int GetEnemyCoinDrop()
	{
		return m_enemyCoinDrop;
	}

	private void Spawn(int index)
	{
		Vector2 offset = Random.insideUnitCircle * m_spawnRadius;
		Vector3 pos = transform.position + new Vector3(offset.x, 0, offset.y);

		GameObject enemy = GetPooledEnemy(index);
		if (enemy)
		{
			enemy.transform.position = pos;
			enemy.transform.rotation = transform.rotation;
			enemy.SetActiveRecursively(true);
		}
		else
		{
			enemy = CreateEnemy(m_enemyPrefabs[index], pos);
			if (enemy == null)
			{
				return;
			}
		}
		m_roundEnemies.Add(enemy);

		StationaryActor stationary = enemy.GetComponent<StationaryActor>();
		if (stationary)
		{
			stationary.EnemySpawner = this;
		}

		Actor actor = enemy.GetComponent<Actor>();
		if (actor)
		{
			actor.LastPos = pos;
			LevelInfo.Active.m_currentEnemyObjects.Add(enemy);
			LevelInfo.Active.m_currentEnemyActors.Add(actor);

			Enemy enemyAi = enemy.GetComponent<Enemy>();
			if (enemyAi && enemyAi.m_isBoss)
			{
				LevelInfo.Active.Event_RefreshBoss();
			}
		}
	}

	/// <summary>
	/// The next unused enemy that EnemyPool made for this spawner's entry, or null.
	/// </summary>
	private GameObject GetPooledEnemy(int index)
	{
		if (EnemyPool.Active == null || EnemyPool.Active.EnemyInPool == null || !EnemyPool.Active.EnemyInPool.ContainsKey(this))
		{
			return null;
		}
		List<List<GameObject>> entries = EnemyPool.Active.EnemyInPool[this];
		if (index >= entries.Count)
		{
			return null;
		}
		List<GameObject> pool = entries[index];
		while (pool.Count > 0)
		{
			GameObject enemy = pool[0];
			pool.RemoveAt(0);
			if (enemy)
			{
				return enemy;
			}
		}
		return null;
	}

	/// <summary>
	/// Makes an enemy as EnemyPool does: the advanced version where the level asks for it, and the
	/// body from the actor's mesh prefab as the child Global.MESH_CHILD_NAME.
	/// </summary>
	private GameObject CreateEnemy(GameObject prefab, Vector3 pos)
	{
		bool useAdvancedEnemy = false;
		Enemy prefabEnemy = prefab.GetComponent<Enemy>();
		if (prefabEnemy && prefabEnemy.m_advancedVersion)
		{
			if (EndlessLevel.Active ? EndlessLevel.Active.UsingAdvancedEnemy() : Global.SelectedWave > Global.MAX_LEVEL)
			{
				prefab = prefabEnemy.m_advancedVersion;
				useAdvancedEnemy = true;
			}
		}

		GameObject enemy;
		if (Global.IsNetWork)
		{
			enemy = (GameObject)Network.Instantiate(prefab, pos, transform.rotation, 0);
		}
		else
		{
			enemy = (GameObject)Instantiate(prefab, pos, transform.rotation);
		}
		if (enemy == null)
		{
			return null;
		}

		Actor actor = enemy.GetComponent<Actor>();
		if (actor && actor.m_meshPrefab && enemy.transform.FindChild(Global.MESH_CHILD_NAME) == null)
		{
			GameObject meshObject = (GameObject)Instantiate(actor.m_meshPrefab, pos, transform.rotation);
			meshObject.name = Global.MESH_CHILD_NAME;
			meshObject.transform.parent = enemy.transform;
			actor.MeshObject = meshObject;
		}
		Enemy enemyAi = enemy.GetComponent<Enemy>();
		if (enemyAi && useAdvancedEnemy)
		{
			enemyAi.m_isAdv = true;
		}
		return enemy;
	}
}
