/*
 * Pulses the _Blink value of a widget's draw-call material every frame.
 */
using UnityEngine;

public class UIWigetBlink : MonoBehaviour
{
	public UIWidget m_Widget;

	public float m_Speed = 1f;

	public float m_Gain = 1f;

	public float m_Pow = 16f;

	private float m_Value;

	private void Update()
	{
		this.m_Value += Time.deltaTime;
		Material material = (!(this.m_Widget != null) || !(this.m_Widget.drawCall != null)) ? null : this.m_Widget.drawCall.dynamicMaterial;
		if (material != null)
		{
			// The sine raised to the 16th power stays near 0 and spikes briefly: a sine of 0.9
			// gives about 0.19, which is then scaled by m_Gain.
			material.SetFloat("_Blink", this.m_Gain * Mathf.Pow(Mathf.Sin(this.m_Value * this.m_Speed), 16f));
		}
	}
}
