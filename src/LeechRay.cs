/*
 * Loops a particle circle from the target to the hand while the effect is active. StartCircle
 * places the circle at the target and starts a countdown of m_circleAppearTime plus
 * m_circleDisappearTime. Update moves the circle toward the hand during the appear part, then
 * stops emitting, waits out the disappear part and restarts. StopCircle ends the loop.
 * DestroyCircle removes the circle, letting particles fade first when it has an emitter.
 */
using UnityEngine;

public class LeechRay : MonoBehaviour {

    [HideInInspector]
	public Transform m_handTrans;
    /// <summary>
    /// m_handTrans and m_targetTrans must be set before StartCircle, as both are read without
    /// checks.
    /// </summary>
    [HideInInspector]
   	public Transform m_targetTrans;
    public GameObject m_circleEffect;
    private GameObject m_circleObject;
    private ParticleEmitter m_circleEmitter;
    private bool m_isAnimating;
    private float m_circleTimer;
    public GameObject m_dropHpEffect;

    public float m_circleAppearTime = 0.5f;
    public float m_circleDisappearTime = 0.3f;

	// Use this for initialization
	void Start () {
	    if(m_circleEffect)
        {
            // Instantiated without a parent, so it does not follow this object and is positioned
            // by Update.
            m_circleObject = (GameObject)Instantiate(m_circleEffect);
            m_circleEmitter = m_circleObject.particleEmitter;
            if(m_circleEmitter)
            {
                m_circleEmitter.emit = false;
            }
            m_isAnimating = false;
            m_circleTimer = 0.0f;
        }
	}
	
	// Update is called once per frame
	void Update () {
	    if(m_circleObject && m_isAnimating)
        {
            // Above m_circleDisappearTime the circle is still travelling.
            if(m_circleTimer > m_circleDisappearTime)
            {
                m_circleTimer -= Time.deltaTime;
                // The frame that crosses into the disappear part only stops emitting and does not
                // move the circle.
                if(m_circleTimer <= m_circleDisappearTime)
                {
                    if(m_circleEmitter)
                    {
                        m_circleEmitter.emit = false;
                    }
                }
                else
                {
                    Vector3 targetPos = m_targetTrans.position;
                    Vector3 handPos = m_handTrans.position;
                    // Progress runs 0 to 1 over the appear time: with defaults 0.5 and 0.3, a
                    // timer of 0.55 gives (0.8 - 0.55) / 0.5 = 0.5, halfway to the hand.
                    m_circleObject.transform.position = Vector3.Lerp(targetPos, handPos, (m_circleAppearTime + m_circleDisappearTime - m_circleTimer) / m_circleAppearTime);
                }
            }
            else if(m_circleTimer > 0.0f)
            {
                m_circleTimer -= Time.deltaTime;
                if(m_circleTimer <= 0.0f)
                {
                    StartCircle();
                }
            }
        }
	}
    public void StartCircle()
    {
        if(m_circleObject)
        {
            m_isAnimating = true;
            m_circleTimer = m_circleAppearTime + m_circleDisappearTime;
            m_circleObject.transform.position = m_targetTrans.position;
            if(m_circleEmitter)
            {
                m_circleEmitter.emit = true;
            }
        }
    }
    public void StopCircle()
    {
        if(m_circleObject)
        {
            m_isAnimating = false;
            if(m_circleEmitter)
            {
                m_circleEmitter.emit = false;
            }
        }
    }
    public void DestroyCircle()
    {
        if(m_circleObject)
        {
            if(m_circleEmitter)
            {
                EffectAutoDestruct autoDestruct = m_circleObject.AddComponent<EffectAutoDestruct>();
                // Two seconds lets already emitted particles finish before the object is removed.
                autoDestruct.m_maxLastTime = 2;
                m_circleEmitter.emit = false;
            }
            else
            {
                Destroy(m_circleObject);
            }
        }
    }
}
