/*
 * Base list element for the map-selection screen. Initialize sets the stage caption and clears the
 * wait label. It shows the item button only when an event and a raid are both selected and the
 * player holds a matching event item, and it sets six terrain icons from the main map's flags.
 * Subclasses set their own labels before calling Initialize, and they run the Update loop that
 * uses _Now and _TimeSpan. Lock and Unlock switch the start button's BoxCollider while briefly
 * deactivating its GameObject.
 */
using UnityEngine;

public class MapSelectListElement : MonoBehaviour
{
	[SerializeField]
	protected UILabel _StageCaption = null;
	[SerializeField]
	protected StageGraphButton _StageButton = null;
	[SerializeField]
	protected UILabel _WaitTime = null;
	[SerializeField]
	protected GameObject _GameStartButton = null;
	[SerializeField]
	protected GameObject _ItemButton = null;

	[SerializeField]
	protected SwitchUI _LandIcon_Plain = null;
	[SerializeField]
	protected SwitchUI _LandIcon_Wasteland = null;
	[SerializeField]
	protected SwitchUI _LandIcon_Desert = null;
	[SerializeField]
	protected SwitchUI _LandIcon_Water = null;
	[SerializeField]
	protected SwitchUI _LandIcon_Bush = null;
	[SerializeField]
	protected SwitchUI _LandIcon_Air = null;

	protected GameObject _Owner = null;
	/// <summary>
	/// _Now starts at -1, so the first Update in a subclass adds realtimeSinceStartup plus one to
	/// _TimeSpan. That is already at least one second, so the wait label is filled on the first
	/// frame.
	/// </summary>
	protected float _Now = -1.0f;

	/// <summary>
	/// Seconds accumulated since the last wait-label refresh; subclasses reset it to 0 after each
	/// refresh.
	/// </summary>
	protected float _TimeSpan;
	protected int _minimumStageCost;
	protected ActiveCostIndicator _Cost;

	public string WaitTime
	{
		get
		{
			return _WaitTime.text;
		}
	}

	/// <summary>
	/// Protected, so callers reach it through the subclass initializers. mstMainMap must be
	/// non-null because its mapType and flags are read without checks. _StageButton and each
	/// terrain icon are optional and are skipped when unassigned.
	/// </summary>
	protected void Initialize(MstStage.Param mstStage, MstMap.Param mstMainMap, GameObject owner,
		ActiveCostIndicator cost)
	{
		_Owner = owner;
		_Cost = cost;

		if (_StageButton != null)
		{
			_StageButton.ChangeButtonFace(true, mstMainMap.mapType);
		}
		_StageCaption.text = mstStage.name;
		_WaitTime.text = string.Empty;

		//ミッションアイテムのスイッチ 
		_ItemButton.SetActive(false);

		// Both ids must be positive. The event record is then looked up once, and the inventory is
		// scanned for an Event-type item whose param equals that event's id and whose amount is
		// positive. The first match shows the button and ends the scan.
		if (0 < MenuGameData.GetInstance().SelectEvent && 0 < MenuGameData.GetInstance().SelectRaid)
		{
			MstEvent.Param param = MstEvent.instance.Search(MenuGameData.GetInstance().SelectEvent);
			foreach (Itemlist items in Player.items)
			{
				MstItem.Param item_param = MstItem.instance.Search(items.mst_item_id);
                if (item_param != null && item_param.type == ItemType.Event && item_param.param == param.id && 0 < items.amount)
				{
					_ItemButton.SetActive(true);
					break;
				}
			}
		}




		//ステージの地形表示サイン

		//平地
		if(_LandIcon_Plain != null)
		{
			// Each icon is forced Off first, so its final state depends only on this map's flag;
			// only a flag greater than zero turns it On.
			_LandIcon_Plain.SwitchChange(SwitchUI.UITypeSwitch.Off);
            if (mstMainMap.plainFlag > 0)
			{
				_LandIcon_Plain.SwitchChange(SwitchUI.UITypeSwitch.On);
			}
		}
		
		//荒地
		if( _LandIcon_Wasteland != null)
		{
			_LandIcon_Wasteland.SwitchChange(SwitchUI.UITypeSwitch.Off);
            if (mstMainMap.wastelandFlag > 0)
			{
				_LandIcon_Wasteland.SwitchChange(SwitchUI.UITypeSwitch.On);
			}	
		}
		
		//砂漠
		if(_LandIcon_Desert != null)
		{
			_LandIcon_Desert.SwitchChange(SwitchUI.UITypeSwitch.Off);
            if (mstMainMap.desertFlag > 0)
			{
				_LandIcon_Desert.SwitchChange(SwitchUI.UITypeSwitch.On);
			}	
		}
		
		//海
		if(_LandIcon_Water != null)
		{
			_LandIcon_Water.SwitchChange(SwitchUI.UITypeSwitch.Off);
            if (mstMainMap.waterFlag > 0)
			{
				_LandIcon_Water.SwitchChange(SwitchUI.UITypeSwitch.On);
			}	
		}
		
		//草原
		if(_LandIcon_Bush != null)
		{
			_LandIcon_Bush.SwitchChange(SwitchUI.UITypeSwitch.Off);
            if (mstMainMap.bushFlag > 0)
			{
				_LandIcon_Bush.SwitchChange(SwitchUI.UITypeSwitch.On);
			}	
		}
		
		//空中
		if(_LandIcon_Air != null)
		{
			_LandIcon_Air.SwitchChange(SwitchUI.UITypeSwitch.Off);
            if (mstMainMap.airFlag > 0)
			{
				_LandIcon_Air.SwitchChange(SwitchUI.UITypeSwitch.On);
			}	
		}
	}

	public void Lock()
	{
		// Turning the object off and back on around the collider change makes its components
		// receive OnDisable and OnEnable; the collider alone decides whether clicks reach the
		// button.
		_GameStartButton.gameObject.SetActive(false);
		_GameStartButton.GetComponent<BoxCollider>().enabled = false;
		_GameStartButton.gameObject.SetActive(true);
	}

	public void Unlock()
	{
		_GameStartButton.gameObject.SetActive(false);
		_GameStartButton.GetComponent<BoxCollider>().enabled = true;
		_GameStartButton.gameObject.SetActive(true);
	}
}
