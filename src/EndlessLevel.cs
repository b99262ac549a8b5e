using UnityEngine;

/// <summary>
/// Endless level, the counterpart of MissionLevel on the endless map. Waves follow one another:
/// wave N brings the spawner prefab Spawners/wave((N - 1) % MAX_LEVEL + 1), advanced enemies from
/// the second lap on, and the next wave comes m_waveInterval seconds after the last one is
/// cleared. The run is held while every player is down (IsWaveEnd, cleared by a revive) and ends
/// with StartWaveEnd. Only the server (or an offline game) runs the waves; clients are told of each
/// new wave through NetworkLevelLoad. It also keeps the score board of both players: slot 0 is the
/// server's player, slot 1 the client's, offline only slot 0 (written by CharacterAi).
/// </summary>
public class EndlessLevel : MonoBehaviour
{
	public static EndlessLevel Active = null;

	public GameObject m_connectEffectPrefab;

	/// <summary>
	/// The power link has the same levels, buffs and timing tables as in MissionLevel; the tables
	/// are MissionLevel's own arrays.
	/// </summary>
	[HideInInspector]public GameObject[] m_buffPrefabs = new GameObject[POWER_MAX_LEVEL];
	public static int POWER_MAX_LEVEL = MissionLevel.POWER_MAX_LEVEL;
	public static float[] PowerIncreaseTime = MissionLevel.PowerIncreaseTime;
	public static float[] PowerDecreaseTime = MissionLevel.PowerDecreaseTime;

	/// <summary>
	/// Seconds from a cleared wave to the next one.
	/// </summary>
	public float m_waveInterval = 3.0f;

	[HideInInspector]
	public int[] m_wave = new int[2];
	[HideInInspector]
	public int[] m_enemyKilledNumber = new int[2];
	[HideInInspector]
	public int[] m_bossKilledNumber = new int[2];
	[HideInInspector]
	public int[] m_time = new int[2];
	[HideInInspector]
	public int[] m_bestCombo = new int[2];
	[HideInInspector]
	public int[] m_perfectWave = new int[2];

	/// <summary>
	/// The spawners of the wave being fought (null between waves and on clients).
	/// </summary>
	[HideInInspector]
	public GameObject m_currentSpawner = null;

	/// <summary>
	/// Set when the partner has left a network game; the run then ends with that result.
	/// </summary>
	[HideInInspector]
	public bool m_isDisconect = false;

	private int m_currentWave = 0;
	public int CurrentWave
	{
		get { return m_currentWave; }
	}

	private bool m_isWaveEnd = false;
	public bool IsWaveEnd
	{
		get { return m_isWaveEnd; }
		set { m_isWaveEnd = value; }
	}

	private bool m_isLevelEnd = false;
	private bool m_isReady = false;
	private float m_nextWaveTimer = 0.0f;

	void Awake()
	{
		if (Global.IsNetWork)
		{
			// As in MissionLevel: the power buffs are loaded only for network play.
			for (int i = 0; i < POWER_MAX_LEVEL; ++i)
			{
				m_buffPrefabs[i] = Resources.Load("Buff/" + MissionLevel.PowerBuff[i], typeof(GameObject)) as GameObject;
				if (m_buffPrefabs[i] == null)
				{
					Debug.LogError("Error! There is no power buff named " + MissionLevel.PowerBuff[i] + ".");
				}
			}
		}
		Active = this;
	}

	void OnDestroy()
	{
		Active = null;
	}

	void Start()
	{
		m_currentWave = 0;
		m_isWaveEnd = false;
		m_isLevelEnd = false;
		m_isDisconect = false;
		m_nextWaveTimer = 0.0f;
	}

	void Update()
	{
		if (m_isLevelEnd || LevelInfo.GAME_PAUSE)
		{
			return;
		}
		if (LevelInfo.Active == null || !LevelInfo.m_createDone || UIGameManager.Active == null)
		{
			return;
		}
		if (!m_isReady)
		{
			// In network play the first wave waits until every player's character is in.
			if (Global.IsNetWork && !Global.IsReadyPlayerNumEnough())
			{
				return;
			}
			m_isReady = true;
		}

		UpdateBestCombo();

		if (Global.IsNetWork && !Network.isServer)
		{
			return;
		}

		if (LevelInfo.Active.m_currentCharObjects.Count == 0)
		{
			// Every player is down. Offline the revive menu decides (a revive clears IsWaveEnd, a
			// refusal calls StartWaveEnd); in network play the run ends for everyone.
			if (!m_isWaveEnd)
			{
				m_isWaveEnd = true;
				if (Global.IsNetWork && NetworkLevelLoad.ACTIVE)
				{
					NetworkLevelLoad.ACTIVE.CallEndlessLevelEnd();
				}
			}
			return;
		}
		if (m_isWaveEnd)
		{
			return;
		}

		if (m_currentSpawner == null)
		{
			m_nextWaveTimer -= Time.deltaTime;
			if (m_nextWaveTimer <= 0.0f)
			{
				StartNextWave();
			}
			return;
		}

		// The wave is cleared when its progress bar is full: every enemy its spawners send is
		// killed (a looping spawner counts as five rounds).
		if (UIGameManager.Active.totalEnemyNum > 0 && UIGameManager.Active.killedEnemyNum >= UIGameManager.Active.totalEnemyNum)
		{
			m_currentSpawner.SetActive(false);
			Destroy(m_currentSpawner);
			m_currentSpawner = null;
			m_nextWaveTimer = m_waveInterval;
		}
	}

