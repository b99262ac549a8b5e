using UnityEngine;

/// <summary>
/// What the owner of a network character sends to the other peers so they can build the same
/// character: equipment with its components, levels and the four equipped skills. Strings start
/// empty because an RPC can't carry null; unset skill slots hold -1 (no prefab, no skill type).
/// </summary>
public class NetWorkCharacterInitData
{
	public string WeaponName = string.Empty;
	public string WeaponComponent = string.Empty;
	public int WeaponComponentLevel = 0;
	public int WeaponLevel = 1;

	public string TrinketName = string.Empty;

	public string HatName = string.Empty;
	public string HatComponent = string.Empty;
	public int HatComponentLevel = 0;

	public string UpperName = string.Empty;
	public string UpperComponent = string.Empty;
	public int UpperComponentLevel = 0;

	public string PantsName = string.Empty;
	public string PantsComponent = string.Empty;
	public int PantsComponentLevel = 0;

	public int CharacterLevel = 1;

	public int skillId_1 = -1;
	public int skillId_2 = -1;
	public int skillId_3 = -1;
	public int skillId_4 = -1;

	public int skillLevel_1 = 0;
	public int skillLevel_2 = 0;
	public int skillLevel_3 = 0;
	public int skillLevel_4 = 0;

	public int skillType_1 = -1;
	public int skillType_2 = -1;
	public int skillType_3 = -1;
	public int skillType_4 = -1;
}
