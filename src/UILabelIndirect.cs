/*
 * Keeps its own copy of the text and passes each assignment on to the target label, if one is set.
 */
using UnityEngine;

/// <summary>
/// 別の UILabel に文字を渡すラベル
/// </summary>
public class UILabelIndirect : MonoBehaviour
{
	[SerializeField] private UILabel m_Target = null;

	private string m_Text = string.Empty;

	public string text
	{
		get { return m_Text; }
		set
		{
			m_Text = value;
			if (m_Target != null)
			{
				m_Target.text = value;
			}
		}
	}
}
