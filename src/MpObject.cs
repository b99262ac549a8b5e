/*
 * Adds an energy charge, m_curMp capped by m_mp, to a stationary actor and keeps the base class's
 * HP drawing in Update.
 */
using UnityEngine;


public class MpObject : StationaryActor 
{
	
	public GUITexture m_mpBgPerfab;
	public GUITexture m_mpFgPerfab;

    public float m_mp = 10000f;
    protected float m_curMp;
    protected float m_mpShowWScale = 500f;
    protected float m_mpShowYScale = 500f;
    protected float m_mpShowHBase = 30f;

    public override void Start()
    {
        base.Start();
        m_curMp = 0f;
    }

    public override void Update()
    {
        base.Update();
        DrawMP();
    }

    /// <summary>
    /// Applies the same defence rule as the base, with a floor of 1. On death it destroys the
    /// object directly, skipping Die's coin drop, wall rescan, effect, sound and HP texture
    /// cleanup.
    /// </summary>
    public override void OnApplyDamage(float damage)
    {
        //subtract def
        if (!m_isImmortal)
        {
            damage -= m_defence;
            if (damage < 1f)
                damage = 1f;

            //subtract HP
            m_curHp = m_curHp - damage;

            //check if need to die
            if (m_curHp <= 0f)
            {
                Destroy(gameObject);
            }
        }
    }


	
    protected void DrawMP()
    {
    }

}
