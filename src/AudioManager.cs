using UnityEngine;

/// <summary>
/// Single persistent player for both music and effects through one shared AudioSource. The first
/// instance to start keeps it and any later instance destroys itself.
/// </summary>
public class AudioManager : MonoBehaviour
{
    private static AudioManager Active;

    private static AudioSource m_audioSource = null;

    // Use this for initialization
    public void Start()
    {
		if (Active == null)
		{
			gameObject.name = GetType().ToString();
    		// Survives scene loads so the shared source and any music it is playing carry on
    		// between scenes.
    		DontDestroyOnLoad(gameObject);
			
			// Reuses an AudioSource already on the object and adds one only when none exists.
			m_audioSource = GetComponent<AudioSource>();

			if (m_audioSource == null)
			{
				m_audioSource = gameObject.AddComponent<AudioSource>();
			}

			Active = this;

		}
		else
			Destroy(gameObject);
    }

	/// <summary>
	/// Determines whether is music playing.
	/// </summary>
	/// <returns><c>true</c> if is music playing; otherwise, <c>false</c>.</returns>
	public static bool IsMusicPlaying()
	{
		return false;
	}

	/// <summary>
	/// Plaies the music.
	/// </summary>
	/// <param name="audioSource">Audio source.</param>
	/// <param name="sound">Sound.</param>
	public static void PlayMusic(AudioSource audioSource, AudioClip sound)
	{
		// Nothing plays until an instance has started and set the shared source, and a null clip
		// is ignored.
		if(!IsMusicPlaying() && m_audioSource && sound)
		{
			m_audioSource.volume = 1;
			m_audioSource.clip = sound;
			m_audioSource.loop = true;
			m_audioSource.Play();
		}
	}

	/// <summary>
	/// Plaies the music.
	/// </summary>
	/// <param name="audioSource">Audio source.</param>
	/// <param name="sound">Sound.</param>
	public static void PlayMusic(AudioSource audioSource, AudioClip sound, float volumeValue)
	{
		if(!IsMusicPlaying() && m_audioSource && sound)
		{
			m_audioSource.volume = volumeValue;
			m_audioSource.clip = sound;
			m_audioSource.loop = true;
			m_audioSource.Play();
		}
	}

	/// <summary>
	/// Plaies the music one sho.
	/// </summary>
	/// <param name="audioSource">Audio source.</param>
	/// <param name="sound">Sound.</param>
	public static void PlayMusicOneShot(AudioSource audioSource, AudioClip sound)
	{
		if(!IsMusicPlaying() && m_audioSource && sound)
		{
			m_audioSource.Stop();
            m_audioSource.clip = sound;
            m_audioSource.loop = true;
			m_audioSource.PlayOneShot(sound);
		}
	}

	/// <summary>
	/// Plaies the sfx.
	/// </summary>
	/// <param name="audioSource">Audio source.</param>
	/// <param name="sound">Sound.</param>
	public static void PlaySfx(AudioSource audioSource, AudioClip sound)
	{
		// Effects are skipped entirely while the global listener volume is zero.
		if(m_audioSource && sound && AudioListener.volume != 0)
		{
			m_audioSource.PlayOneShot(sound);
		}
	}

	public static void PlaySfx(AudioSource audioSource, AudioClip sound, float volumeValue)
	{
		if(m_audioSource && sound && AudioListener.volume != 0)
		{
			m_audioSource.PlayOneShot(sound, volumeValue);
		}
	}
}
