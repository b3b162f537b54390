/*
 * Snaps each enabled animation state to the nearest frame at m_FrameRate and samples that rounded
 * pose. It then restores the exact times, so playback keeps advancing smoothly underneath.
 */
using UnityEngine;
using System.Collections.Generic;

public class QuantizedAnimation : MonoBehaviour {
	public int m_FrameRate = 30;
	
	private List<float> m_Times = new List<float>();
	
	private void LateUpdate()
	{
		if(GetComponent<Animation>() == null)
		{
			return;
		}
		int i = 0;
		foreach( AnimationState state in GetComponent<Animation>() )
		{
			if(state.enabled)
			{
				// m_Times is reused across frames and only grows. Both loops must see enabled
				// states in the same order for the indices to match.
				if(m_Times.Count <= i)
				{
					m_Times.Add(state.time);
				}
				else
				{
					m_Times[i] = state.time;
				}
				// E.g. at 30 fps, time 0.51 becomes round(15.3)/30 = 0.5.
				state.time = Mathf.Round(state.time * m_FrameRate)/m_FrameRate;
				i++;
			}
		}
		GetComponent<Animation>().Sample();
		i = 0;
		foreach( AnimationState state in GetComponent<Animation>() )
		{
			if(state.enabled)
			{
				state.time = m_Times[i];
				i++;
			}
		}
	}
	
	/// <summary>
	/// Returns the existing component or adds one, and enables it in both cases.
	/// </summary>
	public static QuantizedAnimation Assign(Animation anim)
	{
		QuantizedAnimation quantizedAnim = anim.GetComponent<QuantizedAnimation>();
		if(quantizedAnim == null)
		{
			quantizedAnim = anim.gameObject.AddComponent<QuantizedAnimation>();
		}
		quantizedAnim.enabled = true;
		return quantizedAnim;
	}
}
