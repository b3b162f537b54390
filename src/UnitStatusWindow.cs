/*
 * Fills a unit status panel from a UnitController: names, skill name, life ratio, resistances,
 * base stats, and plate sprites and icon by entry type. It also builds tag text with passive-skill
 * trigger chances and lists passive skills acting on the unit. The face icon arrives through
 * OnLoadIcon; OnDestroy clears it and unlinks the callback.
 */
using UnityEngine;
public class UnitStatusWindow : MonoBehaviour {
	
	[SerializeField]
	private UILabel m_LblName;					// 名前
	
	[SerializeField]
	private UILabel m_LblNameTitle;				// 名前・タイトル
	
	[SerializeField]
	private UILabel m_LblComment;				// コメント
	
	[SerializeField]
	private UIIcon m_IcnFace;					// 顔アイコン
	
	[SerializeField]
	private UISprite m_LifeBar;					// ライフバー
	
	[SerializeField]
	private UISprite m_LeaderIcon;				// リーダーマークアイコン(召喚ユニットのみ使用)
	
	[SerializeField]
	private UnitResistGauges m_ResistGauge;		// レジストゲージ
	
	[SerializeField]
	private StatusBaseParameters m_BaseParams;	// 基本ステータス
	
	[SerializeField]
	private UISprite m_IconLock;				// ロックアイコン
	
	[SerializeField]
	private UILabel m_LblTag;					// タグ
		
	[SerializeField]
	private UISprite m_PanelLeft;
	
	[SerializeField]
	private UISprite m_PanelTop;
	
	[SerializeField]
	private UISprite m_FriendPanel;

	[SerializeField]
	private UILabel m_LblUpTag;					//上向きタグ
	
	void OnDestroy()
	{
		m_IcnFace.IconDataRef = null;
		IconManager.GetInstance().DelegateUnlink( OnLoadIcon );
	}
	
