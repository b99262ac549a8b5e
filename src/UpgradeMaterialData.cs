/*
 * Field-only record of an upgrade material: types, name, description, rank, credit price.
 */
using UnityEngine;

//升级装备用物品数据
public class UpgradeMaterialData {
    public int m_id;
    //分类
    public int m_type;
    public int m_equipType;
    public int m_name;
    public int m_description;
    public int m_rank;
    public int m_creditPrice;
}
