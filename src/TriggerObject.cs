/*
 * Turns a character's presence into an energy charge. Each stay call from a character-tagged
 * collider adds m_energeUpSpeedPerChar, and reaching m_mp sets Activated. Each Update drains the
 * charge, faster when active, and clears activation at 0.
 */
using UnityEngine;


public class TriggerObject : MpObject 
{
	
	
	
	protected bool m_isActivated ;
	
	public float m_energeUpSpeedPerChar = 5f;
	public float m_energeDownSpeedWhenInactive = 1f;
	public float m_energeDownSpeedWhenActive = 1.5f;
	
	public bool Activated
	{
		get { return m_isActivated;}
	}

	
	
	
	// Use this for initialization
	public override void Start () 
	{
		base.Start();
	}
	
	// Update is called once per frame
	public override void Update () 
	{
		base.Update();
        // The drain is per frame, not per second: from a full 10000 at the active rate of 1.5,
        // activation lasts about 6667 frames without a character.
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

	public void LateUpdate()
	{
	}

	


    public virtual void OnChildTriggerEnter(Collider other)
    {
	
    }

    public virtual void OnChildTriggerExit(Collider other)
    {
    }
	
    public virtual void OnChildTriggerStay(Collider other)
    {
		if (other.gameObject.tag == Global.CHARACTER_TAG)
		{
            m_curMp += m_energeUpSpeedPerChar;
			if (m_curMp >= m_mp)
			{
				m_curMp = m_mp;
				m_isActivated = true;
			}
		}
    }
	
}
