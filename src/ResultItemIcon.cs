/*
 * A reward tile on the results screen. It first shows a treasure box picked by the reward's
 * treasure tier. It opens on the first tap, or when a countdown from SetOpenTimer runs out.
 * Opening loads the real icon from IconManager, writes the amount label, shows the new mark, tells
 * the owner and may play a rare-drop effect. Taps after that open the detail view. Init must run
 * before anything else, because every later step reads the Reward it stores.
 */
using UnityEngine;

public class ResultItemIcon : UnityEngine.MonoBehaviour
{
	[SerializeField] private UIIcon		m_Icon;
	[SerializeField] private UILabel	m_Label;
	[SerializeField] private GameObject	m_NewMark;
	[SerializeField] private UIIconData	m_IconTreasureBoxWood;
	[SerializeField] private UIIconData	m_IconTreasureBoxCopper;
	[SerializeField] private UIIconData	m_IconTreasureBoxSilver;
	[SerializeField] private UIIconData	m_IconTreasureBoxGold;
	[SerializeField] private UIIconData	m_IconTreasureBoxPlatinum;
	[SerializeField] private GameObject	m_OpenEffectPrefab;
	[SerializeField] private SEAudioClip m_TapSE;
	[SerializeField] private SEAudioClip m_RareDropSE;
	[SerializeField] private GameObject[] m_EffectRareDrop;

	/// <summary>
	/// Receives the "OnIconOpen" message with this tile as the argument. When it is null, no
	/// message is sent.
	/// </summary>
	private GameObject	m_Owner = null;
	/// <summary>
	/// Worked out once in Init; opening only shows the stored value.
	/// </summary>
	private bool		m_NewGetItem = false;

	private Reward m_RewardData = null;
	/// <summary>
	/// Init sets this false and the first OnIconClick sets it true. It decides whether a tap opens
	/// the tile or shows detail, and it stops the Update countdown.
	/// </summary>
	public bool Opend = false;

	public bool sendToBarrack = false;
	public bool sendToMailBox = false;    

	/// <summary>
	/// Seconds left before the tile opens by itself. Zero or less means no countdown is pending.
	/// </summary>
	public float		m_OpenTimer = 0f;

	/// <summary>
	/// Clears the icon and unregisters OnLoadIcon, so a load that is still pending does not call
	/// back into this destroyed component.
	/// </summary>
	private void OnDestroy()
	{
		m_Icon.IconDataRef = null;
		IconManager.GetInstance().DelegateUnlink(OnLoadIcon);
	}

	public void Init(GameObject _owner, Reward _reward, bool _sendToBarrack, bool _sendToMailBox)
	{
		m_Owner = _owner;
		m_RewardData = _reward;

		// Treasure 1 to 4 give copper, silver, gold and platinum. Any other value, including 0 or
		// a negative one, shows the wood box.
		switch (m_RewardData.treasure)
		{
		case 1:	m_Icon.IconData = m_IconTreasureBoxCopper;		break;
		case 2: m_Icon.IconData = m_IconTreasureBoxSilver;		break;
		case 3: m_Icon.IconData = m_IconTreasureBoxGold;		break;
		case 4:	m_Icon.IconData = m_IconTreasureBoxPlatinum;	break;
		default: m_Icon.IconData = m_IconTreasureBoxWood;		break;
		}	
		Opend = false;

        sendToBarrack = _sendToBarrack;
        sendToMailBox = _sendToMailBox;

		m_NewGetItem = CheckNewGetItem(m_RewardData);

		// Every rare-drop effect starts hidden; opening turns on at most one of them.
		foreach (GameObject obj in m_EffectRareDrop)
		{
			obj.SetActive(false);
		}
	}

	public void OnIconClick()
	{
		// When already open, a tap plays the tap sound and shows detail, and the icon is not
		// loaded again.
		if (Opend == true)
		{
			m_TapSE.Play();
			OnClickOpenDetail();

		}else
		{
			string iconName = GetIconName(m_RewardData);
			// The treasure box stays visible until OnLoadIcon receives the loaded icon.
			IconManager.GetInstance().LoadIcon(iconName, string.Empty, OnLoadIcon);

			int itemCnt = m_RewardData.amount;

			RewardType type = m_RewardData.type;

			// Item, Unit, Weapon and Avatar show an amount such as "x5". Gold shows "500G". Any
			// other type leaves the label unchanged.
			switch(type)
			{
			case RewardType.Item:
			case RewardType.Unit:
			case RewardType.Weapon:
			case RewardType.Avatar:
				m_Label.text = "x"+itemCnt.ToString();
				break;
			case RewardType.Gold:
				m_Label.text = itemCnt.ToString()+"G";
				break;
			}

			m_NewMark.SetActive(m_NewGetItem);

			// Set before the owner is messaged, because SendMessage runs the receiver right away
			// and the receiver gets this tile, which now reads as opened.
			Opend = true;
			if (m_Owner != null)
			{
				m_Owner.SendMessage("OnIconOpen", this, SendMessageOptions.DontRequireReceiver);
			}

			// ドロップエフェクト
			int dropEffect = GetDropEffect(m_RewardData);
			// dropEffect counts from 1, so a value of 2 turns on m_EffectRareDrop[1]. A value of
			// 0, a value past the array length or a null slot shows no effect and plays no sound.
			int index = dropEffect-1;
			if (dropEffect > 0
				&& index < m_EffectRareDrop.Length
				&& m_EffectRareDrop[index] != null)
			{
				m_EffectRareDrop[index].SetActive( true );
				m_RareDropSE.Play();
			}
		}
	}

