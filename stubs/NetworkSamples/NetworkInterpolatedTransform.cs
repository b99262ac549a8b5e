// Stand-in for the Unity networking-sample script NetworkInterpolatedTransform: keeps the state it is given (enabled, InitState); with one local peer no remote state arrives to interpolate.
using UnityEngine;

public class NetworkInterpolatedTransform : MonoBehaviour
{
	// The buffered state: the last position and rotation this transform was given, and when.
	public Vector3 statePosition;
	public Quaternion stateRotation = Quaternion.identity;
	public float stateTime;
	public bool hasState = false;

	// Starts the buffer over from one known state.
	public void InitState(Vector3 position, Quaternion rotation)
	{
		statePosition = position;
		stateRotation = rotation;
		stateTime = Time.time;
		hasState = true;
	}
}
