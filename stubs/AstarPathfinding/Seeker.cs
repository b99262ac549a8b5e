// Stand-in for the A* Pathfinding Project 2.x component Seeker: asks AstarPath for a path and hands it back on the next frame, by callback or by the PathComplete/PathError messages.
using System.Collections;
using UnityEngine;

public class Seeker : MonoBehaviour
{
	public delegate void OnPathDelegate(Vector3[] path);

	// Without a callback, the result arrives as SendMessage("PathComplete", Vector3[] path) or
	// SendMessage("PathError") on this object; with one, the callback gets the path, or null.
	public void StartPath(Vector3 start, Vector3 end, OnPathDelegate callback = null)
	{
		Vector3[] path = AstarPath.CalculatePaths(start, end);
		StartCoroutine(Deliver(path, callback));
	}

	private IEnumerator Deliver(Vector3[] path, OnPathDelegate callback)
	{
		yield return null;
		if (callback != null)
		{
			callback(path);
		}
		else if (path != null)
		{
			SendMessage("PathComplete", path, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			SendMessage("PathError", SendMessageOptions.DontRequireReceiver);
		}
	}
}
