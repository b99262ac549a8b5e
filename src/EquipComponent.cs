/*
 * Describes an add-on that can be fitted to a weapon or armor piece: which attributes it affects
 * and which buff prefab it carries. GetMyComponentTypeAndLevel finds, for the currently selected
 * character, the add-on prefab fitted to a named piece of equipment and its upgrade level from the
 * player's saved data.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using Prime31;


public class EquipComponent : MonoBehaviour {

	public Global.CharIndex m_ComponentOwnerType;
    public string UI_NAME;
    public enum ComponentType
    {
        NONE = -1,
		ADDON_FROSTCLIP=0,
        ADDON_CURSECLIP,
        ADDON_STUNBULLET,
        ADDON_CURSEBULLET,
        ADDON_HECLIP,
		ADDON_GLASSES,
		ADDON_SHIELD,
		ADDON_SPEED,  
        MAX_NUM
    }
    public ComponentType m_componentType = ComponentType.NONE;
    public int m_nameTextId;
    public int m_describeId_1;
    public int m_describeId_2;
	/// <summary>
	/// Equipment.CalculateComponentAttr grants a bonus only for an attribute equal to this field or
	/// affectAttributeExtra.
	/// </summary>
	public Attribute.AttributeEnum affectAttribute;
	public Attribute.AttributeEnum affectAttributeExtra;
	public GameObject affectBuff;

	
	/// <summary>
	/// Both outputs are reset first, so comp stays null and level 0 when no add-on name is found,
	/// the prefab cannot be loaded, or it has no EquipComponent.
	/// </summary>
	public static void GetMyComponentTypeAndLevel(string equipName, Actor.EquipEnum eEnum, ref EquipComponent comp, ref int level)
	{
		comp = null;
		level = 0;
		string compName = string.Empty;
        if (eEnum == Actor.EquipEnum.Weapon)
        {
            compName = DataCache.CurrentPlayerInfo.GetWeaponComponentName(UICharacterSelect.SelectCharacterType, equipName);
        }
        else
        {
            // Non-weapon values map to an armor category as the EquipEnum value minus one, so
            // EquipEnum value 1 becomes Hat (0).
            compName = DataCache.CurrentPlayerInfo.GetArmorComponentName(UICharacterSelect.SelectCharacterType, (Armor.Category)(eEnum - 1), equipName);
        }
        if (!string.IsNullOrEmpty(compName))
        {
            GameObject componentPrefab = Actor.GetComponentPerfabObject(compName);
            if (componentPrefab)
            {
                EquipComponent component = componentPrefab.GetComponent<EquipComponent>();
                if (component)
                {
					comp = component;
					level = DataCache.CurrentPlayerInfo.GetComponentLevel((int)component.m_componentType, (int)UICharacterSelect.SelectCharacterType);
                }
            }
        }
	}
	
}
