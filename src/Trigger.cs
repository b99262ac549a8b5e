/*
 * Relays this object's trigger enter, exit and stay events, with the other collider, to its parent
 * object as OnChildTrigger messages, so a parent can handle the colliders of its children.
 */
using UnityEngine;

public class Trigger : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	void OnTriggerEnter(Collider other)
    {
		gameObject.transform.parent.gameObject.SendMessage("OnChildTriggerEnter",other);
    }
    void OnTriggerExit(Collider other)
    {
		gameObject.transform.parent.gameObject.SendMessage("OnChildTriggerExit",other);

    }
	void OnTriggerStay(Collider other)
    {
		gameObject.transform.parent.gameObject.SendMessage("OnChildTriggerStay",other);
    }
}
