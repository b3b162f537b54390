/*
 * Skill confirmation dialog. DialogOpen stores the SkillButton, shows both panels and fills the
 * text from the unit's skill id and cost. It also loads the unit icon asynchronously. DialogOK
 * hides the panels and calls SkillCast on the stored button, and DialogClose only hides them.
 * OnDestroy clears the icon and unlinks OnLoadIcon from IconManager.
 */
using UnityEngine;

public class UnitSkillDialog : MonoBehaviour {
	
	[SerializeField]
	private GameObject Base;
	[SerializeField]
	private GameObject Dialog;
	[SerializeField]
	private UILabel SkillName;
	[SerializeField]
	private UILabel SkillDesc;
	[SerializeField]
	private UIIcon Icon;
	
	private SkillButton m_Button;
	
	void OnDestroy()
	{
		Icon.IconDataRef = null;
		IconManager.GetInstance().DelegateUnlink( OnLoadIcon );
	}
	
	public void DialogOpen( SkillButton btn )
	{
		m_Button = btn;
		
		Base.SetActive( true );
		Dialog.SetActive( true );
		
		SkillName.text = "ID : " + btn.target.mstUnit.skill;
		SkillDesc.text = "スキルID : " + btn.target.mstUnit.skill + "\nコスト : " + btn.target.mstUnit.skillCost;
		
		// The empty placeholder shows until OnLoadIcon supplies the icon; a null result keeps the
		// placeholder.
		Icon.IconData = IconManager.GetInstance().m_EmptyUnitIcon;
		IconManager.GetInstance().LoadIcon( ResourceNames.UnitIcon( btn.target.mstUnit.id ), string.Empty, OnLoadIcon );
	}
	
	public void DialogClose()
	{
		Base.SetActive( false );
		Dialog.SetActive( false );
	}
	
	public void DialogOK()
	{
		Base.SetActive( false );
		Dialog.SetActive( false );
		
		// Requires an earlier DialogOpen, which sets m_Button.
		m_Button.SkillCast();
	}
	
	private void OnLoadIcon( IconDataRef icon )
	{
		if( icon != null )
		{
			Icon.IconDataRef = icon;
		}
	}
}
