/*
 * Holds the auto-equip settings a player picks in a popup (a reason value, a gender-limit flag and
 * whether only unequipped items are targeted) and hands them back to the caller. One dialog lives
 * at a time in the static s_instance, created from a Resources prefab on first access to instance
 * and destroyed when the closing fade ends. Open copies the caller's starting values into the
 * fields, button handlers change them, and Update repaints the reason buttons every frame from
 * _Reasonable. Other code reads the choices through the static getters, which fall back to
 * defaults once the dialog is gone.
 */
using UnityEngine;

// 自動装備画面.
public class AutoEquipSettingDialog : PopupDialogBase
{
	[SerializeField]
	private UILabel			_ReasonableLabel;		// 理由．
	[SerializeField]
	private UILabel			_GenderLabel;			// 性別制限．

	[SerializeField]
	private SwitchUI		_ButtonGenderLimit;		// 性別制限ボタン．
	[SerializeField]
	private GameObject[]	_ButtonReasonable;		// 理由ボタン達．

	[SerializeField]
	private UILabel			_ExplanationLabel;		// 説明文ラベル．

	[SerializeField]
	private SwitchUI		_ButtonEquipTarget;		// 対象装備ボタン．
	[SerializeField]
	private AutoBallooon	_Ballooon;				// 未装備の装備品の時に吹き出しを表示するため．


	private UnitEquipmentManager.AutoEquipParam	 _Reasonable;				// 自動装備の理由．

	private bool								 _GenderLimit			 = true;// 男女制限付きか．
	private GameObject							 _ResTargetGameObject;		// 戻りゲームオブジェクト．
	private static GameObject                    s_instance	= null;			// 自身のインスタンス.
	private	bool								 _EquipTargetNoEquipOnly = true;// 未装備の装備品のみを対象とするか.


	private static string PrefabName = "Prefabs/AutoEquipSettingDialog";

	//
	// 初期化.
	//
	private void Start()
	{
		// 性別制限ボタンを設定.
		_ButtonGenderLimit.SwitchChange( _GenderLimit );

		// 対象装備ボタンを設定.
		_ButtonEquipTarget.SwitchChange( _EquipTargetNoEquipOnly );
	}

	//
	// 更新.
	//
	private void Update()
	{
		// 自動装備のそれぞれの理由ボタンを更新する.
		foreach( GameObject obj in _ButtonReasonable )
		{
			// Each reason button's SwitchUI._Index is cast to AutoEquipParam, so a button's index
			// must equal the enum value of the reason it stands for; buttons whose index matches
			// are lit and all others are switched off.
			if( (UnitEquipmentManager.AutoEquipParam)obj.GetComponent<SwitchUI>()._Index == _Reasonable )
				obj.GetComponent<SwitchUI>().SwitchChange( true  );	// ON.
			else
				obj.GetComponent<SwitchUI>().SwitchChange( false );	// OFF.
		}
	}

	//
	// フェードアウト終了時の処理.
	//
	protected override void OnEndFadeOut()
	{
		// The base fade-out handling runs first; after that the whole dialog GameObject is
		// destroyed and s_instance cleared, so IsOpend and the getters report their defaults from
		// then on.
		base.OnEndFadeOut();

		ReleaseInstance();
	}

	//
	// インスタンス作成.
	//
	public static AutoEquipSettingDialog CreateInstance( string prefabName )
	{
		// The instantiated prefab root is stored as the shared instance; the
		// AutoEquipSettingDialog component must sit on that root for GetComponent to find it.
		s_instance = (GameObject)GameObject.Instantiate( Resources.Load( prefabName ) );

		return s_instance.GetComponent<AutoEquipSettingDialog>();
	}

	//
	// シングルトン.
	//
	static public AutoEquipSettingDialog instance
	{
		get
		{
			// Creation is lazy, so merely reading instance brings the prefab into the scene.
			if( s_instance == null ) CreateInstance( PrefabName );

			return s_instance.GetComponent<AutoEquipSettingDialog>();
		}
	}

	//
	// インスタンス破棄.
	//
	private static void ReleaseInstance()
	{
		if( s_instance != null )
		{
			// Destroy takes effect later in the frame, but clearing s_instance at once lets the
			// next access create a fresh dialog.
			GameObject.Destroy( s_instance );

			s_instance = null;
		}
	}

	//
	// 自動装備画面が開かれているか.
	//
	public static bool IsOpend()
	{
		// インスタンスがあるかで判定してみる.
		if( s_instance == null )	return false;

		return true;
	}

	//
	// 男女制限付きか.
	//
	public static bool GetGenderLimit()
	{
		// インスタンスがない場合.
		if( s_instance == null )	return false;

		// The null check runs before instance is touched, so asking for the flag never creates the
		// dialog; with no dialog the answer is false.
		return instance._GenderLimit;
	}

	//
	// 理由を取得.
	//
	public static UnitEquipmentManager.AutoEquipParam GetReasonable()
	{
		// インスタンスがない場合.
		if( s_instance == null )	return UnitEquipmentManager.AutoEquipParam.None;

		// Without a dialog this is None, the same value the None button sets.
		return instance._Reasonable;
	}

