/*
 * Plays the gacha result sequence as a state machine and reports taps back to an owner object.
 * Load prepares the capsules, the fairy model, and the flash and light prefabs, passing through
 * Initialize to Loading. Update moves on to FadeInWaiting once both the model callback and the
 * result window have loaded, then waits a fixed number of frames before FadeIn, whose tween calls
 * OnFadeInEnd to reach Idle. Taps step through Idle, Attack, Result and End, and Attack also ends
 * by itself when its animation stops. Release destroys what Load instantiated.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GachaResultEffectView : MonoBehaviour {

	public enum State {
		None,		
		Initialize,			//	読み込み開始
		Loading,		//	カプセルの読み込み
		FadeInWaiting,
		FadeIn,		//	フェードイン
		Idle,		//	カプセルoutアニメ
		Attack,		//	準備アニメ
		Result,		//	ゲチャ結果
		End			//	終了
	}
	
	[SerializeField] private GameObject _ModelRoot;
	[SerializeField] private GachaResultListView _ResultWindow;
	[SerializeField] private GachaSpeechController _FairyTalk;
	[SerializeField] private UIPanel _Filterboard;//黒い板
	[SerializeField] private GameObject _LoadingUI;
	[SerializeField] private GameObject _DialogRoot;
	[SerializeField] private GameObject _GachaRoot;
	[SerializeField] private AnimationClip _MonitorIdle;
	[SerializeField] private AnimationClip _MonitorAttack;
	[SerializeField] private Animation _GachaAnim;
	[SerializeField] private GameObject _BoxBall;
	[SerializeField] private List<GameObject> _CapsuleObjects;
	[SerializeField] private List<Material> _CapsuleMaterials;
	[SerializeField] private List<GameObject> _KanatokoObjects;
	[SerializeField] private List<Material> _KanatokoMaterials;
	[SerializeField] private GameObject _BgFlashRoot;
	[SerializeField] private GameObject _BgLightRoot;
	[SerializeField] private SEAudioClip _BallSpawnClip;
	[SerializeField] private GameObject _TapSprite;
	
	[SerializeField] private GameObject _BgFlashLowPrefab;
	[SerializeField] private GameObject _BgFlashMidPrefab;
	[SerializeField] private GameObject _BgFlashHighPrefab;
	[SerializeField] private GameObject _BgLightPrefab;
	

	/// <summary>
	/// Counted in Update calls: the counter starts at 0, and FadeIn begins once it exceeds 16,
	/// which is the eighteenth frame spent in FadeInWaiting.
	/// </summary>
	private int FADE_IN_WAIT_TIME = 16;
	
	private Animation _MonitorAnim;
	private GameObject _InstModel;//　（キャラ用）
	private GameObject _InstFlash;//　（光演出用）
	private GameObject _InstLight;//　 演出用ライト
	
	private Gachalist _Gachalist;
	private GameObject _Owner;
	private State _State = State.None;
	private bool _IsResourceLoaded = false;
	private int _WaitCount = 0;

	private List<GachaResultListItem> _ResultItems;

	public NextGachaButtonType NextButtonType {
		get {
			return _ResultWindow.NextButtonType;
		}
		set {
			_ResultWindow.NextButtonType = value;
		}
	}
	
	public void Load(List<GachaResultListItem> items, GameObject owner, int gachaCount, int maxUnitRare, EffectRarity capsuleRare, EffectRarity kanatokoRare, EffectRarity bgRare) {
		_ResultItems = items;
		_Owner = owner;
		// _ResultItems must already be set here, because entering Initialize passes them to the
		// result window's LoadResources.
		ChangeState(State.Initialize);

		_FairyTalk.Initalize(gachaCount,maxUnitRare);
		Avatar avatar = new Avatar ();
		avatar.Add (_FairyTalk.MstAvatarWholeID, 1, AvatarType.Whole);
		avatar.Add (_FairyTalk.MstAvatarHeadID, 1, AvatarType.Head);
		// OnLoadModel receives the created unit, and Loading cannot advance until it finds the
		// monitor Animation.
		UnitFactory.instance.CreateUnitForPreview(_FairyTalk.MstUnitID, Vector3.zero, Quaternion.identity, true, null, avatar, OnLoadModel);


		//ギャチャの数に合わせてアクティブ化
		for (int i=0 ; i<10 ; i++){
			if (_CapsuleObjects[i].GetComponent<MeshRenderer>()){
				_CapsuleObjects[i].GetComponent<MeshRenderer>().material = GetCapsuleMaterial(capsuleRare);
			}
			else{
				_CapsuleObjects[i].GetComponent<SkinnedMeshRenderer>().material = GetCapsuleMaterial(capsuleRare);
			}
			_KanatokoObjects[i].GetComponent<MeshRenderer>().material = GetKanatokoMaterial(kanatokoRare);
			bool isActive = i < gachaCount ? true:false;
			_CapsuleObjects[i].SetActive(isActive);
			_KanatokoObjects[i].SetActive(isActive);
		}

		_BoxBall.GetComponent<SkinnedMeshRenderer>().material = GetCapsuleMaterial(capsuleRare);

		//Objectの生成は作りが違うので分ける
		if (bgRare == EffectRarity.High){
			_InstFlash = Util.Instantiate(_BgFlashHighPrefab, _BgFlashRoot.transform);
		}
		else if (bgRare == EffectRarity.Mid){
			_InstFlash = Util.Instantiate(_BgFlashMidPrefab, _BgFlashRoot.transform);
		}
		else{
			_InstFlash = Util.Instantiate(_BgFlashLowPrefab, _BgFlashRoot.transform);
		}
		_InstFlash.gameObject.SetActive(true);

		// The light is switched on when Attack starts, and it may be destroyed when Result is
		// entered early.
		_InstLight = Util.Instantiate(_BgLightPrefab, _BgLightRoot.transform);

		ChangeState(State.Loading);
	}

	/// <summary>
	/// High rarity uses material 1; every other rarity shares material 0.
	/// </summary>
	private Material GetCapsuleMaterial(EffectRarity rarity){
		if (rarity == EffectRarity.High){
			return _CapsuleMaterials[1];
		}
		else{
			return _CapsuleMaterials[0];
		}
	}

	/// <summary>
	/// There are three materials by rarity: High uses 2, Mid uses 1, and anything else uses 0.
	/// </summary>
	private Material GetKanatokoMaterial(EffectRarity rarity){
		if (rarity == EffectRarity.High){
			return _KanatokoMaterials[2];
		}
		else if (rarity == EffectRarity.Mid){
			return _KanatokoMaterials[1];
		}
		else{
			return _KanatokoMaterials[0];
		}
	}
	
	public void SetGaugeParameter(float beforePer, float afterPer, bool gaugeOn) {
		_ResultWindow.BeforeGaugePercent = beforePer;
		_ResultWindow.AfterGaugePercent = afterPer;
		_ResultWindow.GaugeOn = gaugeOn;
	}
	
	public void SetGachaList(Gachalist gachalist) {
		_Gachalist = gachalist;
	}
	
	/// <summary>
	/// Also runs from OnDestroy. It resets the filter board to fully opaque and visible, so the
	/// next Load starts behind the black cover.
	/// </summary>
	public void Release() {
		_ResultWindow.Release();
		if(_InstModel != null) {
			Object.Destroy(_InstModel);
			_InstModel = null;
		}
		if(_InstFlash != null) {
			Object.Destroy(_InstFlash);
			_InstFlash = null;
		}
		if (_InstLight != null){
			Object.Destroy(_InstLight);
			_InstLight = null;
		}
		_Filterboard.alpha = 1f;
		_Filterboard.gameObject.SetActive(true);
		
		_LoadingUI.gameObject.SetActive(false);
	}
	
	public void FadeOut(GameObject go, string callWhenFinished) {

		print ("++++++++++ FadeOut");
		
		_Filterboard.alpha = 0;
		_Filterboard.gameObject.SetActive(true);
		
		_ResultWindow.Release();
		
		// Fades the board from alpha 0 toward 1.5 over 0.55 seconds, after which the tween calls
		// callWhenFinished on go.
		TweenAlpha ta = TweenAlpha.Begin (_Filterboard.gameObject, 0.55f, 1.5f);
		ta.eventReceiver = go;
		ta.callWhenFinished = callWhenFinished;
	}
	
	
	
	/// <summary>
	/// Runs the entry actions for the new state, then records it; End has no entry actions and only
	/// changes _State.
	/// </summary>
	private void ChangeState(State nextState) {
		
		if(nextState == State.Initialize) {
			_WaitCount = 0;
			_IsResourceLoaded = false;
			_Filterboard.alpha = 1f;
			_Filterboard.gameObject.SetActive(true);
			
			_LoadingUI.gameObject.SetActive(true);
			_GachaRoot.SetActive(false);
			_DialogRoot.SetActive(true);
			
			_ResultWindow.LoadResources(_ResultItems);
			
			_FairyTalk.gameObject.SetActive(false);
			
			gameObject.SetActive(true);
		}
		else if(nextState == State.Loading) {
			_GachaRoot.SetActive(true);
		}
		else if(nextState == State.FadeInWaiting) {
			_ResultWindow.gameObject.SetActive(false);
		}
		else if(nextState == State.FadeIn) {
			SoundManager.PlayBGM (SoundManager.BGM.Gacha_A);
			_GachaAnim["idle"].time = 0.0f;
			// _MonitorAnim is non-null here, since FadeIn is reached only after OnLoadModel has
			// found it and set _IsResourceLoaded.
			_MonitorAnim["monitor_idle"].time = 0.0f;
			_GachaAnim.Play("idle");
			_MonitorAnim.CrossFade ("monitor_idle");
			_Filterboard.alpha = 1f;
			
			// The board fades from 1 to 0 over 0.75 seconds after a 0.25 second delay, and
			// OnFadeInEnd then moves to Idle.
			TweenAlpha ta = TweenAlpha.Begin (_Filterboard.gameObject, 0.75f, 0);
			ta.delay = 0.25f;
			ta.eventReceiver = gameObject;
			ta.callWhenFinished = "OnFadeInEnd";
		}
		else if(nextState == State.Idle) {
			_Filterboard.gameObject.SetActive(false);
			_LoadingUI.gameObject.SetActive(false);
			_TapSprite.SetActive (true);
			_FairyTalk.Play(1);
		}
		else if(nextState == State.Attack) {
			SoundManager.PlayBGM (SoundManager.BGM.Gacha_B);
			_GachaAnim["attack"].time = 0.0f;
			_GachaAnim.Play("attack");
			_MonitorAnim["monitor_attack"].time = 0.0f;
			_MonitorAnim.CrossFade ("monitor_attack");
			_InstLight.SetActive(true);
			_TapSprite.SetActive (false);
			// Started by name so that entering Result can stop it with StopCoroutine using the
			// same name.
			StartCoroutine("OnAttackEntry");
		}
		else if(nextState == State.Result) {

			// Stopping it here means a tap within the first second of Attack skips the fairy's
			// second line and the ball spawn sound.
			StopCoroutine("OnAttackEntry");
			//Ballのライトが途中で切れていたので追加。原因不明。
			if (_InstLight!=null && _InstLight.GetComponent<ParticleSystem>().time <= _InstLight.GetComponent<ParticleSystem>().startDelay){
				Object.Destroy(_InstLight);
			}

			_Filterboard.gameObject.SetActive(false);
			// Jumps the attack clip to its end, so a tap-skipped animation shows its final pose.
			_GachaAnim["attack"].time = _GachaAnim["attack"].length;
			_ResultWindow.Begin(_Gachalist);
			_FairyTalk.Stop();
		}

		_State = nextState;
	}
	
	private IEnumerator OnAttackEntry() {
		yield return new WaitForSeconds(1.0f);

		_FairyTalk.Play(2);
		_BallSpawnClip.Play();
		
		print ("play1");
		
		yield return new WaitForSeconds(1.2f);
		
		print ("play2");
	}
	
	private void Start () {
		_ResultWindow.gameObject.SetActive(false);
		_FairyTalk.gameObject.SetActive(false);
	}
	
	private void OnDestroy() {
		Release();
	}
	
	private void OnFadeInEnd() {
		ChangeState(State.Idle);
	}
	
	/// <summary>
	/// Only the transitions that need polling live here; the others come from taps and the fade-in
	/// tween.
	/// </summary>
	private void Update() {
		
		if(_State == State.Loading && _IsResourceLoaded && _ResultWindow.IsResourceLoaded) {
			ChangeState(State.FadeInWaiting);
		}
		else if(_State == State.FadeInWaiting) {
			if(FADE_IN_WAIT_TIME < _WaitCount) {
				ChangeState(State.FadeIn);
			}
			_WaitCount++;
		}
		else if(_State == State.Attack) {
			if(!_GachaAnim.IsPlaying("attack")) {
				ChangeState(State.Result);
			}
		}
	}
	
	private void OnLoadModel(UnitController uc) {
		if(uc != null) {
			_InstModel = uc.gameObject;
			_InstModel.transform.parent = _ModelRoot.transform;
			_InstModel.transform.localPosition = Vector3.zero;
			_InstModel.transform.localScale = Vector3.one;
			_InstModel.transform.localRotation = Quaternion.identity;
			
			_MonitorAnim = _ModelRoot.GetComponentInChildren<Animation>();
			// Adds the monitor clips under the names that FadeIn and Attack play. If the unit is
			// null or has no Animation, _IsResourceLoaded stays false and Loading never advances.
			if(_MonitorAnim != null) {
				_MonitorAnim.AddClip(_MonitorIdle, "monitor_idle");
				_MonitorAnim.AddClip(_MonitorAttack, "monitor_attack");
				
				_IsResourceLoaded = true;
			} else {
				print ("Error!Error!Error!Error!Error!");
			}
		}
	}
	
	/// <summary>
	/// Goes straight to End from any state and reports End to the owner.
	/// </summary>
	public void OnTapSkip() {
		ChangeState(State.End);
		
		if(_Owner != null) {
			_Owner.SendMessage("OnTapScreen", _State, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	/// <summary>
	/// Each tap advances one step. In any other state the state is unchanged, but the owner is
	/// still told the current state.
	/// </summary>
	public void OnTapScreen() {
		if(_State == State.Idle) {
			ChangeState(State.Attack);
		}
		else if(_State == State.Attack) {
			ChangeState(State.Result);
		}
		else if(_State == State.Result) {
			ChangeState(State.End);
		}
		
		if(_Owner != null) {
			_Owner.SendMessage("OnTapScreen", _State, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public void OnBackPage() {
		if(_Owner != null) {
			_Owner.SendMessage("OnBackPage", _State, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public void OnTapOneMore() {
		print ("OnTapOneMore " + (_Owner != null ? _Owner.name : string.Empty));
		if(_Owner != null) {
			_Owner.SendMessage("OnTapOneMore", _State, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public void OnTapBonusGachaStart() {
		print("OnTapSpecialGachaStart ");
		if(_Owner != null){
			// The owner receives the message OnTapSpecialGachaStart, not this method's own name.
			_Owner.SendMessage("OnTapSpecialGachaStart", _State, SendMessageOptions.DontRequireReceiver);
		}
	}
	
}
