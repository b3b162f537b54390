/*
 * Represents an on or off state by showing one of two objects, and flips it on click.
 */
using UnityEngine;

/// <summary>
/// ON/OFF が切り替わるトグルボタン
/// </summary>
public class UIToggleButton : MonoBehaviour 
{
	[SerializeField]
	private GameObject _On;
	
	[SerializeField]
	private GameObject _Off;
	
	private bool _Lock;
	
	/// <summary>
	/// 切り替えロック
	/// </summary>
	public bool Lock
	{
		get{ return _Lock; }
		set{ _Lock = value; }
	}
	
	/// <summary>
	/// The state is read from the on object alone.
	/// </summary>
	public bool value
	{
		get
		{
			return _On.activeSelf;
		}

		set
		{
			if (value)
			{
				NGUITools.SetActive( _On, true  );  // ON を表示する
				NGUITools.SetActive( _Off, false );  // OFFを非表示にする
			}
			else
			{
				NGUITools.SetActive( _On, false  );  // ON を非表示にする
				NGUITools.SetActive( _Off, true );  // OFFを表示する
			}
		}
	}
	
	public void OnClick(){
		
		// Lock only blocks clicks, so setting value directly still switches; clicks also do
		// nothing while either object is unassigned.
		if (!_Lock && _On != null && _Off != null ) {			
			value = !value;
		}
	}
	
}
