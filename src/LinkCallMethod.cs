using UnityEngine;
// ※スクリプトのロード順を先に指定しないといけない
// Edit>Project Settings>Script Execution Order

/// <summary>
/// LinkActionよりMethodを呼び出すだけのクラス
/// </summary>
public class LinkCallMethod : MonoBehaviour {
	[SerializeField]
	private GameObject _Owner;
	
	[SerializeField]
	private string _MethodName;

	[SerializeField]
	private string _OwnerMissingErrorMessage;
	
	// Use this for initialization
	private void Start () {
	}
	
	// Update is called once per frame
	private void Update () {
	
	}
	
	/// <summary>
	///  Method呼び出し
	/// </summary>
	public void CallMethod()
	{
		// Without an owner there is nothing to send to, so the configured error text is logged and
		// nothing is called.
		if (_Owner == null) {
			// パラメータにオーナーが設定されていない
			Debug.LogError ("LinkActionエラー:" + _OwnerMissingErrorMessage);
			return;
		}
		
		Debug.LogWarning ("CallMethod:" + _Owner.name + "." + _MethodName);
		// SendMessage looks the method up by name when called, so a renamed target method only
		// shows up at run time.
		_Owner.SendMessage (_MethodName);
	}

}
