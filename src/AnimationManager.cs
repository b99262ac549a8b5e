/*
 * Looks up and caches a character's base and torso Animation components, and uses them to set clip
 * speeds, read clip lengths, check playback, stop, and play clips. Both getters key static
 * LevelInfo pools by the transform's instance ID, and every other method goes through them, so
 * they all share that cache. The PlayAnimation overloads fill in defaults and funnel into the
 * seven-argument overload. That overload plays the base clip and, for character types from
 * Giant_Spin through Limo_Giant, a torso clip.
 */
using UnityEngine;

public class AnimationManager
{
	/// <summary>
	/// Returns null when the pool is null. A cached entry that compares equal to null (missing, or
	/// its Unity object destroyed) starts a fresh search under the child named
	/// Global.MESH_CHILD_NAME, and the result overwrites the entry. If that child is absent,
	/// nothing is cached and null is returned.
	/// </summary>
	public static Animation GetBaseAnim( Transform transform )
	{
		if (LevelInfo.BaseAnimationPool == null)
			return null;

		Animation baseAnim = null;

		int id = transform.GetInstanceID();
		if (LevelInfo.BaseAnimationPool.ContainsKey(id))
		{
			baseAnim = LevelInfo.BaseAnimationPool[id];
		}

		if (baseAnim == null)
		{
			Transform tmp;
			tmp = transform.FindChild(Global.MESH_CHILD_NAME);
			if (tmp)
			{
				baseAnim = tmp.GetComponentInChildren<Animation>();

				if (LevelInfo.BaseAnimationPool.ContainsKey(id))
				{
					LevelInfo.BaseAnimationPool[id] = baseAnim;
				}
				else
				{
					LevelInfo.BaseAnimationPool.Add(id, baseAnim);
				}

			}
		}

		return baseAnim;
	}

	/// <summary>
	/// Same lookup and caching as GetBaseAnim, but using TorsoAnimationPool and the child named
	/// Global.MESH_CHILD_TORSO_NAME.
	/// </summary>
	public static Animation GetTorsoAnim( Transform transform )
	{
		if (LevelInfo.TorsoAnimationPool == null)
			return null;

		Animation torsoAnim = null;

		int id = transform.GetInstanceID();
		if (LevelInfo.TorsoAnimationPool.ContainsKey(id))
		{
			torsoAnim = LevelInfo.TorsoAnimationPool[id];
		}

		if (torsoAnim == null)
		{
			Transform tmp;
			tmp = transform.FindChild(Global.MESH_CHILD_TORSO_NAME);
			if (tmp)
			{
				torsoAnim = tmp.GetComponentInChildren<Animation>();

				if (LevelInfo.TorsoAnimationPool.ContainsKey(id))
				{
					LevelInfo.TorsoAnimationPool[id] = torsoAnim;
				}
				else
				{
					LevelInfo.TorsoAnimationPool.Add(id, torsoAnim);
				}

			}
		}

		return torsoAnim;
	}

	/// <summary>
	/// Base and torso are set independently; either one is skipped if it has no state named clip.
	/// </summary>
	public static void SetSpeed( Transform transform, string clip, float speed )
	{
		Animation anim;
		
		anim = GetBaseAnim( transform );
		if (anim && anim[clip])
		{
			anim[clip].speed = speed;
		}
		
		anim = GetTorsoAnim( transform );
		if (anim && anim[clip])
		{
			anim[clip].speed = speed;
		}
	}
	
	/// <summary>
	/// Divides the clip length by its current speed to get playback time: a 2 second clip at speed
	/// 0.5 gives 4. Returns 0 when the base animation or clip is missing; a speed of 0 gives a
	/// float infinity, not an exception.
	/// </summary>
	public static float GetRealLength( Transform transform, string clip)
	{
		Animation anim = GetBaseAnim( transform );
		if (anim && anim[clip])
		{
			return anim[clip].length / anim[clip].speed;
		}
		return 0;
	}
	
	public static float GetLength( Transform transform, string clip)
	{
		Animation anim = GetBaseAnim( transform );
		if (anim && anim[clip])
		{
			return anim[clip].length;
		}
		return 0;
	}
	
	public static bool IsPlaying( Transform transform )
	{
		Animation anim = GetBaseAnim( transform );
		if (anim)
			return anim.isPlaying;
		return false;
	}
	
	public static bool IsPlaying( Transform transform, string clip )
	{
		Animation anim = GetBaseAnim( transform );
		if (anim && anim[clip])
		{
			// On an object with a GiantSpin component, walk is answered by that component, because
			// PlayAnimation swaps the generic walk name for the giant's own clip. This is reached
			// only if the base Animation also has a state with the generic name.
			if (Global.Animation_Walk == clip)
			{
				GiantSpin giant = transform.GetComponent<GiantSpin>();
				if (giant) return giant.IsPlayingWalkAnim();
			}
			
			return anim.IsPlaying( clip );
		}
		return false;
	}
	
	public static bool TorsoIsPlaying( Transform transform )
	{
		Animation anim = GetTorsoAnim( transform );
		if (anim)
			return anim.isPlaying;
		return false;
	}
	
	public static void StopAnimation( Transform transform )
	{
		Animation anim = GetBaseAnim( transform );
		if (anim)
			anim.Stop();
		
		anim = GetTorsoAnim( transform );
		if (anim)
			anim.Stop();
	}
	
