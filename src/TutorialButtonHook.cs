/*
 * Intercepts one click on a tutorial button. AttachEventDelegate picks a widget for the button and
 * inserts a one-shot delegate at the front of its onClick list, so OnClickHook runs before the
 * button's other handlers. On click it calls PopColliderState on the tutorial controller and can
 * mask the screen again. It then sends the stored message to the named target and removes this
 * component.
 */
using UnityEngine;

public class TutorialButtonHook : MonoBehaviour
{
	private UIWidget	m_Widget = null;
	private EventDelegate m_Event = null;
	private string		m_CallbackTarget = null;
	private string		m_CallbackMethod = null;
	private string		m_CallbackParam = null;
	private bool		m_ContinueDialog = false;

	public UIWidget Widget
	{
		get
		{
			return	m_Widget;
		}
	}

	void Update()
	{
		TutorialController.instance.UpdateInactiveCollider(this);
	}

	void OnClickHook()
	{
		TutorialController.instance.PopColliderState(this);
		if (m_ContinueDialog)
		{
			TutorialController.instance.ScreenMask();
		}
		
		if (m_CallbackTarget.CompareTo(string.Empty) != 0)
		{
			GameObject go = GameObject.Find(m_CallbackTarget);
			if (go != null)
			{
				go.SendMessage(m_CallbackMethod, m_CallbackParam, SendMessageOptions.DontRequireReceiver);
			}
			// Clearing the target keeps a later call from sending the message again.
			m_CallbackTarget = string.Empty;
		}
		
		Destroy(this);
	}
	
	public void AttachEventDelegate( UIButton btn, bool continueDialog, string callbackTarget, string callbackMethod, string callbackParam )
	{
		// The search falls back from a UISprite on the button, to child UISprites (active, then
		// inactive), then UISpriteIndirect, then any UIWidget; the first one found wins.
		m_Widget = btn.gameObject.GetComponent<UISprite>();
		if (m_Widget == null)
		{
			m_Widget = btn.gameObject.GetComponentInChildren<UISprite>();
		}
		if (m_Widget == null)
		{
			UISprite[] s = btn.gameObject.GetComponentsInChildren<UISprite>(true);
			if (s != null && 0 < s.Length)
			{
				m_Widget = s[0];
			}
		}
		if (m_Widget == null)
		{
			m_Widget = btn.gameObject.GetComponentInChildren<UISpriteIndirect>();
		}
		if (m_Widget == null)
		{
			UISpriteIndirect[] s = btn.gameObject.GetComponentsInChildren<UISpriteIndirect>(true);
			if (s != null && 0 < s.Length)
			{
				m_Widget = s[0];
			}
		}
		if (m_Widget == null)
		{
			m_Widget = btn.gameObject.GetComponentInChildren<UIWidget>();
		}
		if (m_Widget == null)
		{
			UIWidget[] s = btn.gameObject.GetComponentsInChildren<UIWidget>(true);
			if (s != null && 0 < s.Length)
			{
				m_Widget = s[0];
			}
		}
		
		m_ContinueDialog = continueDialog;
		m_CallbackTarget = callbackTarget;
		m_CallbackMethod = callbackMethod;
		m_CallbackParam = callbackParam;
		
		EventDelegate d = new EventDelegate();
		d.Set(this, "OnClickHook");
		d.oneShot = true;
		
		btn.onClick.Insert(0, d);
	}
}
