using UnityEngine;

/// <summary>
/// Field-only record of a wave entry: coin and energy rewards, two drop slots with id and min/max,
/// and a special drop rate.
/// </summary>
public class WaveData
{
    public int m_id;
    public int m_level;
    public int m_coin;
    public int m_energy;
    public int m_wipeOutEnergy;
    public int m_battleIntensity;
    public int m_drop1Id;
    public int m_drop1Min;
    public int m_drop1Max;
    public int m_drop2Id;
    public int m_drop2Min;
    public int m_drop2Max;
    public int m_specialDropId;
    public float m_specialDropRate;
    public int m_battlePoint;
}
