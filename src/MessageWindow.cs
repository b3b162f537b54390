/*
 * Shows a plain text window with no buttons or fade by toggling its GameObject, through static
 * Open and Close that share one lazily created instance. Close deactivates and destroys that
 * instance, so the next Open instantiates Prefabs/SimpleMessageWindow again.
 */
using UnityEngine;

public class MessageWindow : MonoBehaviour
{
	[SerializeField] protected UILabel _MessageLabel;

	//--------------------------------------------
	// public 
	//--------------------------------------------
	
	/// 開く
	public void BeginOpen(string message)
	{
		_MessageLabel.text = message;
		gameObject.SetActive(true);
	}
	
	/// 閉じる
	public void BeginClose()
	{
		gameObject.SetActive(false);
	}

	//--------------------------------------------
	// static public 
	//--------------------------------------------
	
	static GameObject _Instance;
	/// インスタンス
	public static MessageWindow instance
	{
		get
		{ 
			return (_Instance != null)? _Instance.GetComponent<MessageWindow>(): CreateInstance("Prefabs/SimpleMessageWindow"); 
		}
	}

	/// 開く
	public static void Open(string message)
	{
		instance.BeginOpen(message);
	}

	/// 閉じる
	public static void Close()
	{
		// With no live instance, reading instance here first instantiates the prefab, which is
		// then destroyed.
		instance.BeginClose();
		ReleaseInstance();
	}

	/// インスタンスの解放
	static void ReleaseInstance()
	{
		if(_Instance != null) 
		{
			GameObject.Destroy(_Instance); 
			// Cleared at once, so a later access creates a new copy even before the destroyed one
			// is gone.
			_Instance = null;
		}
	}

	/// Prefabのリソースからインスタンス生成
	public static MessageWindow CreateInstance(string prefabName)
	{
		_Instance = GameObject.Instantiate(Resources.Load(prefabName)) as GameObject;
		return _Instance.GetComponent<MessageWindow>();
	}
}
