/*===============================================
　UIAnchorCancell.cs
　ダイアログにアレンジメントを解除
===============================================*/
using UnityEngine;

public class UIAnchorCancel : MonoBehaviour {
	private UIAnchor				m_UIAnchor;		// UIAnchorの参照です
	public bool						m_XCancel;		// true=X軸を解除
	public bool						m_YCancel;		// true=Y軸を解除
	
	// Use this for initialization
	void Start () {
		// アンカー判定
		if(gameObject.transform.parent != null){
			m_UIAnchor = gameObject.transform.parent.gameObject.GetComponent<UIAnchor>();
		}
	}
	
	void Cancel(){
		Vector3		myPosition = transform.localPosition;				// 自分のポジション
		// Negated parent offset, so with unscaled parents the cancelled axis lands at zero in the
		// anchor's parent space.
		Vector3		oyaPosition = - m_UIAnchor.gameObject.transform.localPosition;		// 親になるアンカーポジション
		
		// X軸の解除
		if(m_XCancel == true){
			// X軸の解除
			myPosition.x = oyaPosition.x;
		}
		// Y軸の解除
		if(m_YCancel == true){
			// Y軸の解除
			myPosition.y = oyaPosition.y;
		}
		// ポジションを反映
		transform.localPosition = myPosition;
	}

	// Update is called once per frame
	void Update () {
		// Keeps undoing the anchor every frame while it runs; once the anchor is disabled, one
		// last Cancel fixes the position and this component stops.
		if(m_UIAnchor == null){
			enabled = false;
		}else if(m_UIAnchor.enabled){
			Cancel();
		}else{
			Cancel();
			enabled = false;
		}
	}
}
