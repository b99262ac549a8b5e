/*
 * Before the self-buff runs, copies the stored orb count and attack power onto the buff prefab's
 * FakeGunBuff, if it has one, truncating the power to an int so 12.9 becomes 12.
 */
using UnityEngine;

public class EnergyOrbSkill : SelfBuffSkill
{
    private int number;
    private float attackPower;
    public void SetParameters(int num, float ap)
    {
        number = num;
        attackPower = ap;
    }
    protected override void Using()
    {
        FakeGunBuff tmpBuff = m_buffPrefab.GetComponent<FakeGunBuff>();
        if(tmpBuff)
        {
            tmpBuff.FakeGunNum = number;
            tmpBuff.AttackPow = (int)attackPower;
        }
        base.Using();
    }
}
