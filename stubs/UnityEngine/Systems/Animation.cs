// Stand-in for UnityEngine.Animation, AnimationState, AnimationClip (Unity 4 legacy animation): state only; a clip plays for its length in game time unless it loops.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	// Base of AnimationState: a handle that converts to false when null.
	public class TrackedReference
	{
		public static implicit operator bool(TrackedReference exists) { return (object)exists != null; }
	}

	public class AnimationClip : Object
	{
		[SerializeField] float m_Length;
		[SerializeField] float m_FrameRate = 30f;
		[SerializeField] WrapMode m_WrapMode = WrapMode.Default;

		public AnimationClip() { }

		// Stand-in: there are no curves, so the length is set (by the prefab reader, AddClip callers or tests).
		public float length { get { return m_Length; } set { m_Length = Math.Max(0f, value); } }
		public float frameRate { get { return m_FrameRate; } set { m_FrameRate = value; } }
		public WrapMode wrapMode { get { return m_WrapMode; } set { m_WrapMode = value; } }
	}

	public sealed class AnimationState : TrackedReference
	{
		Animation m_Animation;   // not readonly: Instantiate's copy points it at the clone
		AnimationClip m_Clip;
		string m_Name;
		float m_Time;
		float m_Speed = 1f;
		float m_Weight = 1f;
		bool m_Enabled;
		int m_Layer;
		WrapMode m_WrapMode;
		AnimationBlendMode m_BlendMode = AnimationBlendMode.Blend;
		float m_LastSync;

		internal AnimationState(Animation owner, AnimationClip clip, string name)
		{
			m_Animation = owner;
			m_Clip = clip;
			m_Name = name;
			m_WrapMode = clip != null ? clip.wrapMode : WrapMode.Default;
		}

		public AnimationClip clip { get { return m_Clip; } }
		public string name { get { return m_Name; } set { m_Name = value; } }
		public float length { get { return m_Clip != null ? m_Clip.length : 0f; } }

		public float time
		{
			get { m_Animation.Sync(); return m_Time; }
			set { m_Animation.Sync(); m_Time = value; m_LastSync = Time.time; }
		}

		public float normalizedTime
		{
			get { float len = length; return len > 0f ? time / len : 0f; }
			set { time = value * length; }
		}

		public float speed
		{
			get { return m_Speed; }
			set { m_Animation.Sync(); m_Speed = value; }
		}

		public bool enabled
		{
			get { m_Animation.Sync(); return m_Enabled; }
			set
			{
				m_Animation.Sync();
				if (value && !m_Enabled)
					m_LastSync = Time.time;
				m_Enabled = value;
			}
		}

		public float weight { get { return m_Weight; } set { m_Weight = value; } }
		public int layer { get { return m_Layer; } set { m_Layer = value; } }
		public WrapMode wrapMode { get { return m_WrapMode; } set { m_WrapMode = value; } }
		public AnimationBlendMode blendMode { get { return m_BlendMode; } set { m_BlendMode = value; } }

		internal bool Playing { get { return m_Enabled; } }

		internal WrapMode EffectiveWrapMode
		{
			get
			{
				if (m_WrapMode != WrapMode.Default)
					return m_WrapMode;
				return m_Animation.wrapMode != WrapMode.Default ? m_Animation.wrapMode : WrapMode.Once;
			}
		}

		internal void Start(float now)
		{
			if (!m_Enabled)
			{
				m_Enabled = true;
				m_LastSync = now;
			}
			m_Weight = 1f;
		}

		internal void Stop()
		{
			m_Enabled = false;
			m_Time = 0f;
		}

		internal void Rewind()
		{
			m_Time = 0f;
			m_LastSync = Time.time;
		}

		// Moves time up to now; a non-looping state stops (and rewinds) at its end.
		// Returns the moment it ended, or NaN when it did not end.
		internal float Advance(float now, bool live)
		{
			float from = m_LastSync;
			m_LastSync = now;
			if (!m_Enabled || !live || now <= from)
				return float.NaN;
			m_Time += (now - from) * m_Speed;
			WrapMode wm = EffectiveWrapMode;
			if (wm == WrapMode.Loop || wm == WrapMode.PingPong || wm == WrapMode.ClampForever)
				return float.NaN;
			float len = length;
			bool ended = m_Speed >= 0f ? m_Time >= len : m_Time <= 0f;
			if (!ended)
				return float.NaN;
			float overshoot = m_Speed >= 0f ? m_Time - len : -m_Time;
			float endedAt = m_Speed != 0f ? now - overshoot / Math.Abs(m_Speed) : now;
			Stop();
			return Math.Max(from, endedAt);
		}

		// Starts playing as if it had started at the given (earlier) moment.
		internal void StartAt(float startedAt)
		{
			m_Enabled = true;
			m_Weight = 1f;
			m_LastSync = startedAt;
		}
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		[SerializeField] AnimationClip m_Clip;
		[SerializeField] AnimationClip[] m_Animations = new AnimationClip[0];
		[SerializeField] WrapMode m_WrapMode = WrapMode.Default;
		[SerializeField] bool m_PlayAutomatically = true;

		// Stand-in for the prefab reader: clips as "Name:length[:WrapMode]" joined by ';' (the first is the default clip).
		[SerializeField] string clipList = "";

		List<AnimationState> m_States;
		readonly List<KeyValuePair<string, PlayMode>> m_Queue = new List<KeyValuePair<string, PlayMode>>();
		bool m_Live;
		bool m_Syncing;

		public AnimationClip clip
		{
			get { EnsureStates(); return m_Clip; }
			set { m_Clip = value; }
		}

		public WrapMode wrapMode { get { return m_WrapMode; } set { m_WrapMode = value; } }
		public bool playAutomatically { get { return m_PlayAutomatically; } set { m_PlayAutomatically = value; } }

		public AnimationState this[string name]
		{
			get
			{
				EnsureStates();
				foreach (AnimationState s in m_States)
					if (s.name == name)
						return s;
				return null;
			}
		}

		public bool isPlaying
		{
			get
			{
				Sync();
				foreach (AnimationState s in m_States)
					if (s.Playing)
						return true;
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			AnimationState s = this[name];
			if (s == null)
				return false;
			Sync();
			return s.Playing;
		}

		// ---- playing ----

		public bool Play() { return Play(PlayMode.StopSameLayer); }

		public bool Play(PlayMode mode)
		{
			AnimationClip c = clip;
			return c != null && Play(c.name, mode);
		}

		public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }

		// A name without a state plays nothing: the stand-in has no clips from art.
		public bool Play(string animation, PlayMode mode)
		{
			AnimationState s = this[animation];
			if (s == null)
				return false;
			Sync();
			StopOthers(s, mode);
			s.Start(Time.time);
			return true;
		}

		// No blending here: the fade is instant.
		public void CrossFade(string animation) { CrossFade(animation, 0.3f, PlayMode.StopSameLayer); }
		public void CrossFade(string animation, float fadeLength) { CrossFade(animation, fadeLength, PlayMode.StopSameLayer); }
		public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation, mode); }

		// Plays the state beside the others at the target weight.
		public void Blend(string animation) { Blend(animation, 1f, 0.3f); }
		public void Blend(string animation, float targetWeight) { Blend(animation, targetWeight, 0.3f); }

		public void Blend(string animation, float targetWeight, float fadeLength)
		{
			AnimationState s = this[animation];
			if (s == null)
				return;
			Sync();
			s.Start(Time.time);
			// fadeLength is ignored here and the weight is set to targetWeight at once, whereas
			// Unity moves it there over fadeLength seconds.
			s.weight = targetWeight;
		}

		public AnimationState PlayQueued(string animation) { return PlayQueued(animation, QueueMode.CompleteOthers, PlayMode.StopSameLayer); }
		public AnimationState PlayQueued(string animation, QueueMode queue) { return PlayQueued(animation, queue, PlayMode.StopSameLayer); }

		// CompleteOthers waits until nothing plays (a looping state never ends), then plays the state.
		public AnimationState PlayQueued(string animation, QueueMode queue, PlayMode mode)
		{
			AnimationState s = this[animation];
			if (s == null)
				return null;
			Sync();
			if (queue == QueueMode.PlayNow || !AnyPlaying())
			{
				StopOthers(s, mode);
				s.Start(Time.time);
			}
			else
				m_Queue.Add(new KeyValuePair<string, PlayMode>(animation, mode));
			return s;
		}

		public void Stop()
		{
			EnsureStates();
			m_Queue.Clear();
			foreach (AnimationState s in m_States)
				s.Stop();
		}

		public void Stop(string name)
		{
			AnimationState s = this[name];
			if (s != null)
				s.Stop();
		}

		public void Rewind()
		{
			Sync();
			foreach (AnimationState s in m_States)
				s.Rewind();
		}

		public void Rewind(string name)
		{
			AnimationState s = this[name];
			if (s == null)
				return;
			Sync();
			s.Rewind();
		}

		// Applies the current state at once; with no poses here that means bringing every state up to date.
		public void Sample() { Sync(); }

		// ---- clips ----

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null)
			{
				Debug.LogError("AddClip: the clip is null");
				return;
			}
			EnsureStates();
			AnimationClip[] grown = new AnimationClip[m_Animations.Length + 1];
			Array.Copy(m_Animations, grown, m_Animations.Length);
			grown[grown.Length - 1] = clip;
			m_Animations = grown;
			AnimationState old = this[newName];
			if (old != null)
				m_States.Remove(old);
			m_States.Add(new AnimationState(this, clip, newName));
		}

		public int GetClipCount()
		{
			EnsureStates();
			return m_States.Count;
		}

		public IEnumerator GetEnumerator()
		{
			EnsureStates();
			return new List<AnimationState>(m_States).GetEnumerator();
		}

		// ---- engine side ----

		internal override void InternalEnable()
		{
			EnsureStates();
			Sync();
			m_Live = true;
			if (m_PlayAutomatically && m_Clip != null && !AnyPlaying())
				Play();
		}

		internal override void InternalDisable()
		{
			Sync();
			m_Live = false;
		}

		bool AnyPlaying()
		{
			foreach (AnimationState s in m_States)
				if (s.Playing)
					return true;
			return false;
		}

		void StopOthers(AnimationState keep, PlayMode mode)
		{
			foreach (AnimationState s in m_States)
				if (s != keep && (mode == PlayMode.StopAll || s.layer == keep.layer))
					s.Stop();
		}

		// Brings every state up to the current game time, then starts queued states once nothing plays.
		internal void Sync()
		{
			EnsureStates();
			if (m_Syncing)
				return;
			m_Syncing = true;
			float now = Time.time;
			float lastEnd = float.NaN;
			foreach (AnimationState s in m_States)
			{
				float end = s.Advance(now, m_Live);
				if (!float.IsNaN(end) && (float.IsNaN(lastEnd) || end > lastEnd))
					lastEnd = end;
			}
			while (m_Queue.Count > 0 && !AnyPlaying())
			{
				KeyValuePair<string, PlayMode> next = m_Queue[0];
				m_Queue.RemoveAt(0);
				AnimationState s = null;
				foreach (AnimationState st in m_States)
					if (st.name == next.Key)
						s = st;
				if (s == null)
					continue;
				StopOthers(s, next.Value);
				s.StartAt(float.IsNaN(lastEnd) ? now : lastEnd);
				lastEnd = s.Advance(now, m_Live);
			}
			m_Syncing = false;
		}

		void EnsureStates()
		{
			if (m_States != null)
				return;
			m_States = new List<AnimationState>();
			foreach (AnimationClip c in m_Animations)
				if (c != null && FindState(c.name) == null)
					m_States.Add(new AnimationState(this, c, c.name));
			if (m_Clip != null && FindState(m_Clip.name) == null)
				m_States.Add(new AnimationState(this, m_Clip, m_Clip.name));
			if (!string.IsNullOrEmpty(clipList))
				foreach (string entry in clipList.Split(';'))
				{
					string[] parts = entry.Split(':');
					string name = parts[0].Trim();
					if (name.Length == 0 || FindState(name) != null)
						continue;
					AnimationClip c = new AnimationClip();
					c.name = name;
					float len;
					if (parts.Length > 1 && float.TryParse(parts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out len))
						c.length = len;
					WrapMode wm;
					if (parts.Length > 2 && Enum.TryParse(parts[2].Trim(), true, out wm))
						c.wrapMode = wm;
					if (m_Clip == null)
						m_Clip = c;
					m_States.Add(new AnimationState(this, c, name));
				}
		}

		AnimationState FindState(string name)
		{
			foreach (AnimationState s in m_States)
				if (s.name == name)
					return s;
			return null;
		}
	}
}
