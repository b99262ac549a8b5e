/*
 * Shows queued text messages one at a time in a sliding panel: the static AddNewInfo appends to
 * the list of the instance held in Active, and Update pops the oldest message, brings the panel in
 * with a sound, waits four seconds once the transition ends, then dismisses it and goes back to
 * waiting.
 */
using UnityEngine;
using System.Collections.Generic;

public class MessageManger : MonoBehaviour 
{
	public int m_Hight = 50;

	private SpriteText text;
	private UIPanel messagePanel;
	
	public static MessageManger Active;
	
	private List<string> m_messageList;
	
	private int m_state = 0;
	private float m_waitTime = 0;
	public AudioSource m_popUp;
	
	void Start()
	{
		// Only the first instance initialises itself and claims Active; a later one keeps null
		// fields and Update skips it.
		if (Active == null)
		{
			PackedSprite bg = transform.FindChild("Bg").GetComponent<PackedSprite>();
			bg.Start();
			bg.PixelSize = new Vector2(Screen.width, m_Hight);

			text = transform.FindChild("Text").GetComponent<SpriteText>();
			messagePanel = gameObject.GetComponent<UIPanel>();
			
			m_messageList = new List<string>();
			m_messageList.Clear();
			
			m_state = 0;
			
			Active = this;
		}
	}
	
	void Update () 
	{
		if (messagePanel)
		{
			switch (m_state)
			{
			case 0:
				if (!messagePanel.IsTransitioning && m_messageList.Count > 0)
				{
					text.Text = m_messageList[0];
					messagePanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
					m_messageList.RemoveAt(0);
					m_state = 1;
					m_waitTime = 4.0f;
					AudioManager.PlaySfx(m_popUp, m_popUp.clip);

				}
				break;
			case 1:
				if (!messagePanel.IsTransitioning)
				{
					m_waitTime -= Time.deltaTime;
					if (m_waitTime < 0)
					{
						messagePanel.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
						m_state = 0;
					}
				}
				break;
			}
		}
	
	}
	
	public void OnDestroy()
	{
		Active = null;
	}
	
	public static void AddNewInfo(string info)
	{
		// Null or empty messages, and any sent while no instance is active, are dropped.
		if (Active && info != null && info != string.Empty)
		{
			Active.m_messageList.Add(info);
		}
	}
}
