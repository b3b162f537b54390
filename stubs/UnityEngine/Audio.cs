// Stand-in for the Unity engine: audio; sources keep their settings and "play" for the clip's length, silently.
namespace UnityEngine
{
	public enum AudioRolloffMode { Logarithmic, Linear, Custom }

	public class AudioClip : Object
	{
		public AudioClip() { name = ""; }

		public float length { get; set; }
	}

	public class AudioSource : Behaviour
	{
		float m_Start, m_OneShotEnd = float.NegativeInfinity;
		bool m_Playing;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public float dopplerLevel { get; set; } = 1f;
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;
		public AudioRolloffMode rolloffMode { get; set; }

		float Length { get { return clip != null ? clip.length : 0f; } }

		// Playing lasts until the clip's length has passed (forever when looping) or Stop.
		public bool isPlaying
		{
			get
			{
				if (m_Playing && !loop && Time.time - m_Start >= Length)
					m_Playing = false;
				return m_Playing || Time.time < m_OneShotEnd;
			}
		}

		public void Play()
		{
			m_Playing = clip != null;
			m_Start = Time.time;
		}

		public void PlayOneShot(AudioClip c)
		{
			if (c != null)
				m_OneShotEnd = Mathf.Max(m_OneShotEnd, Time.time + c.length);
		}

		public void Stop()
		{
			m_Playing = false;
			m_OneShotEnd = float.NegativeInfinity;
		}
	}
}
