/*
 * Slides a passive-skill banner (skill name and caster icon) in along an eased curve, fades it
 * out, then destroys it. Init positions it in row m_Line, and Update advances m_T.
 */
using UnityEngine;

public class PassiveSkillBanner : MonoBehaviour
{
	private const float m_V0 = -0.25f;
	private const float m_LT = 0.6f;
	
	[SerializeField]
	private UIPanel m_Panel;
	[SerializeField]
	private UILabel m_Text;
	[SerializeField]
	private UIIcon m_Icon;
	[SerializeField]
	private float m_Dir;
	private bool m_Action;
	private int m_Line;
	private float m_T;
	
	private void OnDestroy()
	{
		if(this.m_Icon != null)
		{
			m_Icon.IconDataRef = null;
			IconManager.GetInstance().DelegateUnlink(OnLoadIcon);
		}
	}
	void OnLoadIcon(IconDataRef icon)
	{
		if(icon != null)
		{
			m_Icon.IconDataRef = icon;
		}
	}
	
	/// <summary>
	/// t is clamped at 0.6, so x runs from -1 to 0.2. At x=-1 the curve gives -1, matching Init's
	/// start; at x=0.2 it gives 0.05-0.05=0, so the banner settles after 0.6 seconds.
	/// </summary>
	private float CPos()
	{
		float _1_t = Mathf.Min(m_T, m_LT) * 2f - 1f;
		return 1.25f * Mathf.Abs(_1_t) * _1_t + m_V0 * _1_t;
	}
	public void Init(int pos, PassiveSkillBuffData psbd)
	{
		m_Line = pos;
		m_T = 0f;
		m_Action = false;
		base.transform.localPosition = new Vector3(320f * m_Dir * -1f,
			-144f + m_Line * 48 * m_Dir + 216f - 216f * m_Dir,
			0f);
		base.transform.localRotation = Quaternion.identity;
		base.transform.localScale = Vector3.one;
		m_Text.text = psbd.skill.name;
		if( m_Icon != null)
		{	IconManager.GetInstance().LoadIcon(ResourceNames.UnitIcon(psbd.caster.mstUnit.id), string.Empty, OnLoadIcon);	}
	}
	
	private void Update()
	{
		m_T += TimeProxy.deltaTime * 1f;
		
		base.transform.localPosition = new Vector3(320f * m_Dir * CPos(),
			-144f + m_Line * 48 * m_Dir + 216f - 216f * m_Dir,
			0f);
		// Fading begins at m_T=0.6 and reaches zero alpha near m_T=2.27; the banner is destroyed
		// just before that.
		float _1_t = Mathf.Min(Mathf.Max(0f, (m_T - m_LT) * m_LT), 1f);
		m_Panel.alpha = 1f - _1_t * _1_t * _1_t * _1_t;
		if(m_Panel.alpha < 0.0001f)
			GameObject.Destroy(base.gameObject);
	}
}
