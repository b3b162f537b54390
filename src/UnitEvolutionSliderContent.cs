/*
 * Fills one row of a camera list view with an evolution material: its icon, a slider from zero to
 * the player's owned amount of that item, and the chosen amount. Each slider change updates the
 * amount label. It also sends OnSliderValueChange with this row to the list's message target.
 */
using UnityEngine;

public class UnitEvolutionSliderContent : CameraListViewContent
{
	[SerializeField]
	private UIIcon 					_Icon;
	[SerializeField]
	private UISlider 				_Slider;
	[SerializeField]
	private UILabel 				_Min;
	[SerializeField]
	private UILabel 				_Max;
	[SerializeField]
	private UILabel 				_Value;
	[SerializeField]
	private GameObject 				_Enabled;
	[SerializeField]
	private GameObject 				_Disabled;
	
	private CameraListView			_Owner;
	private int						_Index;
	public UnitEvolutionSliderContent ()
	{
	}
	
	public UISlider 				Slider
	{
		get{ return _Slider; }
	}
	
	public int 						Index
	{
		get{ return _Index; }
	}
	
	public override void SetContent (CameraListView owner, int index)
	{
		_Index = index;
		_Owner = owner;
		
		EvolutionMaterialListItem item = GetContentItem(index);
		
		int max_amount = 0;
		// The first matching inventory entry gives the maximum; without one it stays 0 and the row
		// shows its disabled object.
		foreach (Itemlist itemlist in Player.items) {
			if (itemlist.mst_item_id == item.MstItemID) {
				max_amount = itemlist.amount;
				break;
			}
		}
		
		print("item_amount : " + max_amount);
		
		_Min.text = "0";
		_Max.text = max_amount.ToString();
		// One step per whole count from 0 to the maximum, so owning 4 gives 5 steps; the stored
		// amount is placed as a multiple of one.
		_Slider.numberOfSteps = max_amount + 1;
		_Slider.value = _Slider.one * item.Amount;
		
		if(_Icon != null)
		{
			_Icon.IconData = IconManager.GetInstance().m_EmptyUnitIcon;
			_Icon.IconDataRef = null;
		}
		
		if(item.MstItemID > 0)
		{
			IconManager.GetInstance().LoadIcon(ResourceNames.ItemIcon(item.MstItemID), string.Empty, OnLoadIcon);
		}
		
		_Enabled.SetActive(max_amount > 0);
		_Disabled.SetActive(max_amount == 0);
		
		OnSliderValueChange();
	}

	public EvolutionMaterialListItem GetContentItem (int index)
	{
		// Returns null for an index past the list end, so SetContent needs an index within the
		// list.
		if (MenuGameData.GetInstance().EvolutionMaterialItems.Count <= index) 
		{
			return null;
		}
		
		return MenuGameData.GetInstance().EvolutionMaterialItems[index];
	}
	
	private void OnDestroy()
	{
		if(_Icon != null)
		{
			_Icon.IconDataRef = null;
		}
		if(IconManager.GetInstance() != null)
		{
			IconManager.GetInstance().DelegateUnlink(new IconData.OnLoadIcon(OnLoadIcon));
		}
	}
	
	private void OnLoadIcon(IconDataRef icon)
	{
		if(icon != null) 
		{
			icon.Data.SetFaceOnly(false);
			if(_Icon != null)
			{
				_Icon.IconDataRef = icon;
			}
		}
	}
	
	public int GetSliderStepCount()
	{
		// The small addition guards against float error before truncation; with one at 0.25 and
		// value 0.5 this gives 3, shown as 2 above the minimum.
		int c = (int)(1 + (_Slider.value + 0.0001f) / _Slider.one);
		
		if (c <= 0)
			return 0;
		else
			return c;
	}
	
	public void OnSliderValueChange()
	{
		int c = GetSliderStepCount();
		
		_Value.text = c != 0 ? (c - 1 + int.Parse(_Min.text)).ToString() : string.Empty;
		
		if(_Owner != null)
			_Owner.MessageTarget.SendMessage("OnSliderValueChange", this);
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
