using UnityEngine;

/// <summary>
/// On each facility prefab: its type, the wave level that unlocks it, and its shop icon, name and
/// description.
/// </summary>
public class FacilitiesBase : MonoBehaviour
{
	public FacilitiesManager.Facilities m_type;
	public int unlockLevel;
	public string iconName;		// child name in UI/SHOP/Icon_Turrets
	public int NameTextId;
	public int DescribeTextId;
}
