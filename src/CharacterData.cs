/*
 * Field-only record: ids, character type, level, unlock wave, hp, cost.
 */
using UnityEngine;

public class CharacterData
{
    public int m_id;
    public int m_characterType;
    public int m_level;
    public int m_unlockWaveLevel;
    public float m_hp;
    public int m_cost;
}
