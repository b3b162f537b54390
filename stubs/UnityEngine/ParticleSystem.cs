// Stand-in for the Unity engine: ParticleSystem; it keeps its settings and a playback clock, and emits nothing.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		float m_Time, m_Stamp;
		bool m_Running, m_Playing;

		public float duration { get; } = 5f;
		public bool loop { get; set; } = true;
		public float playbackSpeed { get; set; } = 1f;
		public float startDelay { get; set; }
		public float startSize { get; set; } = 1f;
		public float startSpeed { get; set; } = 5f;
		public float emissionRate { get; set; } = 10f;
		public bool enableEmission { get; set; } = true;
		public float gravityModifier { get; set; }
		public int particleCount { get { return 0; } }

		// Runs the clock on by the game time since the last look; a non-looping system stops at its duration.
		void Advance()
		{
			float now = Time.time;
			if (m_Running)
				Step((now - m_Stamp) * playbackSpeed);
			m_Stamp = now;
		}

		void Step(float dt)
		{
			m_Time += dt;
			if (m_Time < duration)
				return;
			if (loop)
				m_Time %= duration;
			else
			{
				m_Time = duration;
				m_Running = m_Playing = false;
			}
		}

		public float time
		{
			get { Advance(); return m_Time; }
			set { Advance(); m_Time = value; }
		}

		public bool isPlaying { get { Advance(); return m_Playing; } }

		public void Play()
		{
			Advance();
			if (!m_Playing)
				m_Time = 0f;
			m_Running = m_Playing = true;
		}

		// As in Unity, simulating moves the clock on by t and leaves the system paused.
		public void Simulate(float t) { Simulate(t, true, true); }
		public void Simulate(float t, bool withChildren, bool restart)
		{
			Advance();
			if (restart)
				m_Time = 0f;
			m_Running = false;
			m_Playing = true;
			Step(t);
		}
	}
}
