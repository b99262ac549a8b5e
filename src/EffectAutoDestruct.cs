using UnityEngine;

public class EffectAutoDestruct : MonoBehaviour {
	public float m_maxLastTime = 1.0f;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Counts down in scaled time, so the object is never removed while time is paused.
		m_maxLastTime -= Time.deltaTime;
		if (m_maxLastTime < 0.0f)
		{
			Destroy();
		}
	}
	void Destroy()
	{
		Destroy(gameObject);
	}
}
