/*
 * Field-only record pairing an integer id with one string per language.
 */
using UnityEngine;

public class DirectorData
{
    public int m_id;
    public string m_English;
    public string m_Chinese;
    public string m_Korea;
    public string m_Turkey;
    public string m_Arabic;
    public string m_ChineseTra;
    public string m_Japanese;
}
