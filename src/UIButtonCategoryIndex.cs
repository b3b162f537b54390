/*
 * Forwards a click to an owner object by sending the configured method name with this button's
 * index, so one handler can serve many buttons. Nothing is sent until Initialize sets an owner.
 */
using UnityEngine;

public class UIButtonCategoryIndex : MonoBehaviour {
  [SerializeField]
  protected int _Index;

  protected GameObject _Owner;

  [SerializeField]
  protected string _MethodName = "OnButtonClicked";

  public int Index { get { return _Index; } }
  public string MethodName { get { return _MethodName; } }

  public void Initialize(GameObject owner, string methodName, int index) {
    _Owner = owner;
    _Index = index;
    _MethodName = methodName;
  }

  public void OnButtonClicked() {
    if (_Owner != null) {
      _Owner.SendMessage(_MethodName, _Index);
    }
  }
}
