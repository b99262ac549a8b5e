/*
 * Aims each shot of a burst in a different random direction. m_bulletAngle is split into
 * m_bulletNumber equal sectors, and each shot uses a sector not yet used until all are used.
 * PostAttack spaces shots by m_shotInterval and applies the full cooldown after the last one. In
 * networked play, draws use a shared seed that the owner renews after more than SynRandomSeedTime
 * seconds.
 */
using UnityEngine;

public class RandomShotEnemy : Enemy {

	public int m_bulletNumber = 3;
	public float m_bulletAngle = 120f;
	public float m_shotInterval = 0.2f;
	
	private int m_shotIndex = 0;
	private bool[] m_hasShot;
	private float[] m_minAngle;
	private float[] m_maxAngle;
	private float SynRandomSeedTimer;
	private float SynRandomSeedTime = 2f;

	public override void Start () {
		base.Start();

		m_hasShot = new bool[m_bulletNumber];
		m_minAngle = new float[m_bulletNumber];
		m_maxAngle = new float[m_bulletNumber];
		for (int i = 0; i < m_bulletNumber; i++) {
			m_hasShot[i] = false;
			// With 120 degrees and 3 bullets, the sectors are [-60,-20], [-20,20] and [20,60]
			// around forward.
			m_minAngle[i] = -m_bulletAngle * 0.5f + i * m_bulletAngle / m_bulletNumber;
			m_maxAngle[i] = -m_bulletAngle * 0.5f + (i + 1) * m_bulletAngle / m_bulletNumber;
		}
	}
	
	private Vector3 SelectDirection() {
		
		CheckReset();
		int count = 0;
		int[] array = new int[m_bulletNumber];
		for (int i = 0; i < m_bulletNumber; i++) {
			if (!m_hasShot[i]) {
				array[count++] = i;
			}
		}

		// Reseeding before each draw makes peers that hold the same seed draw the same values.
		if (Global.IsNetWork)
			Random.seed = m_NetworkRandomSeed;

		int index = array[Random.Range(0, count)];
		if (!m_hasShot[index]) {
			if (Global.IsNetWork)
				Random.seed = m_NetworkRandomSeed;

			float angle = Random.Range(m_minAngle[index], m_maxAngle[index]);
			// Rotates about the actor's position to read the turned forward, then rotates back so
			// the facing is unchanged.
			transform.RotateAround(m_Actor.LastPos, transform.up, angle);
			Vector3 ret = transform.forward;
			transform.RotateAround(m_Actor.LastPos, transform.up, -angle);
			m_hasShot[index] = true;
			return ret;
		}
		return transform.forward;
	}
	
	private void CheckReset() {
		bool reset = true;
		foreach (bool buf in m_hasShot) {
			if (!buf) {
				reset = false;
			}
		}
		if (reset) {
			for (int i = 0; i < m_bulletNumber; i++) {
				m_hasShot[i] = false;
			}
		}
	}

	public override void PostAttack () {
		Gun gun = (Gun)m_Actor.GetEquip( Actor.EquipEnum.Weapon );
		gun.SetDirection(SelectDirection());

		m_shotIndex++;
		if (m_shotIndex >= m_bulletNumber) {
			m_shotIndex = 0;
			m_Actor.SetAttackCoolDown();
		} else {
			m_Actor.SetAttackCoolDown(m_shotInterval);
		}
	}

	public override void AiOtherUpdate () {
		base.AiOtherUpdate();
		if(Global.IsNetWork)
		{
			if (networkView.isMine)
				SynRandomSeedTimer += Time.deltaTime;
		} 
	}

	public void OnSetAttackCoolDown() {
		if(Global.IsNetWork)
		{
			if(networkView.isMine && SynRandomSeedTimer > SynRandomSeedTime)
			{
				SynRandomSeedTimer = 0;
				m_NetworkRandomSeed = Random.Range(0, 10000);
				CallSynActorRandomSeed(m_NetworkRandomSeed);
			}
		}
	}
}