	private void StartNextWave()
	{
		GameObject prefab = Resources.Load("Spawners/wave" + (m_currentWave % Global.MAX_LEVEL + 1)) as GameObject;
		if (prefab == null)
		{
			return;
		}
		m_currentWave++;
		m_currentSpawner = (GameObject)Instantiate(prefab);
		// Offline the pool makes this wave's enemies up front (the last wave's spawners are already
		// inactive, so only the new ones are found).
		if (EnemyPool.Active)
		{
			EnemyPool.Active.InitEnemysInPool();
		}
		StartWave(m_currentWave);
		if (Global.IsNetWork && NetworkLevelLoad.ACTIVE)
		{
			NetworkLevelLoad.ACTIVE.CallEndlessWaveStart(m_currentWave);
		}
	}

	/// <summary>
	/// What every peer does when a wave starts: the progress bar is counted again for it, the wave
	/// banner shows (UIGameManager shows the first one itself), and the local player's board gets
	/// the wave number and a perfect wave if the last wave passed without a hit.
	/// </summary>
	public void StartWave(int wave)
	{
		m_currentWave = wave;
		if (UIGameManager.Active)
		{
			UIGameManager.Active.ResetEndlessEnemyNum();
			UIGameManager.Active.ResetProgressBar();
			if (wave > 1)
			{
				UIGameManager.Active.InitWaveStart(wave);
			}
		}

		CharacterAi ai = GetLocalCharacterAi();
		if (ai)
		{
			if (wave > 1 && !ai.m_isHurt)
			{
				ai.Endless_PerfectWave = ai.Endless_PerfectWave + 1;
				if (Global.IsNetWork)
				{
					ai.networkView.RPC("RPC_EventCallPerfectWave", RPCMode.Others, ai.Endless_PerfectWave);
				}
			}
			ai.m_isHurt = false;
			ai.Endless_Wave = wave;
			if (Global.IsNetWork)
			{
				ai.networkView.RPC("RPC_EventCallWave", RPCMode.Others, wave);
			}
		}
	}

	/// <summary>
	/// Advanced enemies from the second lap of spawner prefabs on, as for the story waves past
	/// Global.MAX_LEVEL.
	/// </summary>
	public bool UsingAdvancedEnemy()
	{
		return m_currentWave > Global.MAX_LEVEL;
	}

	/// <summary>
	/// Ends the run and shows the results; with the partner gone (m_isDisconect) the result screen
	/// marks the partner as having quit.
	/// </summary>
	public void StartWaveEnd()
	{
		if (m_isLevelEnd)
		{
			return;
		}
		m_isLevelEnd = true;
		m_isWaveEnd = true;
		UpdateBestCombo();
		if (UIGameManager.Active)
		{
			UIGameManager.Active.StartWaveEnd(m_isDisconect);
		}
	}

	/// <summary>
	/// Same price as a mission revive: 20 Walnutrium, a quarter of it for a partner.
	/// </summary>
	public void GetCurrencyTypeNumber(ref Global.CurrencyType type, ref int num, bool isPartnerRevive)
	{
		type = Global.CurrencyType.Walnutrium;
		num = 20;

		if (isPartnerRevive)
		{
			num = num / 4;
		}
	}

	private void UpdateBestCombo()
	{
		CharacterAi ai = GetLocalCharacterAi();
		if (ai)
		{
			int combo = Mathf.Max(LevelInfo.MaxCombo, LevelInfo.Combo);
			if (combo > ai.Endless_BestCombo)
			{
				ai.Endless_BestCombo = combo;
			}
		}
	}

	private CharacterAi GetLocalCharacterAi()
	{
		if (LevelInfo.Active && LevelInfo.Active.m_myActor)
		{
			return LevelInfo.Active.m_myActor.GetComponent<CharacterAi>();
		}
		return null;
	}
}
