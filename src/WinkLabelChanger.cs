/*
 * Cycles a UILabel's text through _ChangeLabels, moving to the next entry after each blink cycle.
 * Enabling resets the label to the first entry and starts blinking; disabling stops it.
 */
using UnityEngine;

public class WinkLabelChanger : WinkController
{
	[SerializeField] private string[] _ChangeLabels;
	
	private int _Index = 0;
	
	void OnEnable(){
		
		
		_Index = 0;
		SetLabel(_Index);
		BeginWink();
	}
	
	void OnDisable(){
		StopWink();
	}
	
	private void SetLabel(int index){
		if (GetComponent<UILabel>() != null){
			GetComponent<UILabel>().text = _ChangeLabels[index];
		}
	}
	
	protected override void OnRegressionCallback ()
	{
		if (_ChangeLabels.Length > 0 && GetComponent<UILabel>() != null){
			// The index wraps to the start. With 3 labels, index 2 goes back to 0.
			_Index =(_Index + 1) >= _ChangeLabels.Length
					? 0 : _Index + 1;
									
			SetLabel(_Index);
		}
	}
}
