using UnityEngine;




/// <summary>

/// Medic.

/// </summary>

public class Medic : CharacterAi

{

  	private GameObject healTarget;

	



		public override void Start()

		{
				base.Start();
				m_Actor.StartFindPath();
		}

	

	
	public override void AiUpdate()

		{
				base.AiUpdate();
				GameObject selectTarget = m_Actor.GetUserSelectTarget();
				BaseAI(selectTarget,
						m_Actor.GetUserSelectPoint()
						);
	}
	
	
	
	/// <summary>

    /// Check if the target need to be changed.

    /// </summary>

    /// <returns> True for need to change target and false for do not need to change target. </returns>

	private bool CheckTargetIsNeedChange( )

	{

		GameObject target = m_Actor.GetUserSelectTarget();

		

		if( target )

		{

			Actor targetActor = target.GetComponent( typeof(Actor) ) as Actor;

			// A target is dropped only when it is a character at or above max HP, so a full-health
			// ally no longer needs the medic.
			if( target && targetActor && 

				target.tag == Global.CHARACTER_TAG &&

				targetActor.Hitpoint >= targetActor.GetActorAttr( Attribute.AttributeEnum.MaxHp) )

			{

				return true;			

			}

		}

		return false;

		

	}	


	/// <summary>

    /// Finds the heal target.

    /// </summary>

    /// <returns> The heal target. </returns>

	public GameObject FindHealTarget()

	{

		

		// Heal targets are only searched for while a weapon is equipped; with none, this always
		// returns null.
		Equipment equip = (Equipment)m_Actor.GetEquip( Actor.EquipEnum.Weapon );


		if( equip)

		{
			// An existing target is kept while it is still below max HP, even if it has moved out
			// of range.
			if( healTarget)

             {

			    Actor healTargetActor = healTarget.GetComponent<Actor>();

			    if( healTargetActor.Hitpoint < healTargetActor.GetActorAttr(Attribute.AttributeEnum.MaxHp) )

			    {					

				    return healTarget;

			    }

		   }

		

			// The list is copied to an array first, so the loop walks a snapshot of the live list.
			GameObject[] charObjs = LevelInfo.Active.m_currentCharObjects.ToArray();

			foreach( GameObject obj in charObjs )

		   {

                if( obj)
				{

			      Actor actor = obj.GetComponent<Actor>();

			      // The first hurt character within the injector's radius is returned, in list
			      // order rather than by distance or lowest HP.
			      if( actor.Hitpoint < actor.GetActorAttr(Attribute.AttributeEnum.MaxHp) )

			      {

				      HealInjector injector = ( HealInjector ) m_Actor.GetEquip( Actor.EquipEnum.Weapon );

				      Vector3 diff = obj.transform.position - transform.position;

                      // This compares squared lengths to avoid a square root. For example, a
                      // radius of 3 gives 9.
                      if( (diff).sqrMagnitude <= injector.m_attackRadius * injector.m_attackRadius )
				      {

					      return obj;

				      }

			      }


			    }

		   }		

		}			 

		

		return null;

	}	
}
