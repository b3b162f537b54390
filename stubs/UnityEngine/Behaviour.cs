// Stand-in for the Unity engine: Behaviour (a component that can be enabled; toggling sends OnEnable/OnDisable).
using System;

namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value)
					return;
				m_Enabled = value;
				if (this is MonoBehaviour b && b.m_Awoken && !m_Destroyed && gameObject != null && gameObject.activeInHierarchy)
				{
					if (value)
						Engine.Awaken(b);
					else
						Engine.Disable(b);
				}
			}
		}

		public bool isActiveAndEnabled { get { return m_Enabled && !m_Destroyed && gameObject != null && gameObject.activeInHierarchy; } }
	}
}
