/*
 * Maps one ButtonState onto three optional visuals. Each visual is set on every call, so a later
 * state fully replaces an earlier one.
 */
using UnityEngine;

/// <summary>
/// ボタンの状態（ButtonState）を見た目に反映する
/// </summary>
public class UIButtonState : MonoBehaviour
{
	[SerializeField] private UIButton m_Button = null;

	/// <summary>New のとき再生するエフェクト</summary>
	[SerializeField] private GameObject m_NewEffect = null;

	/// <summary>Mask のとき重ねる灰色の覆い</summary>
	[SerializeField] private GameObject m_Mask = null;

	public void ChangeState(ButtonState state)
	{
		if (m_Button != null)
		{
			// Only Enabled and New leave the button clickable; Mask and every other state disable
			// it.
			m_Button.isEnabled = state == ButtonState.Enabled || state == ButtonState.New;
		}
		if (m_NewEffect != null)
		{
			m_NewEffect.SetActive(state == ButtonState.New);
		}
		if (m_Mask != null)
		{
			m_Mask.SetActive(state == ButtonState.Mask);
		}
	}
}