	public void Initialize( UnitController uc, bool modal )
	{
		// Placeholder until the asynchronous icon load calls OnLoadIcon.
		m_IcnFace.IconData = IconManager.GetInstance().m_EmptyUnitIcon;
		
		MstUnit.Param target = uc.mstUnit;
		
		// 名前の設定
		m_LblNameTitle.text = target.title;
		m_LblName.text = target.name;
		
		// コメントの設定
		if( uc.mstSkill != null )
		{
			m_LblComment.text = uc.mstSkill.skillName;
		}
		else
		{
			m_LblComment.text = string.Empty;
		}
		
		if( m_LifeBar != null )
		{
			// The float casts avoid integer division, so 30 hp of 120 gives 0.25 rather than 0.
			m_LifeBar.fillAmount = (float)uc.hp / (float)uc.maxHP;
		}
		
		// レジストの設定
		m_ResistGauge.SetGaugeParameter( uc );
		
		// 基本ステータスの設定
		m_BaseParams.Attack = uc.attack.ToString();
		m_BaseParams.Defense = uc.defense.ToString();
		m_BaseParams.Hp = uc.hp.ToString();
		m_BaseParams.Cost = uc.cost.ToString();
		m_BaseParams.Level = uc.level.ToString();
		// A player's unit shows its cap with its added levels (UnitManager.GetMaxLevel, kept in
		// _NowLimitLevel); other entries, which leave that 0, show their rarity's max level.
		m_BaseParams.MaxLevel = ( uc.entryUnit._NowLimitLevel > 0 ? uc.entryUnit._NowLimitLevel : uc.entryUnit.maxLevel ).ToString();
		
		// Hidden first; shown only for a friend entry whose friend record is found.
		m_FriendPanel.gameObject.SetActive( false );

		// Friend entries use friend plates, swap in the label "フレンド" and the friend's name when
		// found, and load the icon with "friend". Summon and enemy share one plate pair; every
		// other type uses the army-unit plates.
		switch( uc.entryUnit.type ){
			case EntryUnit.ENTRYTYPE.FRIEND:
				m_PanelLeft.spriteName = "ui_plate_friendp00";
				m_PanelTop.spriteName = "ui_plate_friendp01";
				
				Friend f = Player.SearchFriend(uc.entryUnit.id);
				if(f != null){
					m_LblNameTitle.text = "フレンド";
					m_LblName.text = f.name;
					m_FriendPanel.gameObject.SetActive(true);
				}
				
				IconManager.GetInstance().LoadIcon( ResourceNames.UnitIcon( uc.mstUnit.id ), "friend", OnLoadIcon );
			break;
			case EntryUnit.ENTRYTYPE.SUMMON:
			case EntryUnit.ENTRYTYPE.ENEMY:
				m_PanelLeft.spriteName = "ui_plate_summon00";
				m_PanelTop.spriteName = "ui_plate_summon01";
				IconManager.GetInstance().LoadIcon( ResourceNames.UnitIcon( uc.mstUnit.id ), string.Empty, OnLoadIcon );
			break;
			default:
				m_PanelLeft.spriteName = "ui_plate_armyunit00";
				m_PanelTop.spriteName = "ui_plate_armyunit01";
				IconManager.GetInstance().LoadIcon( ResourceNames.UnitIcon( uc.mstUnit.id ), string.Empty, OnLoadIcon );
			break;

		}
		
		m_LblTag.gameObject.SetActive( true );
		// Tag effects are copied into TagEffectData for GetTagText, and non-empty tag text gets a
		// trailing newline.
		TagEffectData[] data = new TagEffectData[uc.tagEffects.Length];
		for(int i = 0; i < uc.tagEffects.Length; i++){
			data[i] = new TagEffectData();
			data[i].nTag = uc.tagEffects[i].tag;
			data[i].pNum = uc.tagEffects[i].param;
		}
		m_LblTag.text = EquipmentManager.GetTagText( uc.tags, data, false, 1 );
		if(!string.IsNullOrEmpty(m_LblTag.text))
		{
			m_LblTag.text = m_LblTag.text + "\n";
		}
		
		// Up to three passive skills; ids with no master row or an empty short description are
		// skipped. The first shown skill adds one separating newline. With tag text "A\n" and one
		// skill "B" at 30%, the label becomes "A\n\nB  発動確率 30%\n".
		int[] skill_ids = new int[3];
		skill_ids[0] = target.passiveSkill1;
		skill_ids[1] = target.passiveSkill2;
		skill_ids[2] = target.passiveSkill3;

		bool bAdd = true;
		for(int i = 0; i < skill_ids.Length; i++){
			MstPassiveSkill.Param skill = MstPassiveSkill.instance.Search(skill_ids[i]);
			if(skill == null){
				continue;
			}
			if(string.IsNullOrEmpty(skill.shortDescription)){
				continue;
			}
			
			if(bAdd){
				m_LblTag.text = m_LblTag.text + "\n";
				bAdd = false;
			}
			
			m_LblTag.text = m_LblTag.text + skill.shortDescription;
			// The trigger chance comes from UnitManager for the unit's current level.
			int percent = UnitManager.GetPassiveSkill_TriggerPercentage(target, uc.level, skill_ids[i] );
			m_LblTag.text = m_LblTag.text + "  発動確率 " + percent + "%";
			m_LblTag.text = m_LblTag.text + "\n";
		}
		

		//上向きタグ情報代入
		if(m_LblUpTag != null)
		{
			// Shows a "【発動】" header and one received skill name per line, or empty text if there
			// are none. Then it sets a fixed position and pivot.
			m_LblUpTag.pivot = UIWidget.Pivot.BottomRight;
			if(uc.ReceivePassiveSkill.Count > 0)
			{
				m_LblUpTag.text = "【発動】";
				foreach( PassiveSkillBuffData psk in uc.ReceivePassiveSkill )
				{
					m_LblUpTag.text = m_LblUpTag.text + "\n"+ psk.skill.name;
				}
			}else{
				m_LblUpTag.text = string.Empty;
			}
		
			m_LblUpTag.transform.localPosition = new Vector3( 240.0f , 100.0f, 0.0f ); 
			m_LblUpTag.pivot = UIWidget.Pivot.TopLeft;
		}
	}

	private void OnLoadIcon( IconDataRef icon )
	{
		if( icon != null )
		{
			m_IcnFace.IconDataRef = icon;
		}
	}
}
