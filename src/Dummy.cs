/*
 * A passive enemy: BaseAI, Update and Die do nothing, and DamageAdjust always returns 0. On each
 * call it plays Hurt on the Scarecrow child's animation only when that animation is idle, so a hit
 * never restarts a running clip.
 */
using UnityEngine;




public class Dummy : Enemy

{

	private Animation  m_Animation;

	// Use this for initialization

	public override void Start () 

	{

	    Transform child = transform.FindChild("Scarecrow");

		if( child)

		{

		m_Animation = child.gameObject.animation;	

		}	

	}

	

	// Update is called once per frame

	void Update () 

	{

		

	}

	

	public override void BaseAI(GameObject selectTarget, Vector3 selectPoint)

	{

		

	}



	public override float DamageAdjust()

	{

		if( m_Animation && !m_Animation.isPlaying)

		{

			m_Animation.Play( "Hurt" );

		}

		return 0.0f;

	}

	

	public override void Die()

	{

		

	}

}
