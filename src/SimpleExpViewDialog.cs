/*
 * Shows per-unit experience changes in a single, lazily created dialog that does not use
 * PopupDialogBase. The caller opens it, passes before and after ExpWork arrays, and then calls
 * SetContents. SetContents pairs entries by unitID, fills one content row per matched unit and
 * lets a UIGrid lay them out. The OK button can send a named message to a target and then destroys
 * the dialog; when a message was sent, the destroy waits until the end of the frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Per-unit snapshot of experience and level, matched between the before and after arrays by
/// unitID.
/// </summary>
public class ExpWork
{
	public long unitID;
	public int exp;
	public int level;

}

//経験値表示シンプルダイアログ
public class SimpleExpViewDialog : MonoBehaviour {

	private static GameObject _Instance = null;

	[SerializeField]
	GameObject m_Pivot;

	[SerializeField]
	UILabel		_TitleLabel;

	[SerializeField]
	GameObject	_ContentParent;

	[SerializeField]
	GameObject	_ContentPrefab;

	[SerializeField]
	ExpWork[] _Exp_Before;

	[SerializeField]
	ExpWork[] _Exp_After;

    //2014.11.30 オートタップ機能実装により、経験値獲得画面での表示動作を変更
    public GameObject _Elea_AutoTapOFF;

	//ウィンドウを閉じるときに呼び出すメソッドと、対象
	private GameObject	_TargetObject;
	private string		_ThreadName;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	private static string PrefabName = "Prefabs/SimpleExpViewDialog";
	//生成
	public static SimpleExpViewDialog CreateInstance(string prefabName)
	{
		_Instance = GameObject.Instantiate(Resources.Load(prefabName)) as GameObject;
		return _Instance.GetComponent<SimpleExpViewDialog>();
	}

	public static SimpleExpViewDialog instance{
		get{ return (_Instance == null) ? CreateInstance(PrefabName) : _Instance.GetComponent<SimpleExpViewDialog>(); }
	}


	private static void ReleaseInstance()
	{
		if(_Instance != null){
			GameObject.Destroy(_Instance);
			_Instance=null;
		}
	}

	public static GameObject IsInstance()
	{
		return	_Instance;
	}

	public void DeleteDialog()
	{
		//!!重要!!
		//コルーチンで削除しているため、存在を判定しているダイアログが消えるまで参照を残しております。
		_Instance = null;

		GameObject.Destroy(this.gameObject);
		
	}

	public void Open(string title)
	{
		// Starts the pivot 1000 units to the right and springs it back to the centre.
		m_Pivot.transform.localPosition = new Vector3(1000.0f, 0.0f, 0.0f);
		SpringPosition.Begin(m_Pivot, Vector3.zero, 20.0f);

		_TitleLabel.text = title;

		// Cleared on every Open, so SetCloseThread has to be called after Open for the close
		// message to be sent.
		_ThreadName = string.Empty;
	
		//2014.11.30 オートタップ機能実装により、経験値獲得画面での表示動作を変更
	
		_Elea_AutoTapOFF.SetActive(false);
		// The overlay is shown only when the switch exists and auto tap is on.
		if(AutoTapSwitch.Instance!=null){ //Instanceが生成済みならば
			if(AutoTapSwitch.Instance.GetAutoTapUse()){	//オートタップが有効
				_Elea_AutoTapOFF.SetActive(true);
			}
		}
		
	}

	public void SetWorkData(ExpWork[] before,ExpWork[] after)
	{
		_Exp_Before = before;
		_Exp_After = after;
	}

	public void SetCloseThread(GameObject target, string thread)
	{
		_TargetObject 	= target;
		_ThreadName		= thread;
	}

	/* 並び順序(遠征結果Entryと同じ)
	 * 強化/合成/ﾚﾍﾞﾙMAX(優先順位順
	 * ﾚﾍﾞﾙMAX/獲得経験値/次のﾚﾍﾞﾙまで
	 */

	public void SetContents()
	{
		if(_Exp_Before==null || _Exp_After==null){
			Debug.LogWarning("未設定の情報があります[SimpleExpViewDialog]");
			return;
		}

		int index =0;
		// Rows follow the order of the after array; an after entry with no matching before entry
		// gets no row.
		foreach(ExpWork workAfter in _Exp_After)
		{	//経験値が変化したユニットの数だけループ

			GameObject obj = Instantiate(_ContentPrefab);
			SimpleExpContent expContent = obj.GetComponent<SimpleExpContent>();

			if(expContent == null){
				Destroy(obj);
				// A prefab without SimpleExpContent stops the whole build, and Reposition is not
				// reached.
				return;
			}

			ExpWork workBefore = null;

			//ユニットIDから、処理前のデータを検索
			foreach(ExpWork find in _Exp_Before)
			{
				if(workAfter.unitID == find.unitID)
				{
					Debug.Log ("ユニット確認:ID="+find.unitID);
					workBefore = find;
					break;
				}
			}

			//処理前にデータが見つからなかった
			if(workBefore == null)continue;

			//データを設定する前に親を指定する
			obj.transform.parent = _ContentParent.transform;
			expContent.SetContentData(workBefore,workAfter);
			// Rows get y = 0, -1, -2 … as a provisional order before Reposition lets UIGrid place
			// them.
			expContent.transform.localPosition = new Vector3(0.0f,0-index,0.0f);

			++ index;
		}

		instance.Reposition();

	}

	public void Reposition()
	{
		if(_ContentParent.GetComponent<UIGrid>() != null)
			_ContentParent.GetComponent<UIGrid>().Reposition();
	}

	//閉じるボタン
	public void OnButton_OK()
	{	//閉じるときにメッセージを送りたい場合

		if(!string.IsNullOrEmpty(_ThreadName) && _TargetObject != null){
			// The destroy is put off to the end of the frame, so the dialog still exists for the
			// rest of the frame after the message.
			_TargetObject.SendMessage(_ThreadName,gameObject);
			StartCoroutine(DeleteCoroutine());
			return;
		}

		DeleteDialog();
	}

	IEnumerator DeleteCoroutine()
	{
		yield return new WaitForEndOfFrame();

		DeleteDialog();
		yield return null;
	}
}
