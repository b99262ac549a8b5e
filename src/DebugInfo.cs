/*
 * Shows, in four labels at the top right of the screen, the screen position where the first and
 * second touches began.
 */
using UnityEngine;

public class DebugInfo : MonoBehaviour {
	
	/// <summary>
	/// Holds the x and y for touch 0, then the x and y for touch 1; each pair updates only when
	/// that touch begins.
	/// </summary>
	string[] str = new string[4];
		
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began)
		{
			str[0] = ""+ Input.GetTouch(0).position.x;
			str[1] = ""+ Input.GetTouch(0).position.y;
		}
		if (Input.touchCount > 1 && Input.GetTouch(1).phase == TouchPhase.Began)
		{
			str[2] = ""+ Input.GetTouch(1).position.x;
			str[3] = ""+ Input.GetTouch(1).position.y;
		}
	}
	
	void OnGUI()
	{
		GUI.Label (new Rect(Screen.width-200, 10, 200, 20), str[0]);
		GUI.Label (new Rect(Screen.width-200, 30, 200, 20), str[1]);
		GUI.Label (new Rect(Screen.width-200, 50, 200, 20), str[2]);
		GUI.Label (new Rect(Screen.width-200, 70, 200, 20), str[3]);
	}
}
