using UnityEngine;

/// <summary>
/// The spinning giant. It fights as any enemy, but walks and stands with clips of its own:
/// AnimationManager plays Animation_Walk and Animation_Idle of this component wherever the generic
/// walk and idle clips are asked for, and asks it whether it is walking.
/// </summary>
public class GiantSpin : Enemy
{
	public string Animation_Walk = Global.Animation_Walk;
	public string Animation_Idle = Global.Animation_Idle;

	/// <summary>
	/// Whether the giant's own walk clip plays on its base model.
	/// </summary>
	public bool IsPlayingWalkAnim()
	{
		Animation anim = AnimationManager.GetBaseAnim(transform);
		if (anim && anim[Animation_Walk])
		{
			return anim.IsPlaying(Animation_Walk);
		}
		return false;
	}
}
