/*
 * Advances legacy Animation states by the gap between TimeProxy.deltaTime and Time.deltaTime
 * whenever timeScale is not 1. It also runs its own weight-based crossfades driven by that gap:
 * CrossFade sets up a fade, and Update carries it until no state is mid-fade.
 */
using UnityEngine;

public class RealTimeAnimation : MonoBehaviour {
	private AnimationClip m_NextClip = null;
	private float m_Limit;
	
	private void Update()
	{
		if(GetComponent<Animation>() == null)
		{
			return;
		}
		// At a timeScale of exactly 1, the component adds nothing.
		if(Time.timeScale == 1.0f)
		{
			return;
		}
		float deltaTime = TimeProxy.deltaTime;
		// Only the difference is added on top of Time.deltaTime, clamped to between 0 and
		// 0.06666667 seconds.
		deltaTime -= Time.deltaTime;

		if (deltaTime < 0.0f) {
			deltaTime = 0.0f;
		} else if (0.06666667f < deltaTime) {
			deltaTime = 0.06666667f;
		}
		
		if (m_NextClip != null) {
			// Weight step per frame; e.g. a fade of 0.5 with deltaTime 0.05 gives 0.1, so the fade
			// takes ten frames.
			float add = Mathf.Min(deltaTime / m_Limit, 1.0f);

			bool isCrossFading = false;
			foreach( AnimationState state in GetComponent<Animation>() )
			{
				if(state.enabled) {
					if(m_NextClip == state.clip) {
						state.weight = Mathf.Min(state.weight + add, 1.0f);
						if (state.weight != 1.0f) {
							isCrossFading = true;
						}
					} else {
						state.weight = Mathf.Max(state.weight - add, 0.0f);
						if (state.weight != 0.0f) {
							isCrossFading = true;
						} else {
							// Any other clip that reaches zero weight is disabled.
							state.enabled = false;
						}
					}
					state.time += deltaTime;
				}
			}
			// The fade ends once the next clip is at weight 1 and every other enabled state is at
			// 0.
			if (isCrossFading == false) {
				m_NextClip = null;
			}
		} else {
			foreach( AnimationState state in GetComponent<Animation>() )
			{
				if (state.enabled) {
					state.time += deltaTime;
				}
			}
		}
		GetComponent<Animation>().Sample();
	}
	
	public void CrossFade(string clipname, float fade) {
		AnimationClip clip = GetComponent<Animation>().GetClip(clipname);
		if(clip == null)
		{
			return;
		}
		
		// A fade under 0.001 seconds in magnitude plays the clip directly, with no blend.
		if(Mathf.Abs(fade) < 0.001f) {
			GetComponent<Animation>().Play(clipname);
			m_NextClip = null;
			m_Limit = 0.0f;
		} else {
			m_NextClip = clip;
			m_Limit = fade;
			
			// The incoming clip starts at time zero and weight zero, and Update raises its weight.
			GetComponent<Animation>()[m_NextClip.name].enabled = true;
			GetComponent<Animation>()[m_NextClip.name].time = 0.0f;
			GetComponent<Animation>()[m_NextClip.name].weight = 0.0f;
		}
	}
	
	public void CrossFade(AnimationClip clip, float fade) {
		if (clip != null) {
			CrossFade(clip.name, fade);
		}
	}
}
