using UnityEngine;

/// <summary>
/// Registry of the facility prefabs (the medical kit and the three turrets), indexed by facility
/// type: the same type as in the facilities table, the facility slots and FacilitiesBase.m_type.
/// </summary>
public class FacilitiesManager : MonoBehaviour
{
	public enum Facilities
	{
		MEDI_KIT = 0,
		TURRET_1,
		TURRET_2,
		TURRET_3,
		MAX_NUM,
	}

	public static FacilitiesManager Active = null;

	public GameObject[] m_FacilitiesPerfab = new GameObject[(int)Facilities.MAX_NUM];

	/// <summary>
	/// Public: the shop calls it by hand before it reads Active; calling it again changes nothing.
	/// </summary>
	public void Start()
	{
		Active = this;
	}

	/// <summary>
	/// The prefab of a facility type, or null for an empty slot (-1) or an unknown type.
	/// </summary>
	public GameObject GetFacilitiesPerfab(int type)
	{
		if (type >= 0 && type < m_FacilitiesPerfab.Length)
		{
			return m_FacilitiesPerfab[type];
		}
		return null;
	}
}
