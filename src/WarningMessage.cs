/*
 * Shows stacked, fading text notices through a lazily created singleton that survives scene loads.
 * ShowMessage reuses an expired message object or instantiates a new one, moves every visible
 * message up, and places the new one at the base position at zero alpha. UpdateMessages counts
 * each timer down every frame, fades the text in at the start and out at the end, and hides it at
 * zero. Three parallel lists hold, at each index, the object, its remaining time and its full
 * duration, so they must grow together.
 */
using UnityEngine;
using System.Collections.Generic;

public class WarningMessage: MonoBehaviour {
	// Singleton
	public static WarningMessage _instance = null;
	/// <summary>
	/// First access loads the WarningMessage prefab from Resources, names the copy after the type
	/// and keeps it across scene loads.
	/// </summary>
	public static WarningMessage Active {
		get {	
			if (_instance == null) {
				GameObject messageObj = (GameObject)Instantiate(Resources.Load("UI/Global/WarningMessage"));
                _instance = messageObj.GetComponent<WarningMessage>();
                messageObj.name = _instance.GetType().ToString();

				DontDestroyOnLoad(messageObj);
			}
			
			return _instance;
		}
	}

    public GameObject m_messagePrefab;
	private const float m_messageDuration = 4.0f;

    private List<GameObject> m_messages = new List<GameObject>();
    private List<float> m_messageTimer = new List<float>();
    private List<float> m_messageDurations = new List<float>();

    private float m_messageFadeInDuration = 0.3f;
    private float m_messageFadeOutDuration = 1.0f;

    void Start() {
        // Instantiated copies start inactive too, and ShowMessage activates each one when it is
        // used.
        m_messagePrefab.SetActive(false);
    }

	void Update() {
        UpdateMessages();
    }

    public void ShowMessage(string content) {
        ShowMessage(content, Color.white);
    }

    public void ShowMessage(string content, Color color, float duration = m_messageDuration) {
        GameObject newMessage = null;

        // Only the first expired slot is reused. Every slot still running moves up by 30 scaled
        // units, so the newest message sits at the base with older ones stacked above.
        for (int i = 0; i < m_messages.Count; i++) {
            if (m_messageTimer[i] <= 0.0f) {
                if (newMessage == null) {
                    newMessage = m_messages[i];
                    m_messageTimer[i] = duration;
                    m_messageDurations[i] = duration;
                }
            } else {
                EZScreenPlacement placement = m_messages[i].GetComponent<EZScreenPlacement>();
                placement.PositionOnScreen(new Vector3(placement.screenPos.x, placement.screenPos.y + 30 * Global.GetScaleYForFitScreen(10f), placement.screenPos.z));
            }
        }

        if (newMessage == null) {
            newMessage = (GameObject)Instantiate(m_messagePrefab);
            DontDestroyOnLoad(newMessage);
            
            m_messages.Add(newMessage);
            m_messageTimer.Add(duration);
            m_messageDurations.Add(duration);
        }

        newMessage.SetActive(true);
        newMessage.transform.localScale = new Vector3(Global.GetScaleXForFitScreen(10f), Global.GetScaleYForFitScreen(10f), 1.0f);

        SpriteText text = newMessage.GetComponent<SpriteText>();
        text.Text = content;

        // Starting at zero alpha lets UpdateMessages fade the text in from nothing.
        color.a = 0.0f;
        text.SetColor(color);

        EZScreenPlacement newPlacement = newMessage.GetComponent<EZScreenPlacement>();
        newPlacement.PositionOnScreen(new Vector3(0.0f, 100 * Global.GetScaleYForFitScreen(10f), 1f));
    }

    /// <summary>
    /// Fade-in and fade-out thresholds are measured against each message's own duration; fade-out
    /// takes precedence when the two windows overlap.
    /// </summary>
    private void UpdateMessages() {
        for (int i = 0; i < m_messages.Count; i++) {
            if (m_messageTimer[i] > 0.0f) {
                // For a 4 s duration, alpha rises from 0 to 1 while the timer falls from 4.0 to
                // 3.7. It then keeps the last alpha set, and falls from 1 to 0 over the final
                // second; a hidden slot's zero timer marks it free for reuse.
                m_messageTimer[i] -= Time.deltaTime;
                if (m_messageTimer[i] <= 0.0f) {
                    m_messageTimer[i] = 0.0f;
                    m_messages[i].SetActive(false);
                } else if (m_messageTimer[i] <= m_messageFadeOutDuration) {
                    SpriteText text = m_messages[i].GetComponent<SpriteText>();
                    text.SetColor(new Color(text.color.r, text.color.g, text.color.b, m_messageTimer[i] / m_messageFadeOutDuration));
                } else if (m_messageTimer[i] >= m_messageDurations[i] - m_messageFadeInDuration) {
                    SpriteText text = m_messages[i].GetComponent<SpriteText>();
                    text.SetColor(new Color(text.color.r, text.color.g, text.color.b, (m_messageDurations[i] - m_messageTimer[i]) / m_messageFadeInDuration));
                }
            }
        }
    }
}
