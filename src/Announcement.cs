/*
 * Holds a title and content string pair, set together by the constructor.
 */
using UnityEngine;

public class Announcement
{
	public string m_title;
	public string m_content;

	public Announcement( string title, string content )
	{
		m_title = title;
		m_content = content;
	}
}
