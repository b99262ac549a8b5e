using UnityEngine;

/// <summary>
/// The A* Pathfinding example follower, changed for the actors: instead of following a target
/// transform it walks to the Actor's TargetMovePosition (or to its avoid point while it steps
/// around another unit), while the Actor lets it (SetActorStop(false) starts the target search,
/// SetActorStop(true) ends it). The path is searched again every repathRate seconds; the actor
/// turns at its RotateSpeed and walks at its MoveSpeed.
/// </summary>
[RequireComponent(typeof(Seeker))]
public class AIFollow : MonoBehaviour
{
	public enum Command { Stay, Walk }

	/// <summary>
	/// What a character is told to do; set by the Actor. Enemies walk by the target search alone.
	/// </summary>
	public Command command = Command.Stay;

	public float repathRate = 0.5f;
	public float pickNextWaypointDistance = 0.5f;
	/// <summary>
	/// Distance at which the move point counts as reached.
	/// </summary>
	public float targetReached = 0.2f;
	public bool canSearch = true;

	protected Seeker seeker;
	protected Actor actor;
	protected Vector3[] path;
	protected int pathIndex = 0;
	protected float lastPathSearch = -9999;

	private bool m_targetSearch = false;
	private bool m_isWalking = false;

	public Seeker GetSeeker
	{
		get { return seeker; }
	}

	void Awake()
	{
		seeker = GetComponent<Seeker>();
		actor = GetComponent<Actor>();
	}

	void Update()
	{
		if (LevelInfo.GAME_PAUSE)
		{
			return;
		}
		if (!canSearch || !m_targetSearch || actor == null || actor.IsDead())
		{
			return;
		}
		// A character stops walking its path when told to stay (a skill is used).
		if (Global.IsCharacterActor(actor.m_characterType) && command == Command.Stay)
		{
			StopWalking();
			return;
		}

		if (Time.time - lastPathSearch >= repathRate)
		{
			Repath();
		}
		MoveAlongPath();
	}

	public void StartFindPath()
	{
		canSearch = true;
		lastPathSearch = -9999;
	}

	public void StopFindPath()
	{
		canSearch = false;
		Stop();
	}

	public void StarTargetSearch()
	{
		m_targetSearch = true;
		path = null;
		lastPathSearch = -9999;
	}

	public void CloseTargetSearch()
	{
		m_targetSearch = false;
		Stop();
	}

	/// <summary>
	/// Halts at once: the current path is dropped.
	/// </summary>
	public void Stop()
	{
		path = null;
		StopWalking();
	}

	/// <summary>
	/// Plays the clip of the new command.
	/// </summary>
	public void ChangeAnimation()
	{
		if (actor == null || actor.IsDead())
		{
			return;
		}
		if (command == Command.Walk)
		{
			if (!AnimationManager.IsPlaying(transform, Global.Animation_Walk))
			{
				AnimationManager.PlayAnimation(transform, Global.Animation_Walk, WrapMode.Loop);
			}
		}
		else
		{
			AnimationManager.PlayAnimation(transform, Global.Animation_Idle, WrapMode.Loop);
		}
	}

	protected virtual void Repath()
	{
		lastPathSearch = Time.time;
		if (seeker == null)
		{
			return;
		}
		seeker.StartPath(transform.position, GetMovePoint(), OnPathComplete);
	}

	protected void OnPathComplete(Vector3[] newPath)
	{
		// A search that ends after the actor was stopped is dropped.
		if (!m_targetSearch)
		{
			return;
		}
		if (newPath == null)
		{
			actor.CantFindTheWayToPoint = true;
			path = null;
			return;
		}
		actor.CantFindTheWayToPoint = false;
		path = newPath;
		// The first point is where the search started.
		pathIndex = 1;
	}

	private Vector3 GetMovePoint()
	{
		if (actor.IsAvoidCharacter)
		{
			return actor.AvoidCharacterPos;
		}
		return actor.TargetMovePosition;
	}

	private void MoveAlongPath()
	{
		// Nothing is done before the first path of this search has come back.
		if (path == null)
		{
			StopWalking();
			return;
		}

		Vector3 position = transform.position;
		Vector3 movePoint = GetMovePoint();
		movePoint.y = position.y;

		// The move point itself is reached: the walk is over (not while stepping aside).
		if (!actor.IsAvoidCharacter && (movePoint - position).sqrMagnitude <= targetReached * targetReached)
		{
			actor.CompleteFindPath = true;
			actor.SetActorStop(true);
			return;
		}

		if (pathIndex >= path.Length)
		{
			StopWalking();
			return;
		}

		// Near waypoints are passed over; the last one is walked to.
		Vector3 waypoint = path[pathIndex];
		waypoint.y = position.y;
		while ((waypoint - position).sqrMagnitude < pickNextWaypointDistance * pickNextWaypointDistance &&
			pathIndex < path.Length - 1)
		{
			pathIndex++;
			waypoint = path[pathIndex];
			waypoint.y = position.y;
		}

		float distance = (waypoint - position).magnitude;
		if (pathIndex == path.Length - 1 && distance <= targetReached)
		{
			// The end of this path; the next search goes on from here.
			StopWalking();
			return;
		}

		Vector3 direction = (waypoint - position).normalized;
		// Turns first: the actor walks only as fast as it faces the waypoint.
		float facing = actor.MoveToward(direction);
		float step = actor.GetActorAttr(Attribute.AttributeEnum.MoveSpeed) * Time.deltaTime * Mathf.Clamp01(facing);
		if (step > distance)
		{
			step = distance;
		}
		transform.Translate(transform.forward * step, Space.World);

		if (!m_isWalking || !AnimationManager.IsPlaying(transform, Global.Animation_Walk))
		{
			m_isWalking = true;
			AnimationManager.PlayAnimation(transform, Global.Animation_Walk, WrapMode.Loop);
		}
	}

	private void StopWalking()
	{
		if (m_isWalking)
		{
			m_isWalking = false;
			if (actor && !actor.IsDead())
			{
				AnimationManager.PlayAnimation(transform, Global.Animation_Idle, WrapMode.Loop);
			}
		}
	}
}
