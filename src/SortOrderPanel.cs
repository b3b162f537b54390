/*
 * Base for sort windows: it keeps the owner that opened it and forwards button clicks to that
 * owner as named messages, and a missing receiver is not an error.
 */
using UnityEngine;

public abstract class SortOrderPanel : MonoBehaviour {
	protected GameObject _Owner;

	public abstract void OpenPanel(GameObject owner);
	public abstract void ClosePanel();

	public virtual void OnEnterClicked() {
		if (_Owner != null) {
			_Owner.SendMessage("OnEnterOrderPanel", this, SendMessageOptions.DontRequireReceiver);
		}
	}
	/// <summary>
	/// The panel closes itself after notifying the owner, whatever the owner does.
	/// </summary>
	public virtual void OnCloseClicked() {
		if (_Owner != null) {
			_Owner.SendMessage("OnCloseOrderPanel", this, SendMessageOptions.DontRequireReceiver);
		}

		ClosePanel();
	}
	public virtual void OnCompressionClicked() {
		if (_Owner != null) {
			_Owner.SendMessage("OnCompressionOrderPanel", this, SendMessageOptions.DontRequireReceiver);
		}
	}

	public abstract void OnClearClicked();
}
