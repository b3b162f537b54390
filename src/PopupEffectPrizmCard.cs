/*
 * Shows a prize card popup with rarity effects and, for units, a voice line. Initialize fills the
 * shared card fields and shows the icon only for unit and item cards. It looks the rarity up in
 * the unit, avatar or weapon master table and turns on one rarity effect, then activates the popup
 * and passes the card to LoadVoiceData. That method sets the clip name from the unit's gacha voice
 * ID, preloads it and starts PlayVoice, which waits frame by frame for the load before playing.
 */
using UnityEngine;
using System.Collections;

public class PopupEffectPrizmCard : PopupPrizmCard
{
	[SerializeField] private GameObject _Rare1;
	[SerializeField] private GameObject _Rare2;
	[SerializeField] private GameObject _Rare3;
	[SerializeField] private GameObject _New;

	[SerializeField] private VoiceAudioClip m_VoiceClip;

	void OnDestroy(){
		StopCoroutine(PlayVoice());
	}

	public override void Initialize(PrizmCardControl card, GameObject owner)
	{
		_Owner = owner;
		SetParams(card);


		if (card.CardType == PrizmCardType.Unit || card.CardType == PrizmCardType.Item) {
			_CardIcon.gameObject.SetActive(true);
		} else {
			_CardIcon.gameObject.SetActive(false);
		}
		// Cards of other types keep rarity 1 and get no rarity effect. Rarity 3 turns on _Rare1, 4
		// turns on _Rare2, and 5 or more turns on _Rare3; effects are only switched on here, never
		// off.
		int rarity = 1;

		//レア、NEWの表示
		if (card.CardType == PrizmCardType.Unit) {
			MstUnit.Param param = MstUnit.instance.Search(card.MasterID);
			rarity = param.rarity;
		}
		else if (card.CardType == PrizmCardType.Avatar) {
			MstAvatar.Param param = MstAvatar.instance.Search(card.MasterID);
			rarity = param.rarity;
		}
		else if (card.CardType == PrizmCardType.Weapon) {
			MstWeapon.Param param = MstWeapon.instance.Search(card.MasterID);
			rarity = param.rarity;
		}
		if (rarity == 3) {
			_Rare1.SetActive (true);
		} else if (rarity == 4) {
			_Rare2.SetActive (true);
		} else if (rarity >= 5) {
			_Rare3.SetActive (true);
		}
		_New.SetActive (card.IsNew);
		gameObject.SetActive(true);
		LoadVoiceData(card);
	}

	private void LoadVoiceData(PrizmCardControl card)
	{
		if( m_VoiceClip == null ){
			return;
		}
		if(card == null)
			return;
		if (card.CardType != PrizmCardType.Unit)
			return;

		MstUnitText.Param param = MstUnitText.instance.Search(card.MasterID);
		string voiceID = string.Empty;
		if(param != null){
			voiceID = param.gachaRareVoice;
		}
		if (!string.IsNullOrEmpty(voiceID)){
			m_VoiceClip.m_ClipName = "Voice_" + voiceID;
			m_VoiceClip.PreLoad();
			Debug.Log("voiceName:" + m_VoiceClip.m_ClipName);
			StartCoroutine(PlayVoice());
		}
	}

	private IEnumerator PlayVoice(){
		if( m_VoiceClip == null ){
			Debug.LogWarning("VoiceAudioClipが設定されていません");
			yield break;
		}
		if(string.IsNullOrEmpty(m_VoiceClip.m_ClipName))
			yield break;

		// Playback happens only when Loading() reports true; otherwise the coroutine ends without
		// playing.
		if(m_VoiceClip.Loading()){
			while ( !m_VoiceClip.Loaded()){
				yield return new WaitForEndOfFrame();
			}
			m_VoiceClip.Play();
			Debug.Log("VoicePlay");
			
		}
		yield return null;
	}
}
