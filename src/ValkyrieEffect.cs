/*
 * Effect object parented under an Actor. When it explodes, it deals its stored damage to that
 * parent actor on behalf of the skill user, then removes itself. The setters configure damage,
 * user, hurt effect and self-destroy mode beforehand. In self-destroy mode, Update triggers the
 * explosion once the Valkyrie animation has stopped; otherwise the explosion happens only through
 * a call to StarExplode.
 */
using UnityEngine;

public class ValkyrieEffect : MonoBehaviour {
	
	GameObject m_skillUser;
	float m_damage;
	bool m_isPlayHurt = false;
	bool m_selfDestroy = false;
	
	public GameObject m_exploderEffcetPerfab;
	
	Bullet m_missile;
	public Bullet Missile
	{
		get { return m_missile; }
		set { m_missile = value; }
	}
	
	public enum State
	{
		PlayAnim,
		Missile,
		Explode
	}
	
	State m_state;
	public State ValkyrieState
	{
		get { return m_state; }
		set { m_state = value; }
	}
	
	// Update is called once per frame
	void Update () {
		
		if (m_selfDestroy && 
		!animation.IsPlaying(Global.Animation_Valkyrie))
		{
			StarExplode();
		}
	}
	
	public void StarExplode()
	{
		// Requires a parent; the damaged actor is the Actor on that parent object.
		Actor valkyrieActor = transform.parent.gameObject.GetComponent<Actor>();
		if (valkyrieActor)
		{
			if(m_isPlayHurt)
			{
				if(transform.parent.collider)
				{
					valkyrieActor.PlayHurtEffect(transform.parent.collider.bounds.center);
				}
				else
				{
					valkyrieActor.PlayHurtEffect(transform.parent.position);
				}
			}
			if(m_skillUser)
			{
				valkyrieActor.SetAttacker(m_skillUser);
			}
			if(m_damage > 0)
			{
				valkyrieActor.OnApplyDamage(m_damage, 0);	
			}
		}
		// The explosion prefab is spawned only when the explosion is not the self-destroy kind.
		if(!m_selfDestroy && m_exploderEffcetPerfab)
		{
			Instantiate(m_exploderEffcetPerfab, transform.position, transform.rotation);
		}
		Destroy(gameObject);
	}
	
	public void Hide()
	{
		// Hides only the first renderer found on this object or its children.
		Renderer m_render = GetComponentInChildren<Renderer>();
		m_render.enabled = false;
	}
	
	public void SetPlayHurt(bool isplay)
	{
		m_isPlayHurt = isplay;
	}
	
	public void SetUser(GameObject go)
	{
		m_skillUser = go;
	}
	
	public void SetDamage(float dmg)
	{
		m_damage = dmg;
	}
	
	public void SetSelfDestroy(bool des)
	{
		m_selfDestroy = des;
	}
}
