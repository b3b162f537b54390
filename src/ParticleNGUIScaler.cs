/*
 * Rescales a particle system's start speed, size and gravity at Start by the ratio of a design
 * height to the NGUI root's manual height.
 */
using UnityEngine;

public class ParticleNGUIScaler : MonoBehaviour {
	public int m_DesignNGUISize = 960;
	
	private UIRoot SearchRoot() {
		var searchGo = gameObject;
		while (searchGo != null) {
			if (searchGo.transform.parent == null) {
				searchGo = searchGo.transform.parent.gameObject;
			}
			break;
		}
		var root = searchGo.GetComponentInParent<UIRoot>();
		return root;
	}
	
	private void Start () {
		var guiRoot = SearchRoot();
		var particle = gameObject.GetComponent<ParticleSystem>();
		// E.g. a design size of 960 over manualHeight 640 gives a scale of 1.5.
		var scale = (float)m_DesignNGUISize / (float)guiRoot.manualHeight;

		particle.startSpeed *= scale;
		particle.startSize *= scale;
		particle.gravityModifier *= scale;

		// A system that is already playing is reset to time zero and played again after scaling.
		if (particle.isPlaying) {
			particle.Simulate(0.0f);
			particle.Play();
		}
	}
}
