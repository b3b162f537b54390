/*
 * Shows exactly one of two GameObjects according to a private On/Off state. Start hides both, and
 * each Update activates the matching target and hides the other, so SwitchChange takes effect on
 * the next frame. _NowType_ mirrors the private state every frame so it can be inspected.
 */
using UnityEngine;

public class SwitchUI : MonoBehaviour 
{
	public GameObject _OnTarget;
	public GameObject _OffTarget;

	public int _Index;
	public string _Memo;
	public UITypeSwitch _NowType_;

	/// <summary>
	/// 切り替えのタイプの列挙
	/// </summary>
	public enum UITypeSwitch
	{
		On,
		Off,
	}
	private UITypeSwitch _NowType = UITypeSwitch.Off;


	// Use this for initialization
	void Start () 
	{
		if (_OnTarget != null)
			_OnTarget.SetActive(false);

		if (_OffTarget != null)
			_OffTarget.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () 
	{
		_NowType_ = _NowType;
		switch(_NowType)
		{
			case UITypeSwitch.On:
			_OnTarget.SetActive(true);
			_OffTarget.SetActive(false);
			break;
			
			case UITypeSwitch.Off:
			_OnTarget.SetActive(false);
			_OffTarget.SetActive(true);
			break;
		}
	}

	/// <summary>
	/// 切り替え (SendMessageで使用)
	/// </summary>
	public void SwitchChange(UITypeSwitch useType)
	{
		_NowType = useType;
	}

	public void SwitchChange(bool value)
	{
		if(value)
			_NowType = UITypeSwitch.On;
		else
			_NowType = UITypeSwitch.Off;
	}

	public UITypeSwitch GetNowSwitch()
	{
		return _NowType;
	}
}
