/*
 * Shows one login bonus reward icon with a completion stamp. LoadIcon resets any earlier icon and
 * shows the empty unit icon until the load calls OnLoadIcon. It sets the stamp from the state:
 * hidden, shown, or, for the current day, scheduled to pop in half a second later. Update carries
 * that out by restarting the stamp's scale and alpha tweens.
 */
using UnityEngine;

public class LoginBonusIcon : MonoBehaviour {
	#region SerializeField
	[SerializeField] private UIIcon _Icon;
	[SerializeField] private UISpriteIndirect _CompleteStamp;
	#endregion SerializeField

	#region private member variable
	private LoginStampState _State;
	private bool _IsStampMotion;
	private float _StartTime;
	#endregion private member variable

	public void LoadIcon(RewardType typeID, int targetMstID, LoginStampState state)
	{
		// Clears the shown icon and unlinks the load callback, so a callback from an earlier
		// request is detached before a new one is registered.
		OnDestroy();

		_Icon.IconData = IconManager.GetInstance().m_EmptyUnitIcon;

		var name = ResourceNames.GetIcon(typeID, targetMstID);
		// An empty name means there is no icon resource, and the placeholder stays.
		if (name != string.Empty) {
			IconManager.GetInstance().LoadIcon(name, string.Empty, new IconData.OnLoadIcon(OnLoadIcon));
		}

		_State = state;

		// アイコンのスタンプ表示
		switch (_State) {
		// 未開封
		case LoginStampState.Unacquired:
			if (_CompleteStamp != null) {
				_CompleteStamp.gameObject.SetActive(false);
			}
			break;
		// 開封済み
		case LoginStampState.Acquired:
			if (_CompleteStamp != null) {
				_CompleteStamp.gameObject.SetActive(true);
			}
			break;
		// 獲得可能中
		case LoginStampState.Get:
		default:
			// スタンプは演出のタイミングで表示する
			if (_CompleteStamp != null) {
				_IsStampMotion = true;
				_StartTime = Time.time + 0.5f;
			}
			break;
		}
	}

	void Update()
	{
		// スタンプの演出を遅延表示
		if (_IsStampMotion && Time.time >= _StartTime) {
			// The stamp needs TweenScale and TweenAlpha components; both are rewound and enabled
			// so the animation plays from its start.
			_CompleteStamp.gameObject.SetActive(true);
			_CompleteStamp.GetComponent<TweenScale>().ResetToBeginning();
			_CompleteStamp.GetComponent<TweenScale>().enabled = true;
			_CompleteStamp.GetComponent<TweenAlpha>().ResetToBeginning();
			_CompleteStamp.GetComponent<TweenAlpha>().enabled = true;
			_IsStampMotion = false;
		}
	}

	private void OnDestroy()
	{
		_Icon.IconDataRef = null;
		IconManager.GetInstance().DelegateUnlink(new IconData.OnLoadIcon(OnLoadIcon));
	}

	private void OnLoadIcon(IconDataRef icon)
	{
		// A null result keeps the placeholder.
		if (icon != null) {
			_Icon.IconDataRef = icon;
		}
	}
}
