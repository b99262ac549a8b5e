// Stand-in for UnityEngine's legacy particles (ParticleEmitter, Particle, ParticleAnimator, ParticleRenderer) and ParticleSystem (Unity 4 API): state only; particles live for their energy in game time, nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Particle
	{
		public Vector3 position { get; set; }
		public Vector3 velocity { get; set; }
		public float energy { get; set; }
		public float startEnergy { get; set; }
		public float size { get; set; }
		public Color color { get; set; }
	}

	// Emission is deterministic (the mean of the min/max settings), so the game's Random sequence is left alone.
	public class ParticleEmitter : Component
	{
		[SerializeField] bool m_Enabled = true;
		[SerializeField] bool m_Emit = true;
		[SerializeField] float m_MinSize = 0.1f;
		[SerializeField] float m_MaxSize = 0.1f;
		[SerializeField] float m_MinEnergy = 3f;
		[SerializeField] float m_MaxEnergy = 3f;
		[SerializeField] float m_MinEmission = 50f;
		[SerializeField] float m_MaxEmission = 50f;
		[SerializeField] bool m_UseWorldSpace = true;

		List<Particle> m_Particles = new List<Particle>();
		float m_LastUpdate = float.NaN;
		float m_EmitCarry;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		internal override bool IsEnabledInternal { get { return m_Enabled; } }

		// Emits continuously (minEmission..maxEmission per second) while true.
		public bool emit
		{
			get { return m_Emit; }
			set { Age(); m_Emit = value; }
		}

		public float minEnergy { get { return m_MinEnergy; } set { m_MinEnergy = value; } }
		public float maxEnergy { get { return m_MaxEnergy; } set { m_MaxEnergy = value; } }
		public float minEmission { get { return m_MinEmission; } set { m_MinEmission = value; } }
		public float maxEmission { get { return m_MaxEmission; } set { m_MaxEmission = value; } }

		public int particleCount
		{
			get { Age(); return m_Particles.Count; }
		}

		// A copy of the live particles; setting replaces them (null clears).
		public Particle[] particles
		{
			get { Age(); return m_Particles.ToArray(); }
			set
			{
				Age();
				m_Particles = new List<Particle>();
				if (value != null)
					foreach (Particle p in value)
						if (p.energy > 0f)
							m_Particles.Add(p);
			}
		}

		// One burst of (minEmission + maxEmission) / 2 particles.
		public void Emit() { Emit(Mathf.RoundToInt((m_MinEmission + m_MaxEmission) * 0.5f)); }

		public void Emit(int count)
		{
			Age();
			for (int i = 0; i < count; i++)
				m_Particles.Add(NewParticle());
		}

		public void ClearParticles()
		{
			Age();
			m_Particles.Clear();
			m_EmitCarry = 0f;
		}

		Particle NewParticle()
		{
			// New particles get zero velocity and a white colour here, while Unity's emitter gives
			// them the velocity and random ranges set on it.
			Particle p = new Particle();
			p.position = m_UseWorldSpace && transform != null ? transform.position : Vector3.zero;
			p.energy = (m_MinEnergy + m_MaxEnergy) * 0.5f;
			p.startEnergy = p.energy;
			p.size = (m_MinSize + m_MaxSize) * 0.5f;
			p.color = Color.white;
			return p;
		}

		// Brings the particles up to the current game time: they move, lose energy and die; emission adds new ones.
		void Age()
		{
			float now = Time.time;
			if (float.IsNaN(m_LastUpdate) || now < m_LastUpdate)
			{
				m_LastUpdate = now;
				return;
			}
			float dt = now - m_LastUpdate;
			m_LastUpdate = now;
			if (dt <= 0f)
				return;
			List<Particle> alive = new List<Particle>(m_Particles.Count);
			foreach (Particle p in m_Particles)
			{
				Particle q = p;
				q.energy -= dt;
				q.position += q.velocity * dt;
				if (q.energy > 0f)
					alive.Add(q);
			}
			m_Particles = alive;
			GameObject go = gameObject;
			if (m_Emit && m_Enabled && go != null && !go.m_isTemplate && go.activeInHierarchy)
			{
				m_EmitCarry += (m_MinEmission + m_MaxEmission) * 0.5f * dt;
				int n = (int)m_EmitCarry;
				m_EmitCarry -= n;
				for (int i = 0; i < n; i++)
					m_Particles.Add(NewParticle());
			}
		}
	}

	public sealed class ParticleAnimator : Component
	{
		/// <summary>
		/// Only stored in this stub; Unity destroys the GameObject once an autodestruct animator's
		/// particles are all gone.
		/// </summary>
		[SerializeField] bool m_Autodestruct;

		public bool autodestruct { get { return m_Autodestruct; } set { m_Autodestruct = value; } }
	}

	public sealed class ParticleRenderer : Renderer
	{
	}

	public sealed class ParticleSystem : Component
	{
		[SerializeField] float m_Duration = 5f;
		[SerializeField] bool m_Loop = true;
		[SerializeField] bool m_PlayOnAwake = true;
		[SerializeField] bool m_EnableEmission = true;
		[SerializeField] float m_StartLifetime = 5f;

		bool m_Playing;
		float m_StartedAt;
		List<float> m_ParticleEnds = new List<float>();

		public float duration { get { return m_Duration; } }
		public bool loop { get { return m_Loop; } set { m_Loop = value; } }
		public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
		public bool enableEmission { get { return m_EnableEmission; } set { m_EnableEmission = value; } }
		public float startLifetime { get { return m_StartLifetime; } set { m_StartLifetime = value; } }

		// Playing until its duration has passed (never ends when looping).
		public bool isPlaying
		{
			get
			{
				if (m_Playing && !m_Loop && Time.time - m_StartedAt >= m_Duration)
					m_Playing = false;
				return m_Playing;
			}
		}

		public int particleCount
		{
			get
			{
				float now = Time.time;
				m_ParticleEnds.RemoveAll(end => end <= now);
				return m_ParticleEnds.Count;
			}
		}

		/// <summary>
		/// Playing adds no particles in this stub; only Emit(count) does. Unity emits continuously
		/// at the system's rate while it plays with emission enabled.
		/// </summary>
		public void Play()
		{
			if (!isPlaying)
				m_StartedAt = Time.time;
			m_Playing = true;
		}

		public void Stop() { m_Playing = false; }

		public void Clear() { m_ParticleEnds.Clear(); }

		public void Emit(int count)
		{
			for (int i = 0; i < count; i++)
				m_ParticleEnds.Add(Time.time + m_StartLifetime);
		}

		internal override void InternalEnable()
		{
			if (m_PlayOnAwake)
				Play();
		}
	}
}
