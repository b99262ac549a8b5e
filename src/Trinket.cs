using UnityEngine;

/// <summary>
/// Adds a passive skill object to the stats shared by all equipment.
/// </summary>
public class Trinket : Equipment {


	public GameObject m_passiveSkill;	
	// Use this for initialization
	void Start () {
		
	}
	
}
