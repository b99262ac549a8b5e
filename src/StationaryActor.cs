/*
 * Base for immobile actors with optional health. Actors are immortal unless m_isImmortal is
 * cleared; a mortal actor has its HP filled in Start, its bar drawn in Update, and can be killed
 * by damage. Death runs Die, which may drop coins through the assigned spawner and rescans
 * pathfinding for wall-layer objects. DestroyActor then spawns the die effect and destroys the HP
 * textures and the GameObject.
 */
using UnityEngine;

public class StationaryActor : MonoBehaviour
{
	
	
	public bool m_isImmortal = true;
	public GUITexture m_hpBgPerfab;
	public GUITexture m_hpFgPerfab;
	
	protected GUITexture m_hpBottomTexture;
	protected GUITexture m_hpTopTexture;
	
	public float m_hp = 1f;
	protected float m_curHp;
	public float m_defence;
	protected float m_hpShowWScale = 500f;
	protected float m_hpShowYScale = 500f;
	protected float m_hpShowHBase = 30f;

    public GameObject m_hurtEffect;
    public GameObject m_dieEffect;

    private AudioSource m_audioSource;
    public AudioClip m_dieAudio;

    private Spawner m_spawner;

    /// <summary>
    /// Set from outside. Without it, or without an active UserPack, Die drops no coins.
    /// </summary>
    public Spawner EnemySpawner
    {
        get { return m_spawner; }
        set { m_spawner = value; }
    }

    public virtual void Start()
    {
        if (!m_isImmortal)
        {
            m_curHp = m_hp;
        }
        if (m_dieAudio)
        {
        }
    }
    public virtual void Update()
    {
        if (!m_isImmortal)
        {
            DrawHp();
        }
    }

    public void PlayHurtEffect(Vector3 position)
    {
        if (m_hurtEffect)
        {
            Instantiate(m_hurtEffect, position, Quaternion.identity);
        }
    }
    public void SetAttacker(GameObject attacker)
    {

    }
    public virtual void OnApplyDamage(float damage)
    {
        if (!m_isImmortal)
        {
            // Defence is subtracted with a floor of 1, so every hit hurts: 12 damage against 5
            // defence removes 7, and 3 against 5 removes 1.
            damage -= m_defence;
            if (damage < 1f)
                damage = 1f;

            m_curHp = m_curHp - damage;

            //check if need to die
            if (m_curHp <= 0f)
            {
                Die();
                // The sound is requested after Die. Unity's Destroy takes effect at the end of the
                // frame, so this component still runs this line.
                PlaySound(m_dieAudio);
            }
        }
    }

    public void PlaySound(AudioClip sound )
    {
        AudioManager.PlaySfx(m_audioSource, sound);
    }

    /// <summary>
    /// Not gated by m_isImmortal. Healing is clamped to m_hp, so 8 HP plus a heal of 5 with an m_hp
    /// of 10 gives 10.
    /// </summary>
    public void OnApplyHeal(float heal)
    {
        m_curHp += heal;
        if (m_curHp > m_hp)
        {
            m_curHp = m_hp;
        }
    }

    public virtual void Die()
    {
        if (UserPack.Active && EnemySpawner)
        {
            int coinCount = EnemySpawner.GetEnemyCoinDrop();
            if (coinCount > 0)
            {
                //generate coins
                UserPack.Active.InitCoin(transform.position, coinCount);
            }
        }
        // Rescanning only for wall-layer objects updates the pathfinding graph where a wall
        // disappeared.
        if (gameObject.layer == LayerMask.NameToLayer(Global.Wall_Layer))
        {
            RescanAstar();
        }
        DestroyActor();
    }

    public virtual void DestroyActor()
    {
        if (m_dieEffect)
        {
            GameObject dieEffect = (GameObject)Instantiate(m_dieEffect, transform.position, transform.rotation);
            EffectAutoDestruct effAutoDestruct = dieEffect.GetComponent<EffectAutoDestruct>();
            if (dieEffect.animation != null && effAutoDestruct == null)
            {
            }
        }
        Destroy(m_hpBottomTexture);
        Destroy(m_hpTopTexture);
        Destroy(gameObject);
    }

    public void RescanAstar()
    {
        AstarPath.active.SetNodes(true, collider.bounds,true);
    }

    public virtual bool IsDead()
    {
        //always alive
        return false;
    }

    public void DrawHp()
    {
        Global.DrawHpMp(m_hpBottomTexture,m_hpTopTexture,m_curHp,m_hp,gameObject,m_hpShowWScale,m_hpShowYScale,m_hpShowHBase,true);

    }

}
