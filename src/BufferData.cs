/*
 * Plain record of integer ids and three float parameters, without behavior.
 */
using UnityEngine;

public class BufferData
{
    public int m_id;
    public int m_nameID;
    public int m_Type;
    public int m_perfab;
    public float m_param1;
    public float m_param2;
    public float m_param3;
}
