// Stand-in for the Unity Standard Assets image-effect base class PostEffectsBase (with the game's TurnEnable/TurnUnEnable): state only (enabled), nothing is drawn.
using UnityEngine;

public class PostEffectsBase : MonoBehaviour
{
	public void TurnEnable()
	{
		enabled = true;
	}

	public void TurnUnEnable()
	{
		enabled = false;
	}
}
