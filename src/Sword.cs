using UnityEngine;

/// <summary>
/// Melee weapon; its type picks the attack clips (CharacterAi: Sword_Large plays the plain ones).
/// </summary>
public class Sword : Weapon
{
	public Global.SwordType m_type = Global.SwordType.Sword_Large;
}
