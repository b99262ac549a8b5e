/// <summary>

/// Gunner.

/// </summary>

public class Gunner : CharacterAi

{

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
	    }	
	
	/// <summary>
	/// Damages the adjust.
	/// </summary>
	/// <returns>The adjust.</returns>
	public override float DamageAdjust()
    {
		// A factor of 1 leaves incoming damage unchanged; compare the dummy, which returns 0.
		return 1.0f;
	}	
}
