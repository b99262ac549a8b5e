using UnityEngine;

/// <summary>
/// A self buff skill whose buff also arms the user's hits: while the self buff lasts (BuffExist),
/// every weapon hit and bullet sends m_buffPrefabByHit to its target (Weapon.SetTarget,
/// Bullet.SetOwner).
/// </summary>
public class SelfBuffWithHitBuffSkill : SelfBuffSkill
{
	public GameObject m_buffPrefabByHit;
}