	#region PlayAnimation
	public static void PlayAnimation( Transform transform, string clip )
	{
		PlayAnimation( transform, clip, false, WrapMode.Once );
	}
	
	public static void PlayAnimation( Transform transform, string clip, string clipTorso )
	{
		PlayAnimation( transform, clip, clipTorso, false, WrapMode.Once );
	}

	public static void PlayAnimation( Transform transform, string clip, bool isQueued )
	{
		PlayAnimation( transform, clip, isQueued, WrapMode.Once );
	}
	
	public static void PlayAnimation( Transform transform, string clip, string clipTorso, bool isQueued )
	{
		PlayAnimation( transform, clip, clipTorso, isQueued, WrapMode.Once );
	}

	public static void PlayAnimation( Transform transform, string clip, WrapMode wm )
	{
		PlayAnimation( transform, clip, false, wm );
	}
	
	public static void PlayAnimation( Transform transform, string clip, string clipTorso, WrapMode wm )
	{
		PlayAnimation( transform, clip, clipTorso, false, wm );
	}

	public static void PlayAnimation( Transform transform, string clip, float speed )
	{
		PlayAnimation( transform, clip, false, WrapMode.Once, speed );
	}
	
	public static void PlayAnimation( Transform transform, string clip, string clipTorso, float speed )
	{
		PlayAnimation( transform, clip, clipTorso, false, WrapMode.Once, speed );
	}
	
	public static void PlayAnimation( Transform transform, string clip, bool isQueued, float speed )
	{
		PlayAnimation( transform, clip, isQueued, WrapMode.Once, speed );
	}
	
	public static void PlayAnimation( Transform transform, string clip, string clipTorso, bool isQueued, float speed )
	{
		PlayAnimation( transform, clip, clipTorso, isQueued, WrapMode.Once, speed );
	}
	
	/// <summary>
	/// Overloads without a speed reuse the base clip's current speed. They do nothing at all, torso
	/// included, when the base animation lacks clip.
	/// </summary>
	public static void PlayAnimation( Transform transform, string clip, bool isQueued, WrapMode wm )
	{
		Animation anim = GetBaseAnim( transform );
		if (anim && anim[clip])
		{
			PlayAnimation( transform, clip, isQueued, wm, anim[clip].speed );
		}
	}
	
	public static void PlayAnimation( Transform transform, string clip, string clipTorso, bool isQueued, WrapMode wm )
	{
		Animation anim = GetBaseAnim( transform );
		if (anim && anim[clip])
		{
			PlayAnimation( transform, clip, clipTorso, isQueued, wm, anim[clip].speed );
		}
	}
	
	/// <summary>
	/// With no separate torso clip given, the base clip name is played on the torso too.
	/// </summary>
	public static void PlayAnimation( Transform transform, string clip, bool isQueued, WrapMode wm, float speed  )
	{
		PlayAnimation( transform, clip, clip, isQueued, wm, speed );
	}

	/// <summary>
	/// The base wrap mode is reused for the torso.
	/// </summary>
	public static void PlayAnimation( Transform transform, string clip, string clipTorso, bool isQueued, WrapMode wm, float speed )
	{
		PlayAnimation( transform, clip, clipTorso, isQueued, wm, wm, speed );
	}

	public static void PlayAnimation( Transform transform, string clip, string clipTorso, bool isQueued, WrapMode wm, WrapMode wmTorso, float speed )
	{
		Actor actor = transform.GetComponent<Actor>();
		if (actor == null)
			return;
		
		// For Giant_Spin actors, the generic walk and idle names are mapped to the GiantSpin
		// component's own clips before playback; without that component the name is kept.
		if (actor.m_characterType == Global.CharIndex.Giant_Spin)
		{
			if (Global.Animation_Walk == clip)
			{
				GiantSpin giant = transform.GetComponent<GiantSpin>();
				if (giant) clip = giant.Animation_Walk;
			}
			
			if (Global.Animation_Idle == clip)
			{
				GiantSpin giant = transform.GetComponent<GiantSpin>();
				if (giant) clip = giant.Animation_Idle;
			}
		}
		
		Global.CharIndex current = Global.CharIndex.NONE;
		if (actor)
			current = actor.m_characterType;
		
		Animation anim;
		
		// A null or empty base clip skips only the base; the torso clip can still play.
		if (clip != null && clip != string.Empty)
		{
			anim = GetBaseAnim( transform );
			if (anim && anim[clip])
			{
				anim[clip].wrapMode = wm;
				anim[clip].speed = speed;
				
				if (!isQueued)
				{
					anim.Play(clip);
				}
				else
				{
					anim.PlayQueued(clip);
				}
			}
		}
		
		// Relies on enum order: only character types declared from Giant_Spin to Limo_Giant drive
		// a torso Animation, at the same speed as the base.
		if (current >= Global.CharIndex.Giant_Spin && current <= Global.CharIndex.Limo_Giant)
		{
			if (clipTorso != null && clipTorso != string.Empty)
			{
				anim = GetTorsoAnim( transform );
				if (anim && anim[clipTorso])
				{
					anim[clipTorso].wrapMode = wmTorso;
					anim[clipTorso].speed = speed;

					if (!isQueued)
					{
						anim.Play(clipTorso);
					}
					else
					{
						anim.PlayQueued(clipTorso);
					}
				}
			}
		}
	}
	#endregion
}
