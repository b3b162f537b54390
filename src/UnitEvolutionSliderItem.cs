/*
 * Lets a user pick a count between a minimum and maximum with a slider, and reports each change to
 * an owner GameObject by message.
 */
using UnityEngine;

public class UnitEvolutionSliderItem : CameraListViewContent
{
	[SerializeField]
	private UIIcon 		_Icon;
	[SerializeField]
	private UISlider 	_Slider;
	[SerializeField]
	private UILabel 	_Min;
	[SerializeField]
	private UILabel 	_Max;
	[SerializeField]
	private UILabel 	_Value;
	
	private GameObject	_Owner;
	private long		_ItemID;
	
	public UnitEvolutionSliderItem()
	{
	}
	
	public UISlider Slider
	{
		get{ return _Slider; }
	}
	
	public long ItemID
	{
		get{ return _ItemID; }
	}
	
	public override void SetContent (CameraListView owner, int index)
	{
		// Only logs the index; the row is set up through Initialize.
		print("SetContent : " + index);
	}

	public void Initialize(GameObject owner, long itemid, int min, int max)
	{
		_Owner = owner;
		_ItemID = itemid;
		_Min.text = min.ToString();
		_Max.text = max.ToString();
		// Steps cover each whole count from min to max: min 2 and max 5 give 4 steps, and value 0
		// shows 2.
		_Slider.numberOfSteps = max + 1 - min;
		_Slider.value = 0;
	}
	
	public int GetSliderStepCount()
	{
		return (int)(1 + (_Slider.value + 0.0001f) / _Slider.one);
	}
	
	public void OnSliderValueChange()
	{
		_Value.text = (GetSliderStepCount() - 1 + int.Parse(_Min.text)).ToString();
		if(_Owner != null)
			_Owner.SendMessage("OnSliderValueChange", this);
	}
	
	public void OnSliderDown()
	{
		_Slider.value -= _Slider.one;
	}
	
	public void OnSliderUp()
	{
		_Slider.value += _Slider.one;
	}
}
