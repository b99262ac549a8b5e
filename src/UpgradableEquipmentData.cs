/*
 * Holds one upgradable equipment entry's table fields and derives its extra stats on demand. Each
 * stat property fetches the current player's extra attribute list for the selected character and
 * this entry's equip index, then sums the values of one attribute type. Nothing is cached, so
 * every property read repeats the lookup, and results change when the selected character changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UpgradableEquipmentData
{
    //id
    public int m_id;
    public int m_nextDataId;

    //order
    public int m_order;
    //装备下标
    public short m_equipIndex;
    //级别
    public int m_rank;
    //等级
    public int m_level;
    //最高等级
    public int m_maxLevel;
    //枪械强度
    public int m_battleIntensity;
    public int m_name;
    public string m_icon;
    public int m_description;
    public int m_softCurrency;
    public int m_hardCurrency;
    public int m_materialId;
    public int m_materialCount;
    public int m_unlockLevel;
    public int m_attributeType;
    public float m_attributeNumber;
    //品质
    public int m_quality;

    /*********** 额外属性 start*******/
    private List<PlayerInfo.ExtraAttribute> GetExtraAttributes()
    {
        // The runtime type picks the list: an UpgradableWeaponData instance reads weapon extras,
        // and any other instance, including UpgradableOutfitData, reads outfit extras; both are
        // keyed by the globally selected character type and the prefab string for m_equipIndex.
        if (this is UpgradableWeaponData)
        {
            return DataCache.CurrentPlayerInfo.GetWeaponExtraAttribute((int)UICharacterSelect.SelectCharacterType, DataCache.GetPrefabStrFromIndex(this.m_equipIndex));
        }
        else
        {
            return DataCache.CurrentPlayerInfo.GetOutfitExtraAttribute((int)UICharacterSelect.SelectCharacterType, DataCache.GetPrefabStrFromIndex(this.m_equipIndex));
        }
    }

    /// <summary>
    /// Sums every entry of the requested type, so repeated types add up: entries of 0.05 and 0.1
    /// for CriticalRate give 0.15, and no match gives 0.
    /// </summary>
    private float GetAttributeValue(Attribute.AttributeEnum ae, List<PlayerInfo.ExtraAttribute> list)
    {
        float result = 0;
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].type == ae)
            {
                result += list[i].value;
            }
        }
        return result;
    }

    public float m_criticalRate
    {
        get {
            return GetAttributeValue(Attribute.AttributeEnum.CriticalRate, GetExtraAttributes());
        }
    }

    public float m_criticalDamage
    {
        get
        {
            return GetAttributeValue(Attribute.AttributeEnum.CriticalDamage, GetExtraAttributes());
        }
    }

    public float m_extraAttackSpeed
    {
        get
        {
            return GetAttributeValue(Attribute.AttributeEnum.ExtraAttackSpeed, GetExtraAttributes());
        }
    }

    public float m_extraAttackPower
    {
        get
        {
            return GetAttributeValue(Attribute.AttributeEnum.ExtraAttackPower, GetExtraAttributes());
        }
    }

    public float m_extraHp
    {
        get
        {
            return GetAttributeValue(Attribute.AttributeEnum.ExtraHp, GetExtraAttributes());
        }
    }

    public float m_dodgeRate
    {
        get
        {
            return GetAttributeValue(Attribute.AttributeEnum.DodgeRate, GetExtraAttributes());
        }
    }

    public float m_hitRate
    {
        get
        {
            return GetAttributeValue(Attribute.AttributeEnum.HitRate, GetExtraAttributes());
        }
    }
   

    /*********** 额外属性 end*******/
}