	//
	// 未装備のみが対象か.
	//
	public static bool GetEquipTargetNoEquipOnly()
	{
		// インスタンスがない場合.
		if( s_instance == null )	return true;

		// Without a dialog this is true, matching the field's initial value.
		return instance._EquipTargetNoEquipOnly;
	}


	//
	// ダイアログ開く.
	//
	public void Open( UnitEquipmentManager.AutoEquipParam _reasonable,	// 自動装備の理由.
					  bool _genderLimit,								// 性別制限付きか.
					  bool _equipTargetNoEquipOnly,						// 未装備の装備品のみを対象とするか.
					  GameObject resTargetObject  = null,				// 渡されたものに帰って来るよう.
					  string _explanation         = "" )				// 説明文.
	{
		// 戻りゲームオブジェクトを保存.
		_ResTargetGameObject = resTargetObject;

		// 性別制限.
		_GenderLimit = _genderLimit;

		// 自動装備の理由.
		_Reasonable  = _reasonable;

		// 説明文.
		_ExplanationLabel.text = _explanation;

		// 対象装備.
		_EquipTargetNoEquipOnly = _equipTargetNoEquipOnly;

		// Only state is stored here; the two switches are not repainted by Open, only by Start and
		// the toggle handlers, while the reason buttons follow _Reasonable through Update.
		base.BeginOpen();
	}

	//
	// ダイアログの閉じるボタン.
	//
	public void Close()
	{
		base.BeginClose();
	}

	//
	// OKボタン.
	//
	public void ButtonOK()
	{
		//
		// 自動装備を行うゲームオブジェクトの「AutoEquipOK」コールバック関数を呼ぶ.
		//
		if( _ResTargetGameObject != null )
			_ResTargetGameObject.SendMessage( "AutoEquipOK", gameObject, SendMessageOptions.DontRequireReceiver );

		// The callback is sent before closing so the receiver can still read the settings through
		// the static getters; DontRequireReceiver means a target without AutoEquipOK is skipped
		// without error.
		base.BeginClose();
	}

	//
	// 性別制限がボタン.
	//
	public void OnButtonGenderLimit()
	{
		// 制限をするかどうかを変更する.
		_GenderLimit = !( _GenderLimit );

		// ボタンの画像を設定.
		_ButtonGenderLimit.SwitchChange( _GenderLimit );
	}

	//
	// 未装備の装備品のみを対象とするがボタン.
	//
	public void OnButtonEquipTargetNoEquipOnly()
	{
		// 未装備の装備品のみを対象とするかどうかを変更する.
		_EquipTargetNoEquipOnly = !( _EquipTargetNoEquipOnly );

		// ボタンの画像を設定.
		_ButtonEquipTarget.SwitchChange( _EquipTargetNoEquipOnly );

		// 吹き出しを表示する.
		string balloonMessage = "未装備の装備品を\n対象に選択されます。";
		// The text is chosen after the toggle, so it describes the new state: true gives the
		// unequipped-only text, false the text for all items including equipped ones.
		if( !_EquipTargetNoEquipOnly ) balloonMessage = "装備中も含めた\n全装備から\n選択されます。";
		_Ballooon.Init( balloonMessage );
	}

	//
	// 初期化ボタン.
	//
	public void OnButton_None()
	{
		// Each reason handler only sets _Reasonable; the lit button changes on the next Update.
		_Reasonable = UnitEquipmentManager.AutoEquipParam.None;
	}

	//
	// 平地用ボタン.
	//
	public void OnButton_Plain()
	{
		_Reasonable = UnitEquipmentManager.AutoEquipParam.Plain;
	}

	//
	// 荒地用ボタン.
	//
	public void OnButton_WateLand()
	{
		_Reasonable = UnitEquipmentManager.AutoEquipParam.WasteLand;
	}

	//
	// 砂漠用ボタン.
	//
	public void OnButton_Desert()
	{
		_Reasonable = UnitEquipmentManager.AutoEquipParam.Desert;
	}

	//
	// 水中用ボタン.
	//
	public void OnButton_Water()
	{
		_Reasonable = UnitEquipmentManager.AutoEquipParam.Water;
	}

	//
	// 樹海用ボタン.
	//
	public void OnButton_Bush()
	{
		_Reasonable = UnitEquipmentManager.AutoEquipParam.Bush;
	}

	//
	// 空中用ボタン.
	//
	public void OnButton_Air()
	{
		_Reasonable = UnitEquipmentManager.AutoEquipParam.Air;
	}

	//
	// 全未装備ボタン.
	//
	public void OnButton_NoEquip()
	{
		_Reasonable = UnitEquipmentManager.AutoEquipParam.NoEquip;
	}

	//
	// 優先ユニットボタン.
	//
	public void OnButton_Designation()
	{
		// The designation button maps to Fit.
		_Reasonable = UnitEquipmentManager.AutoEquipParam.Fit;
	}

	//
	// 最強ボタン.
	//
	public void OnButton_Strongest()
	{
		_Reasonable = UnitEquipmentManager.AutoEquipParam.Strongest;
	}
}
