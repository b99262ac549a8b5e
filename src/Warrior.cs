/*
 * A player character AI that runs the shared BaseAI with the user's selected target and point on
 * each update.
 */
using UnityEngine;

/// <summary>

/// Warrior.

/// </summary>

public class Warrior : CharacterAi

{

	public GameObject m_runSendBuff;

	public float      m_runSendBuffRadius = 1.0f;



		public override void Start()

		{
				base.Start();
				m_Actor.StartFindPath();
		}

		

		public override void AiUpdate()

		{
				base.AiUpdate();
				
				BaseAI(
						m_Actor.GetUserSelectTarget(),
						m_Actor.GetUserSelectPoint()
						);
				
		
			// While the warrior moves, each valid enemy strictly inside m_runSendBuffRadius gets
			// m_runSendBuff. Comparing squared distances avoids a square root, e.g. a radius of 2
			// is checked against 4.
			if( m_runSendBuff && !m_Actor.IsActorMoveStop() )
			{

				foreach( GameObject enemy in LevelInfo.Active.m_currentEnemyObjects )
				{
					if( Global.IsValidObject(enemy) )
					{

			            Vector3 diff = enemy.transform.position - transform.position;

			            float  dist  = diff.sqrMagnitude;

			            if( dist < m_runSendBuffRadius * m_runSendBuffRadius)
			            {

							Actor targetActor = enemy.GetComponent<Actor>();

				            if( targetActor )

				            targetActor.AddBuff( m_runSendBuff, this.gameObject, enemy );

			            }	

					}	

				}

			}


	    }	
}
