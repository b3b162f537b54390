/*
 * Drives the loading screen. LoadMap fades out and loads a map scene directly, from an asset
 * bundle or through Application.LoadLevel. LoadingScene switches to the "Loading" scene, and
 * Update then steps a phase machine: Start, LoadStart, Waiting, then LoadEnd or Finish. The object
 * survives scene changes through DontDestroyOnLoad and is reachable through the static
 * currentInstance and prevInstance. When tips are used, SettingTips picks a weighted random tip
 * and holds the phase machine until icon loading drains. While the tip is visible, the screen
 * waits in LoadEnd for Touch_EndLoading, sent by a tap or by the auto-tap switch. It can also show
 * a scrolling copy of a unit model and a helper panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LoadingController : MonoBehaviour
{
    [SerializeField]
	private GameObject ui;
	[SerializeField]
	private GameObject _TouchNavi;
	[SerializeField]
	private GameObject _LoadingNavi;

	[SerializeField]
	private GameObject _Tips;	//	Tipsのルート
	[SerializeField]
	private UILabel	_TipsLabel;	//	Tipsのテキスト
	[SerializeField]
	private bool	_TipsUse;	//	Tips表示に使用するかどうか
	[SerializeField]
	private bool	_TipsIconLoading;
	[SerializeField]
	private UnityEngine.Camera		_LCCamera;
	[SerializeField]
	private UIIcon	_Icon;		//	Tipsに表示されるアイコン

	[SerializeField]
	private string	_PrevSceneName;	//	このシーンの次に遷移する予定だったシーン名
	[SerializeField]
	private string	_NextSceneName;	//	このシーン終了後に遷移するシーン名
	[SerializeField]
	private ProgressGauge		_Progress;	//	プログレスゲージ
	
	[SerializeField]
	private GameObject	_ModelAnchor;
	
	[SerializeField]
	private GameObject	_HelperRoot;
	[SerializeField]
	private UILabel		_HelperName;
	[SerializeField]
	private UILabel		_HelperLabel;
	[SerializeField]
	private UILabel		_HelperMessage;
	[SerializeField]
	private GameObject	_HelperModelAnchor;
	
	/// <summary>
	/// Stage id passed to GetTipsData; SetTipsDesignationInfo sets it, and it defaults to 0.
	/// </summary>
	private int	_StageID_Keep = 0;	//	Stage決定した時固有のID保
	
	public static LoadingController currentInstance { get; private set; }
	/// <summary>
	/// Set when a load starts and cleared when this object destroys itself, in Finish or in
	/// DirectExit.
	/// </summary>
	public static LoadingController prevInstance { get; private set; }
	private GameObject m_Model = null;
	private GameObject m_HelperModel = null;

	void Awake()
	{
		currentInstance = this;
		ui.SetActive(false);

		TimeProxy.ResetStopWatch();
	}

	/// <summary>
	/// Kept so the asset-bundle callback OnLoadScene knows which scene to load.
	/// </summary>
	string loadingSceneName;
	/// <summary>
	/// The scene name zero-pads mapModel to five digits, so 12 becomes "Map00012". An unknown mapId
	/// returns before any fade starts.
	/// </summary>
	public void LoadMap(int mapId, bool tipsUse = false)
	{
		ProgressGauge.SProgressReset();
		ProgressGauge.SInitColony(2);
		ProgressGauge.SInitCell(1);

		DontDestroyOnLoad(gameObject);
		prevInstance = this;
		
		MstMap.Param mapParam = MstMap.instance.Search(mapId);
		if(mapParam == null)
			return;
		
		string sceneName = string.Format("Map{0:00000}", mapParam.mapModel);
		loadingSceneName = sceneName;

		// The UI is switched on and the load started only inside the fade-out callback, after the
		// screen has faded.
		SceneFade.instance.FadeOut(() =>{
			ui.SetActive(true);

			_Tips.SetActive(tipsUse);
			AutoTapInit( tipsUse);
			_TouchNavi.SetActive(false);

			if(!AssetBundleController.UseResources)
			{
				// The asset-bundle path reports progress to the gauge and then loads the level
				// asynchronously in OnLoadScene; the Resources path loads synchronously.
				AssetBundleController.instance.LoadAsset(sceneName, false, OnLoadScene, OnLoadMapProgress);
			}
			else
			{
				Application.LoadLevel(sceneName);
			}
		});
	}

	void OnLoadMapProgress(float p)
	{
		ProgressGauge.SCellSubProgress(p);
	}

	IEnumerator OnLoadScene(Object o)
	{
		AsyncOperation ao = Application.LoadLevelAsync(loadingSceneName);
		yield return ao;
	}

	/// <summary>
	/// With tips showing, it moves on from Waiting, or from None after LoadMap, to LoadEnd and then waits for a tap.
	/// Without tips it finishes at once.
	/// </summary>
	public void EndLoading()
	{
		if(_Tips.activeInHierarchy)
		{
			if (_Phase == _PhaseDef.Waiting || _Phase == _PhaseDef.None)
			{	_Phase = _PhaseDef.LoadEnd;	}
			else
				return;
		}
		else
		{
			_Phase = _PhaseDef.Finish;
		}
	}

	/// <summary>
	/// Builds a weighted table: each tip of _TipsCategory is added priority+1 times (i runs 0 to
	/// priority inclusive), so priority 2 gives 3 entries and priority 0 still gives 1. Integer
	/// Random.Range excludes its upper bound, so the index falls in 0 to Count-2; with one entry,
	/// Range(0,0) gives 0.
	/// </summary>
	public void TipsChage() {
		if(	MstLoadingTip.instance == null	) {  return;  }

		int _list_num = 0;
		Dictionary<int,MstLoadingTip.Param>	_tips_pri = new Dictionary<int,MstLoadingTip.Param>();
		foreach( var param in MstLoadingTip.instance.list)
		{
			if( _TipsCategory != param.category )
			{	continue;	}	//	表示したいカテゴリではない

			int _max = param.priority;
			for( int i=0; i<=_max; i++)
			{    _tips_pri.Add( _list_num++, param);    }
		}

		// No tip in the category hides the tips panel.
		if( _list_num == 0)
		{
			_Tips.SetActive( false);
			return;
		}

		int _list_last = _tips_pri.Count-1;
		int _idx = UnityEngine.Random.Range( 0, _list_last);

		if( IconManager.GetInstance() != null)
		{
			_Icon.IconData = IconManager.GetInstance().m_EmptyUnitIcon;
			string iconName = ResourceNames.ModelFull( _tips_pri[_idx].mstUnitId );

			if(iconName!=string.Empty)
			{
				IconManager.GetInstance().LoadFull(iconName,string.Empty,OnLoadIcon);
			}
		}

		_list_last = MstLoadingTip.instance.list.Count;
		_TipsLabel.text = _tips_pri[_idx].text;
		_tips_pri.Clear();
		_TipsIconLoading = true;
	}

	/// <summary>
	/// Unlinks the icon callback so an icon load that finishes later does not call into a destroyed
	/// object.
	/// </summary>
	void OnDestroy() {
		_Icon.IconDataRef = null;
		if( IconManager.GetInstance() )     {   IconManager.GetInstance().DelegateUnlink(OnLoadIcon);   }
	}
	void OnLoadIcon(IconDataRef icon)
	{
		// A null icon leaves the empty placeholder icon in place.
		if(icon != null)
		{
			_Icon.IconDataRef = icon;
		}
	}

	//	"Loading"シーンを経由して別シーンへ切り替える方法
	public void LoadingScene(string _prev_scene, string _next_scene, bool _use_tips = false)
	{
		// A call made while already in the "Loading" scene is logged and ignored.
		if( Application.loadedLevelName=="Loading" )
		{	Debug.LogError("Loadingに切り替わっています |prev="+_prev_scene+" |next="+_next_scene);	return;	}
		
		_PrevSceneName = _prev_scene;
		_NextSceneName = _next_scene;
		
		DontDestroyOnLoad(gameObject);
		prevInstance = this;
		
		_Tips.SetActive(false);
		_TipsUse = _use_tips;
		AutoTapInit( _use_tips);
		_TouchNavi.SetActive(false);
		
		//	"Loading" 既に表示されている画面から切り替えた時の動作を参考にself
		SceneFade.instance.ChangeScene("Loading");
		
		Debug.Log("LoadingScene:prev = "+ _prev_scene +" | next = "+ _next_scene);
		// Update picks up from here and waits for the scene change to "Loading" to finish.
		_Phase = _PhaseDef.Start;
	}

	/// <summary>
	/// The model anchor moves left at 0.5 units per second of unscaled time and wraps from -3 back
	/// to 3, so one pass takes 12 seconds, even with timeScale at 0.
	/// </summary>
	public void Update() {
		//	モデルアニメ
		if( m_Model != null)
		{
			Vector3	_position = _ModelAnchor.transform.localPosition;
			_position.x -= (1.00f/2.00f)*Time.unscaledDeltaTime;
			
			if(_position.x<-3.0f)
			{	_position.x = 3.0f;	}
			
			_ModelAnchor.transform.localPosition = _position;
		}
		
		// The phase machine stays paused while SettingTips is still preparing the tip.
		if( _IsSettingFinish_Tips == false)	return;

		UpdateScenePhase();
	}

	public void DirectExit() {
		Destroy( gameObject);
		prevInstance = null;
	}
	
	//	Tips指定内容にしたがってData検索
	private MstLoadingTip.Param GetTipsData(int _category, int _stageID)
	{	
		MstLoadingTip.Param _tips = null;
		
		if(	MstLoadingTip.instance == null	) {  return _tips;  }
		
		List<MstLoadingTip.Param> _item = new List<MstLoadingTip.Param>();		// 表示候補のデータ
		foreach( var param in MstLoadingTip.instance.list)
		{
			if( _TipsCategory != param.category )
			{	continue;	}	//	表示したいカテゴリではない

			if( param.priority <= 0)	//	0の時は管理用データなのでスキップ
			{	continue;	}
			
			//ステージＩＤの指定が合致しているならば、必ず表示する
			if( _stageID == param.stageId )
			{
				Debug.Log("ステージＩＤの指定が合致した情報があります：StageID="+ param.stageId +" |text="+ param.text);
				_tips = param;
			}
			else
			//	指定はあるが合致しないもの
			if( param.stageId > 0)
			{
				Debug.LogWarning("ステージＩＤの指定が合致しない情報があります：StageID="+ param.stageId +" |text="+ param.text);
				continue;	//	今回の検索対象ではないのでスキップ	
			}
			// Adds priority copies, so a priority-3 tip is three times as likely as a priority-1
			// tip.
			for( int i=0; i<param.priority; i++)
			{	_item.Add( param);	}
		}

		if(  _item.Count == 0
		) {
			return _tips;
		}
		if( _tips != null)
		{
			_item.Clear();
			return _tips;	//	ステージ指定に固有のTipsが見つかった
		}
		
		//	ランダム判定配列のうちどれを使用するか決定する
		int _list_last = _item.Count-1;
		// Same exclusive upper bound as in TipsChage: the index falls in 0 to Count-2.
		int _idx = UnityEngine.Random.Range(0, _list_last);
		
		//	NOTE	ランダム判定配列を使用して、ランダムしたTipsの情報を取得してくる
		_tips = _item[_idx];
		_item.Clear();
		return _tips;
	}
	
	//	非同期でTipsを設定する
	private System.Collections.IEnumerator SettingTips()
	{
		MstLoadingTip.Param _tips = _TipsUse ? GetTipsData(_TipsCategory,_StageID_Keep) : null;
		if(_tips != null)
		{
			//Tipsで使用する画像を用意する(今回はUnitIconを流用してる）
			if( IconManager.GetInstance() != null)
			{
				_Icon.IconData = IconManager.GetInstance().m_EmptyUnitIcon;
				string iconName = ResourceNames.ModelFull(_tips.mstUnitId);

				if(iconName!=string.Empty)
				{
					IconManager.GetInstance().LoadFull(iconName,string.Empty,OnLoadIcon);
				}
			}
			
			//	【不具合修正】アイコン表示されていない問題の為の
			//	一度待ってキューが終わるのを待たないと表示前にLoadingが終了。
			yield return new WaitForEndOfFrame();
			// Waits until IconManager has no queued loads, so the icon is in place before the
			// panel is shown.
			while(IconManager.GetInstance().QueueingCount>0)
			{
				yield return new WaitForEndOfFrame();
			}
			
			_Tips.SetActive(true);
			_TipsLabel.text = _tips.text;
			Debug.Log("Category="+_TipsCategory+" |StageID="+_StageID_Keep+" |TipsText="+_TipsLabel.text);
		}
		
		// Releases Update, which skips UpdateScenePhase until this flag is true.
		_IsSettingFinish_Tips = true;
		yield return 0;
	}


	//	Loadingがどのフェーズにいるか状態を更新
	private void UpdateScenePhase()
	{
		switch(_Phase)
		{
			//
			//	Loadingシーンに入ってきたのでフレームを破棄しないようにする。
			//

		case _PhaseDef.Start:
			string scene_name = Application.loadedLevelName;
			// Waits frame by frame until the "Loading" scene is actually loaded.
			if( scene_name == "Loading"
			) {
				//	NOTE	Loadingシーンに切り替わるのを待ってからShowModelする必要がある？
				_Phase = _PhaseDef.LoadStart;
				
				if(_TipsUse)
				{
					//	Tips表示を行う場合は必要な準備が
					_IsSettingFinish_Tips = false;
					// Started by name, and the flag is cleared first, so Update pauses until the
					// coroutine sets it again.
					StartCoroutine("SettingTips");
				}
				else
				{
					_IsSettingFinish_Tips = true;
				}
				
				ProgressGauge.SProgressReset();
				ProgressGauge.SInitColony(1);
			}
			break;

		case _PhaseDef.LoadStart:
			ui.SetActive(true);
			_TouchNavi.SetActive(false);
			SceneFade.instance.Set_WaitNextScene( false);
			//	"Loading"→_next_scene
			SceneFade.instance.ChangeScene(_NextSceneName);
			
			_Phase = _PhaseDef.Waiting;
			break;

		case _PhaseDef.Waiting:
			if( ! SceneFade.instance.Loading_isEnd() )
			{	OnLoadMapProgress(SceneFade.instance.Loading_progress());	return;	}	//	ロード中

			OnLoadMapProgress(1.00f);
			if(_Tips.activeInHierarchy)
			{	_Phase = _PhaseDef.LoadEnd;	}
			else
			{	_Phase = _PhaseDef.Finish;	}
			break;

		case _PhaseDef.LoadEnd:
			// Runs every frame until Touch_EndLoading moves the phase on. It swaps the loading
			// hint for the touch hint and enables NGUI input on the loading camera.
			OnLoadMapProgress(1.00f);
			_LoadingNavi.SetActive( false);
			_TouchNavi.SetActive(true);
			_LCCamera.GetComponent<UICamera>().enabled = true;
			break;

		case _PhaseDef.Finish:
			//	NOTE	追加したGOを破棄しないように設定したやつを戻す
			SceneFade.instance.StartSceneWithFadeIn();
			Destroy(gameObject);
			prevInstance = null;
			SceneFade.instance.GotoNextScene();
			break;
		}
	}
	
	//	Tipsの指定内容を更新するAPI
	public void SetTipsDesignationInfo(int _category, int _stageID = 0)
	{
		Debug.Log("SetTipsDesignationInfo():Category="+_category+" |StageID="+_stageID);
		_TipsCategory = _category;
		_StageID_Keep = _stageID;
	}
	
	public string GetPrevSceneName()
	{
		return _PrevSceneName;
	}
	
	public void Touch_EndLoading()
	{
		// Ignored outside LoadEnd, so an early tap or auto-tap cannot skip loading.
		if( _Phase== _PhaseDef.LoadEnd)
		{	_Phase = _PhaseDef.Finish;	}
	}




	/// <summary>
	/// Copies the unit, strips its colliders and puts it on the GUI layer under the model anchor.
	/// The anchor is reset to x=3 and turned -90 degrees, where Update starts scrolling it.
	/// Non-looping clips are clamped, and the run clip starts if it exists.
	/// </summary>
	public void InitModel( UnitControllerBase uc) {
		
		CloseModel();
		
		//モデルコピー
		var _model = ModelTool.CopyModel( uc.gameObject);
		
		//必要ないコンポーネントを削除
		var cols = _model.GetComponentsInChildren<Collider>();
		foreach(var col in cols) {
			GameObject.Destroy(col);
		}
		
		_ModelAnchor.transform.localPosition = new Vector3(3.0f,0f,0f);
		_ModelAnchor.transform.localRotation = Quaternion.Euler(0f,-90.0f,0f);
		
		
		NGUITools.SetLayer( _model, LayerSettings.GUI);
		_model.transform.parent        = _ModelAnchor.transform;
		_model.transform.localPosition = Vector3.zero;
		_model.transform.localRotation = Quaternion.identity;
		_model.transform.localScale    = Vector3.one;

		var anims = _model.GetComponentsInChildren<Animation>();
		foreach(var a in anims) {
			a.animatePhysics = false;
			foreach(AnimationState us in a) {
				if(us.wrapMode != WrapMode.Loop) us.wrapMode = WrapMode.ClampForever;
			}
			a.gameObject.AddComponent<RealTimeAnimation>();
			if(null != a.GetClip(Util.ClipName( uc.normalMotion.run))) a.CrossFade( Util.ClipName( uc.normalMotion.run), 0.0f);
		}
		
		//ヘルパーにキープしておく
		m_Model = _model;
	}
	

	public void CloseModel() {
		//削除
		if( m_Model != null)
		{
			GameObject.Destroy( m_Model);
			m_Model = null;
		}
	}
	
	
	
	public void InitHelper( EntryUnit eu) {
		
		
		_HelperRoot.SetActive( true);

		_HelperRoot.transform.localPosition = new Vector3( 1000.0f,0,0);
		// Slides the helper panel in from x=1000 to 0 over one second, ignoring time scale.
		var tp = TweenPosition.Begin( _HelperRoot, 1.0f, new Vector3( 0 , 0, 0));
		tp.ignoreTimeScale = true;
		
		
		//	HELPER

		_HelperName.text           = eu.friend.name;
		_HelperLabel.text          = eu.friend.comment;
	}
	
	

	
	/// <summary>
	/// Same copy steps as InitModel, but under the helper anchor with the idle clip and no anchor
	/// reset. It also fills in the friend's help words.
	/// </summary>
	public void LoadHelper( UnitControllerBase uc) {
		
		CloseHelper();
		
		//モデルコピー
		var _model = ModelTool.CopyModel( uc.gameObject);
		
		//必要ないコンポーネントを削除
		var cols = _model.GetComponentsInChildren<Collider>();
		foreach(var col in cols) {
			GameObject.Destroy(col);
		}

		NGUITools.SetLayer( _model, LayerSettings.GUI);
		_model.transform.parent        = _HelperModelAnchor.transform;
		_model.transform.localPosition = Vector3.zero;
		_model.transform.localRotation = Quaternion.identity;
		_model.transform.localScale    = Vector3.one;

		var anims = _model.GetComponentsInChildren<Animation>();
		foreach(var a in anims) {
			a.animatePhysics = false;
			foreach(AnimationState us in a) {
				if(us.wrapMode != WrapMode.Loop) us.wrapMode = WrapMode.ClampForever;
			}
			a.gameObject.AddComponent<RealTimeAnimation>();
			if(null != a.GetClip(Util.ClipName( uc.normalMotion.idle))) a.CrossFade( Util.ClipName( uc.normalMotion.idle), 0.0f);
		}
		
		
		m_HelperModel = _model;


		//	ヘルプワード
		_HelperMessage.text = uc.entryUnit.friend.help_words;
	}

	public void CloseHelper() {
		//削除
		if( m_HelperModel != null)
		{
			GameObject.Destroy( m_HelperModel);
			m_HelperModel = null;
		}
	}

    //	自動タップ処理を追加させる
	[SerializeField] private AutoTapSwitch _AutoTapSwitch;

	private void AutoTapInit( bool tapWait)
	{	//	通常はタップで先に進めるので...
		
		//	そもそも用意されていなければ課する
		if( _AutoTapSwitch == null)
		{	return;	}
		
		//	これは戦闘シーンか？
		if( StageLoader.gameInfo == null)
		{	return;	}
		
		//	自動オンになっているなら無条件でオン
		bool _automode = GameOptionManager.GetGameOption()._AutoTapUse;
		// Tells the switch which method names to call on this object: Touch_EndLoading for an auto
		// tap, OnClickAutoTap when the switch is toggled.
		_AutoTapSwitch.SetAutoTapInit( _automode, 2);  //  2 はタイトル用。1 はロード用。RhythmTapにも 2

		//	表示するかどうか
		bool _isView = _AutoTapSwitch.ConditionFor_IsView();
		_AutoTapSwitch.SetUI_IsView( _isView);
		
		//	自動オンオフ切り替え用のメソッドをもつクラスにメソッドを通知させる
		_AutoTapSwitch.SetAutoTapPlayMethod( this.gameObject,
		                               "Touch_EndLoading",
		                               "OnClickAutoTap" );
	}
	
	/// <summary>
	/// Saves the switch's current state to the game options, so the choice carries over to later
	/// loads.
	/// </summary>
	private void OnClickAutoTap()
	{
		bool _automode = _AutoTapSwitch.GetAutoTapUse();

		GameOptionManager.GetGameOption()._AutoTapUse = _automode;

		GameOptionManager.instance.SaveData();
	}

	#region 変数定義
	/// <summary>
	/// Listed in the order UpdateScenePhase steps through them; None is the state before any load
	/// starts.
	/// </summary>
	enum _PhaseDef
	{
		None ,
        Start,
		LoadStart,
        Waiting,
        LoadEnd,
        Finish,
    }
	
	//	Tipsの指定
	private int	_TipsCategory = -1;
	//	Tipsの表示に関する設定が終了したかどうか
	private bool _IsSettingFinish_Tips = true;
	//	Loadingシーンのフェーズ
	[SerializeField]
	private _PhaseDef _Phase = _PhaseDef.None;
	#endregion
	
	enum MODELANIMSTATE {
		WALK_RIGHT,
		WALK_LEFT,
	};
}
