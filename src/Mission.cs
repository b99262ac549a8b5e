using UnityEngine;

/// <summary>
/// One goal or one loss condition of a level, on an object of a MissionManager's success or lose
/// set. It stays InProgress until its condition holds, then moves to its end state and keeps it;
/// MissionManager reads the states, and after a revive puts the lose missions back to InProgress,
/// which makes them check again.
/// </summary>
public class Mission : MonoBehaviour
{
	public enum MissionState
	{
		InProgress,
		Accomplished,
		Failed,
	}

	/// <summary>
	/// Stored as an int in the mission prefabs: add new kinds at the end.
	/// </summary>
	public enum MissionType
	{
		KILL_ALL_ENEMY = 0,		// Accomplished once every enemy the spawners send is killed
		SURVIVE_TIME,			// Accomplished after m_time seconds of play
		ALL_CHARACTER_DIE,		// Failed when no player character is left alive
		TIME_OUT,				// Failed after m_time seconds of play
	}

	public MissionType m_type = MissionType.KILL_ALL_ENEMY;
	/// <summary>
	/// Seconds of play (pauses not counted) for SURVIVE_TIME and TIME_OUT.
	/// </summary>
	public float m_time = 60.0f;

	private float m_playTime = 0.0f;

	private MissionState m_state = MissionState.InProgress;
	public MissionState State
	{
		get { return m_state; }
		set { m_state = value; }
	}

	void Update()
	{
		if (LevelInfo.GAME_PAUSE)
		{
			return;
		}
		m_playTime += Time.deltaTime;

		if (m_state != MissionState.InProgress)
		{
			return;
		}

		switch (m_type)
		{
		case MissionType.KILL_ALL_ENEMY:
			// The kills and the total are the wave's progress-bar counts (a looping spawner counts
			// as five rounds), so the mission is done when the bar is full.
			if (UIGameManager.Active != null && UIGameManager.Active.totalEnemyNum > 0
				&& UIGameManager.Active.killedEnemyNum >= UIGameManager.Active.totalEnemyNum)
			{
				m_state = MissionState.Accomplished;
			}
			break;
		case MissionType.SURVIVE_TIME:
			if (m_playTime >= m_time)
			{
				m_state = MissionState.Accomplished;
			}
			break;
		case MissionType.ALL_CHARACTER_DIE:
			// Characters leave the level lists when they die and come back when revived. Before
			// they are created the list is empty too, so creation must be done.
			if (LevelInfo.Active != null && LevelInfo.m_createDone && LevelInfo.Active.m_currentCharObjects.Count == 0)
			{
				m_state = MissionState.Failed;
			}
			break;
		case MissionType.TIME_OUT:
			if (m_playTime >= m_time)
			{
				m_state = MissionState.Failed;
			}
			break;
		}
	}
}
