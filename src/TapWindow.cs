/*
 * A pop-up label window created from a prefab, with one tracked static instance that the instance
 * getter creates on demand. OpenWindow parents it, resets its scale and plays the scale tween.
 * CloseWindow only clears the open flag, and Update then destroys the object. SetLabelText sizes
 * the background to the label, and SetPosition offsets by half that size so the chosen edge sits
 * on the given point.
 */
using UnityEngine;

[System.Serializable]
public class TapWindow : MonoBehaviour
{
	public enum BasePosition
	{
		None,
		Center,
		Top,
		Under,
		Left,
		Right
	}
	public BasePosition m_BasePosition = BasePosition.Center;
	
	[SerializeField] private TweenScale 				m_TweenScale;
	private bool										m_IsOpen = false;
	
	[SerializeField] private UIPanel					m_Panel;
	[SerializeField] private UISprite 					m_BaseWindow;
	[SerializeField] private UILabel 					m_BaseLabel;
	
	static private GameObject 							_Instance;
	static string PrefabName = "Prefabs/TapWindow";
	private Camera m_TargetCamera;
	
	public UIPanel UIpanel
	{
		get { return m_Panel; }
	}

	public UISprite WindowSprite
	{
		get {return m_BaseWindow;}
	}
	public UILabel Label
	{
		get { return m_BaseLabel; }
	}

	void Start () 
	{
	}

	void Update () 
	{
		// Runs every frame, so a window not opened before its first Update, or with no
		// m_TweenScale, is destroyed at once; a tracked instance also frees the static slot.
		if( !m_IsOpen && _Instance == gameObject) ReleaseInstance();
		else if( !m_IsOpen) Destroy(gameObject);
	}	
	
	//インスタンス
	public static TapWindow CreateInstance(string prefabName) 
	{
		// Overwrites _Instance even if one exists; the earlier window is no longer tracked and
		// later destroys itself through the else branch.
		_Instance = Instantiate( (GameObject)Resources.Load(prefabName) );
		return _Instance.GetComponent<TapWindow>();
	}
	
	//静的インスタンス
	public static TapWindow instance 
	{
        get 
		{
            return null == _Instance ? CreateInstance(PrefabName) : _Instance.GetComponent<TapWindow>();
		}
	}
	
	//インスタンスの解放
	private static void ReleaseInstance()
	{
		if( null != _Instance ) 
        {
	    	Destroy(_Instance);
            _Instance = null;
	    }
	}
	public static GameObject IsInstance()
	{
		return _Instance;
	}	
	
	//開く
	public void OpenWindow(GameObject parent, float duration = 1.0f)
	{
		gameObject.transform.parent = parent.transform;
		gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
		
		if(null != m_TweenScale) 
		{
			m_TweenScale.duration = duration;
			m_TweenScale.enabled = true;
			m_TweenScale.gameObject.SetActive(true);
			m_TweenScale.PlayForward();
			// Only set when a tween exists.
			m_IsOpen = true;
		}			
	}
	
	//閉じる
	public void CloseWindow(bool fast = false)
	{
		// Destruction follows in the next Update.
		m_IsOpen = false;
	}

	public void SetPosition(Vector3 pos, BasePosition basepos = BasePosition.None)
	{
		gameObject.transform.position = pos;
		if(BasePosition.None != basepos)
		{
			m_BasePosition = basepos;
		}
		FixSpritePos();
	}

	public void SetLabelText(string text)
	{		
		m_BaseLabel.text = text;
		FixSpriteWidget();
	}

	public void FixSpriteWidget()
	{
		int nWidth = m_BaseLabel.width;
		int nHeight = m_BaseLabel.height;

		
		// Fixed padding: a 100x20 label gives a 132x34 background.
		nWidth += 32;
		nHeight += 14;

		m_BaseWindow.width = nWidth;
		m_BaseWindow.height = nHeight;
	}
	/// <summary>
	/// Uses the current background size, so SetLabelText must run before SetPosition. Example: Left
	/// with width 132 moves the centre right by 66, putting the point on the left edge.
	/// </summary>
	public void FixSpritePos()
	{
		Debug.Log("Basepos=" + m_BasePosition);
		Vector3 vPos = gameObject.transform.localPosition;
		switch (m_BasePosition)
		{
		case BasePosition.Center:
			break;

		case BasePosition.Left: 
			vPos.x += m_BaseWindow.width / 2f;
			break;

		case BasePosition.Right:
			vPos.x -= m_BaseWindow.width / 2f;
			break;

		case BasePosition.Top:
			vPos.y -= m_BaseWindow.height / 2f;
			break;

		case BasePosition.Under:
			vPos.y += m_BaseWindow.height / 2f;
			break;
	
		}
		gameObject.transform.localPosition = new Vector3(vPos.x, vPos.y, vPos.z);
	}
}
