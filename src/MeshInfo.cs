/*
 * Holds a single public Head transform and has no behaviour of its own.
 */
using UnityEngine;

public class MeshInfo : MonoBehaviour 
{
	public Transform Head;
}
