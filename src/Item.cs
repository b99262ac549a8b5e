using UnityEngine;

/// <summary>
/// A battle item, one per slot of UserPack's item list (the slot is the item type). An active item
/// is used from its button in the item bar and spends one of m_num; a passive item is never used
/// and instead answers ItemCare while the player holds one. What an item does at its level comes
/// from the item table (DataTables.GetItemData by type and the character's item level).
/// </summary>
public class Item : MonoBehaviour
{
	/// <summary>
	/// The slot in UserPack's item list and the type column of the item table, so 0..8 are the
	/// nine slots; NONE is no slot.
	/// </summary>
	public enum ItemType
	{
		NONE = -1,
		MEDI_KIT = 0,	// heals (recovery)
		SHIELD,			// absorbs damage (shield hp)
		BOMB,			// damages around (radius, attack power)
		TIME_FREEZE,	// slows enemies (slow time)
		BLACK_HOLE,		// pulls enemies (radius)
		FAST_RELOAD,	// attacks faster (attack interval)
		ADRENALINE,		// hits harder (attack power)
		COOL_DOWN,		// shorter skill cooldowns (skill cd)
		AUTO_PICKUP,	// picks up drops
	}

	/// <summary>
	/// What a passive item can change; the same cares as Skill.SkillCareEnum.
	/// </summary>
	public enum ItemCareEnum
	{
		AUTO_PICKUP = 0,
		SKILL_CD,
	}

	public ItemType m_type = ItemType.NONE;
	/// <summary>
	/// Name of this item's child in the item bar prefab.
	/// </summary>
	public string UI_NAME = string.Empty;
	public int m_num = 0;
	public bool m_isPassive = false;
	/// <summary>
	/// Optional buff put on the user; it lasts the item's duration from the item table.
	/// </summary>
	public GameObject m_buffPrefab;
	/// <summary>
	/// Optional effect played at the user.
	/// </summary>
	public GameObject m_effectPrefab;

	/// <summary>
	/// For a passive item: the care it answers and the value it gives (param[0]).
	/// </summary>
	public ItemCareEnum m_careType = ItemCareEnum.AUTO_PICKUP;
	public float m_careParam = 0.0f;

	public int GetItemNum()
	{
		return m_num;
	}

	public ItemType GetItemType()
	{
		return m_type;
	}

	public bool IsPassive()
	{
		return m_isPassive;
	}

	/// <summary>
	/// Uses one item on user: heals the table's recovery, adds the buff for the table's duration
	/// and plays the effect. False (nothing spent) for a passive item, none left or no actor.
	/// </summary>
	public bool UseItem(GameObject user)
	{
		if (m_isPassive || m_num <= 0 || user == null)
		{
			return false;
		}
		Actor actor = user.GetComponent<Actor>();
		if (actor == null)
		{
			return false;
		}

		ItemData data = null;
		if (DataCache.CurrentPlayerInfo != null && Global.IsCharacterActor(actor.m_characterType))
		{
			int level = DataCache.CurrentPlayerInfo.GetItemLevel((int)m_type, (int)actor.m_characterType);
			data = DataTables.GetItemData((int)m_type, level);
		}

		if (data != null && data.m_Recovery > 0)
		{
			actor.OnApplyHeal(data.m_Recovery);
		}
		if (m_buffPrefab)
		{
			Buff buff = actor.AddBuff(m_buffPrefab, user, user);
			if (buff != null && data != null && data.m_Duration > 0.0f)
			{
				buff.BuffTime = data.m_Duration;
			}
		}
		if (m_effectPrefab)
		{
			Instantiate(m_effectPrefab, user.transform.position, Quaternion.identity);
		}

		m_num--;
		return true;
	}

	/// <summary>
	/// A passive item that the player still holds answers its own care with m_careParam.
	/// </summary>
	public bool ItemCare(ItemCareEnum careType, ref float[] param)
	{
		if (m_isPassive && m_num > 0 && careType == m_careType)
		{
			param[0] = m_careParam;
			return true;
		}
		return false;
	}
}
