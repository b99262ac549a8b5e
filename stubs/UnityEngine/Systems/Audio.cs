// Stand-in for UnityEngine.AudioSource, AudioClip, AudioListener (Unity 4 API): state only, nothing is heard; a clip plays for its length in game time unless it loops.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		[SerializeField] int m_Samples;
		[SerializeField] int m_Channels = 1;
		[SerializeField] int m_Frequency = 44100;

		public float length { get { return m_Frequency > 0 ? (float)m_Samples / m_Frequency : 0f; } }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
		{
			// The _3D and stream arguments are ignored here, whereas Unity uses them to make a 3D
			// clip and a streamed clip.
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.m_Samples = Math.Max(0, lengthSamples);
			clip.m_Channels = channels;
			clip.m_Frequency = frequency;
			return clip;
		}
	}

	public sealed class AudioSource : Behaviour
	{
		[SerializeField] AudioClip m_Clip;
		[SerializeField] float m_Volume = 1f;
		[SerializeField] float m_Pitch = 1f;
		[SerializeField] bool m_Loop;
		[SerializeField] bool m_Mute;
		[SerializeField] bool m_PlayOnAwake = true;

		bool m_Playing;
		bool m_Paused;
		float m_StartedAt;       // game time at which the clip's position was 0
		float m_PausedPosition;
		readonly List<float> m_OneShotEnds = new List<float>();

		public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
		public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
		public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }
		public bool loop { get { return m_Loop; } set { m_Loop = value; } }
		public bool mute { get { return m_Mute; } set { m_Mute = value; } }
		public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }

		public bool isPlaying
		{
			get
			{
				Update();
				return m_Playing || m_OneShotEnds.Count > 0;
			}
		}

		// Playback position in seconds within the clip.
		public float time
		{
			get
			{
				Update();
				if (m_Paused)
					return m_PausedPosition;
				if (!m_Playing)
					return 0f;
				float pos = (Time.time - m_StartedAt) * m_Pitch;
				float len = ClipLength;
				return m_Loop && len > 0f ? pos % len : pos;
			}
			set
			{
				if (m_Paused)
					m_PausedPosition = value;
				else if (m_Playing)
					m_StartedAt = Time.time - (m_Pitch != 0f ? value / m_Pitch : 0f);
			}
		}

		// Resumes after Pause, else starts the clip from the beginning.
		public void Play()
		{
			if (m_Clip == null)
				return;
			float from = m_Paused ? m_PausedPosition : 0f;
			m_Paused = false;
			m_Playing = true;
			m_StartedAt = Time.time - (m_Pitch != 0f ? from / m_Pitch : 0f);
		}

		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip == null)
				return;
			// volumeScale is ignored here because nothing is heard, whereas in Unity it scales the
			// loudness of the one-shot.
			float p = Math.Abs(m_Pitch) > 1E-06f ? Math.Abs(m_Pitch) : 1f;
			m_OneShotEnds.Add(Time.time + clip.length / p);
		}

		public void Stop()
		{
			m_Playing = false;
			m_Paused = false;
			m_PausedPosition = 0f;
			m_OneShotEnds.Clear();
		}

		public void Pause()
		{
			Update();
			if (!m_Playing)
				return;
			m_PausedPosition = time;
			m_Playing = false;
			m_Paused = true;
		}

		float ClipLength { get { return m_Clip != null ? m_Clip.length : 0f; } }

		// Ends the clip once its length has played (unless it loops) and drops finished one-shots.
		void Update()
		{
			float now = Time.time;
			m_OneShotEnds.RemoveAll(end => end <= now);
			if (m_Playing && !m_Loop && (m_Clip == null || (now - m_StartedAt) * Math.Abs(m_Pitch) >= ClipLength))
				m_Playing = false;
		}

		internal override void InternalEnable()
		{
			if (m_PlayOnAwake && m_Clip != null)
				Play();
		}

		internal override void InternalDisable()
		{
			Stop();
		}
	}

	public sealed class AudioListener : Behaviour
	{
		static float s_Volume = 1f;

		// Master volume of all sounds.
		public static float volume { get { return s_Volume; } set { s_Volume = value; } }
		/// <summary>
		/// Here this is only a stored flag and no AudioSource stops advancing with game time when
		/// it is set, whereas in Unity setting it to true pauses every playing source.
		/// </summary>
		public static bool pause { get; set; }
	}
}