	// マテリアル事前ロード中にメッセージが飛んでくるので、イベントで開いたことにして送信する
	public void SetOpenTimer(float t)
	{
		// Only starts a countdown when none is pending, so a repeat call while counting neither
		// resets nor extends it.
		if (m_OpenTimer <= 0f)
		{
			m_OpenTimer = t;
		}
	}

	private void Update()
	{
		// Nothing to do once the tile is open or when no countdown is set.
		if (Opend == true || m_OpenTimer <= 0f)
			return;

		m_OpenTimer -= TimeProxy.deltaTime;

		// The tile opens through the same path as a tap. Opend then becomes true, so this fires
		// only once.
		if (m_OpenTimer <= 0f)
		{
			OnIconClick();
		}
	}

	private void OnLoadIcon(IconDataRef iconData)
	{
		// A null result leaves the treasure box in place. The open effect is spawned only when a
		// real icon arrives.
		if (iconData != null)
		{
			m_Icon.IconDataRef = iconData;

			Util.Instantiate(m_OpenEffectPrefab, this.transform);
		}
	}
	
	/// <summary>
	/// Shows detail by reward type and master id; OnIconClick calls it for every tap after the
	/// first.
	/// </summary>
	public void OnClickOpenDetail()
	{
		int mstId = m_RewardData.mst_id;
		
		RewardType type = m_RewardData.type;

		DetailContentBase.SetIconItemDetail(type, mstId);

	}

	private bool CheckNewGetItem(Reward item)
	{
		bool ret = false;

		// Without a MenuGameData instance the result stays false. A type is "new" only when its
		// history has no entry for the id, and Gold is never new.
		if (MenuGameData.GetInstance() != null)
		{
			int mstId = item.mst_id;

			switch(item.type)
			{
			case RewardType.Item:	ret = !MenuGameData.GetInstance().FindItemHistory(mstId); break;
			case RewardType.Unit:	ret = !MenuGameData.GetInstance().FindUnitHistory(mstId); break;
			case RewardType.Weapon:	ret = !MenuGameData.GetInstance().FindWeaponHistory(mstId); break;
			case RewardType.Avatar:	ret = !MenuGameData.GetInstance().FindAvatarHistory(mstId); break;
			}
		}

		// Items with mst_id 2 or 3 are never marked new, whatever the history says.
		if (item.type == RewardType.Item)
		{
			switch(item.mst_id)
			{
			case 2:
			case 3: ret = false; break;
			}
		}

		return ret;
	}

	private string GetIconName(Reward item)
	{
		string ret = string.Empty;

		// Any type not listed returns an empty string, which is still passed to LoadIcon.
		switch (item.type)
		{
		case RewardType.Item:	ret = ResourceNames.ItemIcon(item.mst_id);		break;
		case RewardType.Unit:	ret = ResourceNames.UnitIcon(item.mst_id);		break;
		case RewardType.Weapon:	ret = ResourceNames.WeaponIcon(item.mst_id);	break;
		case RewardType.Avatar:	ret = ResourceNames.AvatarIcon(item.mst_id);	break;
		case RewardType.Gold:	ret = ResourceNames.ItemIcon(3); break;
		}

		return ret;
	}

	private int GetDropEffect(Reward item)
	{
		int ret = 0;

		// Each type reads dropEffect from its own master table. Gold and unlisted types give 0,
		// meaning no effect.
		switch (item.type)
		{
		case RewardType.Item:
			MstItem.Param miP = MstItem.instance.Search(item.mst_id);
			ret = miP.dropEffect;
			break;
		case RewardType.Unit:
			MstUnit.Param muP = MstUnit.instance.Search(item.mst_id);
			ret = muP.dropEffect;
			break;
		case RewardType.Weapon:
			MstWeapon.Param mwP = MstWeapon.instance.Search(item.mst_id);
			ret = mwP.dropEffect;
			break;
		case RewardType.Avatar:
			MstAvatar.Param maP = MstAvatar.instance.Search(item.mst_id);
			ret = maP.dropEffect;
			break;
		case RewardType.Gold:	ret = 0;		break;
		}

		return ret;
	}
}
