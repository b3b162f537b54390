// Stand-in for the Unity engine: legacy Animation, AnimationState and AnimationClip. Nothing is posed;
// states keep their settings and play for the clip's length, measured with Time.time.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

	public class AnimationClip : Object
	{
		public AnimationClip() { name = ""; }

		public float length { get; set; }
		public WrapMode wrapMode { get; set; }

		// Posing is not modelled.
		public void SampleAnimation(GameObject go, float time) { }
	}

	public class AnimationState
	{
		float m_Time, m_Stamp;
		bool m_Enabled;

		internal Animation owner;

		public string name { get; set; }
		public AnimationClip clip { get; internal set; }
		public float speed { get; set; } = 1f;
		public float weight { get; set; }
		public int layer { get; set; }
		public WrapMode wrapMode { get; set; }
		public float length { get { return clip != null ? clip.length : 0f; } }

		public bool enabled
		{
			get { Advance(); return m_Enabled; }
			set { Advance(); m_Enabled = value; }
		}

		public float time
		{
			get { Advance(); return m_Time; }
			set { Advance(); m_Time = value; }
		}

		WrapMode EffectiveWrap
		{
			get
			{
				WrapMode w = wrapMode != WrapMode.Default ? wrapMode : owner != null && owner.wrapMode != WrapMode.Default ? owner.wrapMode : clip != null ? clip.wrapMode : WrapMode.Default;
				return w == WrapMode.Default ? WrapMode.Once : w;
			}
		}

		// Moves time on by the game time passed since the last look; a Once clip ends (rewound, disabled) at its length.
		internal void Advance()
		{
			float now = Time.time, dt = now - m_Stamp;
			m_Stamp = now;
			if (!m_Enabled || dt <= 0f)
				return;
			m_Time += dt * speed;
			WrapMode w = EffectiveWrap;
			if (w == WrapMode.ClampForever)
				m_Time = Mathf.Min(m_Time, length);
			else if (w == WrapMode.Once && (speed >= 0f ? m_Time >= length : m_Time <= 0f))
			{
				m_Enabled = false;
				m_Time = 0f;
				weight = 0f;
			}
		}
	}

	public class Animation : Behaviour, IEnumerable
	{
		List<AnimationState> m_States = new List<AnimationState>();
		List<AnimationState> queue = new List<AnimationState>();

		// A clone (Instantiate) starts with copies of the original's states, as its own.
		List<AnimationState> states
		{
			get
			{
				if (m_States.Count > 0 && m_States[0].owner != this)
				{
					List<AnimationState> own = new List<AnimationState>();
					foreach (AnimationState s in m_States)
						own.Add(new AnimationState { name = s.name, clip = s.clip, owner = this, speed = s.speed, layer = s.layer, wrapMode = s.wrapMode });
					m_States = own;
					queue = new List<AnimationState>();
				}
				return m_States;
			}
		}

		AnimationClip m_Clip;

		// The default clip also becomes a state of its own name, as in Unity.
		public AnimationClip clip
		{
			get { return m_Clip; }
			set
			{
				m_Clip = value;
				if (value != null && this[value.name] == null)
					AddClip(value, value.name);
			}
		}
		public bool playAutomatically { get; set; } = true;
		public bool animatePhysics { get; set; }
		public WrapMode wrapMode { get; set; }

		public AnimationState this[string name]
		{
			get
			{
				foreach (AnimationState s in states)
					if (s.name == name)
						return s;
				return null;
			}
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null)
				return;
			AnimationState s = this[newName];
			if (s == null)
				states.Add(s = new AnimationState { name = newName, owner = this });
			s.clip = clip;
		}

		public AnimationClip GetClip(string name)
		{
			AnimationState s = this[name];
			return s != null ? s.clip : null;
		}

		public bool isPlaying
		{
			get
			{
				Update();
				foreach (AnimationState s in states)
					if (s.enabled)
						return true;
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			Update();
			AnimationState s = this[name];
			return s != null && s.enabled;
		}

		public bool Play() { return Play(PlayMode.StopSameLayer); }
		public bool Play(PlayMode mode)
		{
			return clip != null && Play(clip.name, mode);
		}
		public bool Play(string name) { return Play(name, PlayMode.StopSameLayer); }

		// Starts the state (without rewinding one already playing) and stops the others of its layer, or all.
		public bool Play(string name, PlayMode mode)
		{
			AnimationState s = this[name];
			if (s == null)
			{
				Debug.LogError("The animation state " + name + " could not be played because it couldn't be found!");
				return false;
			}
			foreach (AnimationState o in states)
				if (o != s && (mode == PlayMode.StopAll || o.layer == s.layer))
					StopState(o);
			queue.Clear();
			s.enabled = true;
			s.weight = 1f;
			return true;
		}

		public void CrossFade(string name) { Play(name); }
		/// <summary>
		/// The fade length is ignored and the state starts at full weight at once, whereas Unity
		/// blends the weights over fadeLength.
		/// </summary>
		public void CrossFade(string name, float fadeLength) { Play(name); }
		public void CrossFade(string name, float fadeLength, PlayMode mode) { Play(name, mode); }

		// CompleteOthers waits until nothing else plays; PlayNow starts at once.
		public AnimationState CrossFadeQueued(string name, float fadeLength, QueueMode queue)
		{
			AnimationState s = this[name];
			if (s == null)
				return null;
			if (queue == QueueMode.PlayNow || !isPlaying)
				Play(name);
			else
				this.queue.Add(s);
			// Returns the named state itself, whereas Unity returns a new queued copy of that
			// state.
			return s;
		}

		/// <summary>
		/// Runs only when isPlaying, IsPlaying or enumeration asks, so a queued state starts at the
		/// next such query rather than on the next frame as in Unity.
		/// </summary>
		void Update()
		{
			if (queue.Count == 0)
				return;
			foreach (AnimationState s in states)
				if (s.enabled)
					return;
			AnimationState next = queue[0];
			queue.RemoveAt(0);
			List<AnimationState> rest = new List<AnimationState>(queue);
			Play(next.name);
			queue.AddRange(rest);
		}

		static void StopState(AnimationState s)
		{
			s.enabled = false;
			s.time = 0f;
			s.weight = 0f;
		}

		public void Stop()
		{
			queue.Clear();
			foreach (AnimationState s in states)
				StopState(s);
		}

		public void Stop(string name)
		{
			AnimationState s = this[name];
			if (s != null)
				StopState(s);
		}

		// Posing is not modelled.
		public void Sample() { }

		public IEnumerator GetEnumerator()
		{
			Update();
			return new List<AnimationState>(states).GetEnumerator();
		}
	}
}
