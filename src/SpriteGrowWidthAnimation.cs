/*
 * Animates an NGUI widget's width along an eased curve from m_StartPosition to m_EndPosition, over
 * m_Duration after m_Delay. In loop mode the width wraps at m_BaseWidth, and a callback fires
 * whenever the position crosses a whole number.
 */
using UnityEngine;
using System;

public class SpriteGrowWidthAnimation : MonoBehaviour {

	public int m_BaseWidth = 300;
	public float m_StartPosition;
	public float m_EndPosition = 1;
	public float m_Duration = 1;
	public float m_Delay = 0;
	public bool m_Loop;
	public Action<SpriteGrowWidthAnimation,int> m_LoopCallback;

	UIWidget m_Sprite;

	float m_T = 0;

	// Use this for initialization
	void Start () {
		m_Sprite = GetComponent<UIWidget>();
	}
	
	// Update is called once per frame
	void Update () {
		// Progress is clamped to 0..1 and measured both before and after this frame's time step.
		var beforeTime = Mathf.Min(Mathf.Max(0,(m_T-m_Delay)/m_Duration),1);
		m_T += TimeProxy.deltaTime;
		var afterTime = Mathf.Min(Mathf.Max(0,(m_T-m_Delay)/m_Duration),1);

		// Quadratic ease-in-out: 0.25 maps to 0.125, 0.5 stays 0.5, and 0.75 maps to 0.875.
		beforeTime = beforeTime * 2.0f - 1.0f;
		beforeTime = 2.0f * beforeTime - Mathf.Abs(beforeTime) * beforeTime;
		beforeTime = beforeTime * 0.5f + 0.5f;

		afterTime = afterTime * 2.0f - 1.0f;
		afterTime = 2.0f * afterTime - Mathf.Abs(afterTime) * afterTime;
		afterTime = afterTime * 0.5f + 0.5f;

		beforeTime = (m_EndPosition - m_StartPosition) * beforeTime + m_StartPosition;
		afterTime = (m_EndPosition - m_StartPosition) * afterTime + m_StartPosition;

		if (m_Loop) {
			// The callback receives the new whole-number part of the position.
			if (Mathf.FloorToInt(beforeTime) != Mathf.FloorToInt(afterTime) && m_LoopCallback != null)
				m_LoopCallback(this,Mathf.FloorToInt(afterTime));
			// E.g. a base of 300 and position 1.5 give floor(450) % 300 = 150.
			m_Sprite.width = Mathf.FloorToInt(m_BaseWidth * afterTime) % m_BaseWidth;
		} else {
			m_Sprite.width = Mathf.FloorToInt(m_BaseWidth * afterTime);
		}
	}
}
