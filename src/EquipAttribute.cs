using UnityEngine;

/// <summary>
/// Attributes of an equipment item, with how each one is applied to its owner: as a value added
/// as it is, or as a fraction of the owner's base value (Equipment.CalculationAttr).
/// </summary>
public class EquipAttribute : Attribute
{
	public enum AttributeFixMode
	{
		ASM_VALUE,
		ASM_PERCENTAGE,
	}

	public AttributeFixMode HpFixMod = AttributeFixMode.ASM_VALUE;
	public AttributeFixMode DefenceFixMod = AttributeFixMode.ASM_VALUE;
	public AttributeFixMode AttackPowerFixMod = AttributeFixMode.ASM_VALUE;
	public AttributeFixMode MoveSpeedFixMod = AttributeFixMode.ASM_VALUE;
	public AttributeFixMode RotationSpeedFixMod = AttributeFixMode.ASM_VALUE;
	public AttributeFixMode AttackIntervalFixMod = AttributeFixMode.ASM_VALUE;
	public AttributeFixMode AttackRadiusFixMod = AttributeFixMode.ASM_VALUE;
	public AttributeFixMode ACFixMod = AttributeFixMode.ASM_VALUE;
	public AttributeFixMode AlarmRadiusFixMod = AttributeFixMode.ASM_VALUE;

	// The actor that wears or wields this item.
	protected GameObject m_owner;

	public void SetMyOwner(GameObject owner)
	{
		m_owner = owner;
	}
}
