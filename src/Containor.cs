/*
 * Moves one kind of load, the m_content texture, between this object and characters. A source
 * hands loads to empty-handed characters until its stock runs out, and a collector takes matching
 * loads until it is full. A qualifying character that stays inside claims the object and fills the
 * inherited charge; when the charge reaches m_mp, one load changes hands and the charge, owner and
 * activation reset. Update and OnChildTriggerStay replace the inherited versions without calling
 * them.
 */
using UnityEngine;

public class Containor : TriggerObject
{
    private GameObject m_owner;
    public Texture m_content;
    public int m_maxQuantity = 5;
    private int m_leftQuantity;

    public bool IsFull
    {
        get { return m_leftQuantity >= m_maxQuantity; }
    }

    //init
    public bool m_isCollector;
    public override void Start()
    {
        base.Start();
        // With zero decay, a partly filled charge is kept rather than drained until the owner
        // leaves or the transfer completes.
        m_energeDownSpeedWhenInactive = 0f;
        m_energeDownSpeedWhenActive = 0f;
        if (m_isCollector)
        {
            // A collector starts empty and a source starts full, so with a positive m_maxQuantity
            // IsFull starts true only for a source.
            m_leftQuantity = 0;
        }
        else
        {
            m_leftQuantity = m_maxQuantity;
        }


    }

    public override void Update()
    {
        if (!m_isImmortal)
        {
            // Shows stock, not health, on the HP bar textures: for a source with 3 of 5 left, the
            // bar is at 3/5.
            Global.DrawHpMp(m_hpBottomTexture, m_hpTopTexture, (float)m_leftQuantity,
                            (float)m_maxQuantity, gameObject, m_hpShowWScale, m_hpShowYScale, m_hpShowHBase, false);
        }
        if (m_curMp > 0f && m_curMp < m_mp)
        {
            DrawMP();
        }
        if (m_isActivated)
        {
            m_curMp -= m_energeDownSpeedWhenActive;
        }
        else
        {
            m_curMp -= m_energeDownSpeedWhenInactive;
        }
        if (m_curMp <= 0f)
        {
            m_curMp = 0f;
            m_isActivated = false;
        }
    }

    public override void OnChildTriggerEnter(Collider other)
    {
    }

    public override void OnChildTriggerExit(Collider other)
    {
        // Losing the owner discards its partial charge, so the next character starts from zero.
        if (other.gameObject == m_owner)
        {
            m_owner = null;
            m_curMp = 0f;
        }
    }

    public override void OnChildTriggerStay(Collider other)
    {
        if (other.gameObject.tag == Global.CHARACTER_TAG)
        {
            if (m_isCollector)
            {
                CharacterAi charAi = other.gameObject.GetComponent<CharacterAi>();
                if (charAi == null)
                {
                    return;
                }

                if (charAi.Load != m_content)
                {
                    return;
                }
                if (m_leftQuantity >= m_maxQuantity)
                {
                    return;
                }
            }
            else
            {
                CharacterAi charAi = other.gameObject.GetComponent<CharacterAi>();
                if (charAi == null)
                {
                    return;
                }

                if (charAi.Load != null)
                {
                    return;
                }
                if (m_leftQuantity <= 0)
                {
                    return;
                }
            }

            // The first qualifying character claims the object, and others are ignored until the
            // owner leaves or finishes.
            if (m_owner == null)
            {
                m_owner = other.gameObject;
            }

            if (m_owner == other.gameObject)
            {
                // With the defaults of 5 per call and an m_mp of 10000, a transfer takes 2000 stay
                // calls.
                m_curMp += m_energeUpSpeedPerChar;
                if (m_curMp >= m_mp)
                {
                    m_curMp = m_mp;
                    m_isActivated = true;
                    if (m_isCollector)
                    {
                        CharacterAi charAi = m_owner.GetComponent<CharacterAi>();
                        charAi.Load = null;
                        ++m_leftQuantity;
                    }
                    else
                    {
                        CharacterAi charAi = m_owner.GetComponent<CharacterAi>();
                        charAi.Load = m_content;
                        --m_leftQuantity;
                    }
                    // Resetting here readies the object for the next transfer immediately.
                    m_owner = null;
                    m_curMp = 0f;
                    m_isActivated = false;
                }
            }
        }
    }


}
