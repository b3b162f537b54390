/*
 * Moves the particle material to render queue 4000 at Start, so it draws after materials in lower
 * queues.
 */
using UnityEngine;

public class ParticleNGUIQueue : MonoBehaviour {
	[SerializeField]
	private ParticleSystemRenderer m_ParticleSystemRenderer;
	
	private void Start () {
		m_ParticleSystemRenderer.material.renderQueue = 4000;
	}
}
