/*
 * Flies the object straight toward Target at m_speed units per second. Once it arrives or the
 * target is gone, it stops its child emitters and hands the object to EffectAutoDestruct for
 * removal after 0.1 seconds.
 */
using UnityEngine;

public class DropHpAi : MonoBehaviour {
	GameObject m_target;
	public GameObject Target
	{
		get { return m_target; }
		set { m_target = value; }
	}
	public float m_speed = 10.0f;

	void Update () {
		if (Target)
		{
			Vector3 moveLen = Target.transform.position - transform.position;
			float fMoveDis = m_speed * Time.deltaTime;
			// Comparing squared lengths avoids a square root; at speed 10 and a 0.02 s frame the
			// step is 0.2, so a distance of 0.2 or less counts as arrival.
			if (moveLen.sqrMagnitude > fMoveDis * fMoveDis)
			{
				Vector3 normalMoveLen = moveLen.normalized;
				transform.Translate(normalMoveLen * fMoveDis);
			}
			else
			{
				Destroy();
			}
		}
		else
		{
			Destroy();
		}
	}
	void Destroy()
	{
		ParticleEmitter[] peList = GetComponentsInChildren<ParticleEmitter>();
		foreach (ParticleEmitter pe in peList)
		{
			if (pe)
			{
				pe.emit = false;
			}
		}


		EffectAutoDestruct autoDestruct = gameObject.AddComponent<EffectAutoDestruct>();
		if (autoDestruct)
		{
			autoDestruct.m_maxLastTime = 0.1f;
		}
	}
}
