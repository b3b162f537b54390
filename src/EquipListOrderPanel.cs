/*
 * Builds the equipment list's sort and filter settings from three lists of toggle elements: filter
 * masks, sort keys and sort direction. GetMask ORs together every enabled mask, while GetSortType
 * and GetSortOrder each return the first enabled entry. Start and OnClearClicked write the default
 * toggle states. Update runs every frame and re-enables the last remembered entry of any list
 * whose counted selection has become empty. OpenPanel and ClosePanel fade the panel in and out,
 * and the object is deactivated only after the close fade ends.
 */
using UnityEngine;
using System.Collections.Generic;

public class EquipListOrderPanel : SortOrderPanel
{
	[SerializeField]
	private List<SortMaskEquipListElement> _MaskList;
	public List<SortMaskEquipListElement> MaskList { get { return _MaskList; } }

	[SerializeField]
	private List<SortTypeElement> _SortList;
	public List<SortTypeElement> SortList { get { return _SortList; } }

	[SerializeField]
	private List<SortOrderElement> _OrderList;
	public List<SortOrderElement> OrderList { get { return _OrderList; } }

	/// <summary>
	/// An element matches only when its Type equals the mask exactly, so a combined flag value
	/// matches only an element that has that same combined Type.
	/// </summary>
	public bool IsEnabled( SortMaskEquip mask )
	{
		foreach( var ele in _MaskList )
		{
			if( (ele.Type == mask) && ele.IsEnabled() )
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Enabled types are combined with bitwise OR, so two enabled elements give both flags
	/// together. When no element is enabled the result stays None.
	/// </summary>
	public SortMaskEquip GetMask()
	{
		SortMaskEquip mask = SortMaskEquip.None;
		foreach( var ele in _MaskList )
		{
			if( ele.IsEnabled() )
			{
				mask = mask | ele.Type;
			}
		}
		return mask;
	}

	/// <summary>
	/// If several elements are enabled, the first one in list order wins. An empty list or no
	/// enabled element gives None.
	/// </summary>
	public SortType GetSortType()
	{
		foreach( var ele in _SortList )
		{
			if( ele.IsEnabled() )
			{
				return ele.Type;
			}
		}
		return SortType.None;
	}

	public SortOrder GetSortOrder()
	{
		foreach( var ele in _OrderList )
		{
			if( ele.IsEnabled() )
			{
				return ele.Type;
			}
		}
		return SortOrder.None;
	}

	void Start()
	{
		// 装備・非装備・圧縮表示以外を選択
		foreach( var ele in _MaskList )
		{
			if( ele.Type == SortMaskEquip.Equip || ele.Type == SortMaskEquip.NonEquip || ele.Type == SortMaskEquip.CompressionView )
			{
				ele.SetEnabled( false );
			}
			else
			{
				ele.SetEnabled( true );
			}
		}

		// ID固定
		foreach( var ele in _SortList )
		{
			if( ele.Type == SortType.ID )
			{
				ele.SetEnabled( true );
			}
			else
			{
				ele.SetEnabled( false );
			}
		}

		// 昇順固定
		foreach( var ele in _OrderList )
		{
			if( ele.Type == SortOrder.Asc )
			{
				ele.SetEnabled( true );
			}
			else
			{
				ele.SetEnabled( false );
			}
		}
	}

	public override void OpenPanel( GameObject owner )
	{
		_Owner = owner;
		this.gameObject.SetActive( true );
		// The start value is set after Begin, so the fade always starts from fully transparent.
		var a = TweenAlpha.Begin( this.gameObject, 0.25f, 1f );
		a.from = 0.0f;
	}

	public override void ClosePanel()
	{
		var a = TweenAlpha.Begin( this.gameObject, 0.25f, 0f );
		a.from = 1.0f;
		a.eventReceiver = this.gameObject;
		// This method name is passed as a string, so renaming OnCloseAnimationEnd would leave the
		// panel active after it fades out.
		a.callWhenFinished = "OnCloseAnimationEnd";
	}
	void OnCloseAnimationEnd()
	{
		this.gameObject.SetActive( false );
	}

	public override void OnClearClicked()
	{
		Debug.Log( "OnClearClicked" );

		// マスク全部解除。
		foreach( var ele in _MaskList )
		{
			ele.Reset();
		}

		// ソート全部解除。
		foreach( var ele in _SortList )
		{
			ele.Reset();
		}

		// オーダー全部解除。
		foreach( var ele in _OrderList )
		{
			ele.Reset();
		}


		// ここから今必要な初期値設定。
		// 装備・非装備・圧縮表示以外を選択
		foreach( var ele in _MaskList )
		{
			if( ele.Type == SortMaskEquip.Equip || ele.Type == SortMaskEquip.NonEquip || ele.Type == SortMaskEquip.CompressionView )
			{
				ele.SetEnabled( false );
			}
			else
			{
				ele.SetEnabled( true );
			}
		}

		// デフォルトソートをレアリティにする。
		foreach( var ele in _SortList )
		{
			// Only Rarity is switched on here, and other sort elements keep the state that Reset
			// left them in.
			if( ele.Type == SortType.Rarity )
			{
				ele.SetEnabled( true );
			}
		}

		// 降順をデフォルトにする。
		foreach( var ele in _OrderList )
		{
			// Every order element is disabled first, so that Desc is the only one left enabled.
			ele.SetEnabled( false );
			if( ele.Type == SortOrder.Desc )
			{
				ele.SetEnabled( true );
			}
		}
	}
	
	public void Update()
	{
		this.MaskList_Update();
		this.SortTypeList_Update();
		this.SortOrderList_Update();
	}

	// マスクリストの更新
	public bool MaskList_Update()
	{
		foreach( var ele in _MaskList )
		{
			// Gun, NonEquip and CompressionView do not count as a selection. If only these are
			// enabled, the remembered type is switched back on.
			if( ele.Type == SortMaskEquip.Gun )
			{ continue; }
			if( ele.Type == SortMaskEquip.NonEquip || ele.Type == SortMaskEquip.CompressionView )
			{ continue; }
			if( ele.IsEnabled() )
			{
				_MaskType_LastSelect = ele.Type;
				return true;
			}
		}

		// 選択が無ければ、前回選択されたやつをtrueにする
		foreach( var ele in _MaskList )
		{
			if( ele.Type == _MaskType_LastSelect )
			{
				ele.SetEnabled( true );
				// The method returns false both after restoring a type and when no element has the
				// remembered type.
				return false;
			}
		}
		return false;
	}

	public bool SortTypeList_Update()
	{
		foreach( var ele in _SortList )
		{
			if( ele.IsEnabled() )
			{
				_SortType_LastSelect = ele.Type;
				return true;
			}
		}

		foreach( var ele in _SortList )
		{
			if( ele.Type == _SortType_LastSelect )
			{
				ele.SetEnabled( true );
				return false;
			}
		}
		return false;
	}

	public bool SortOrderList_Update()
	{
		foreach( var ele in _OrderList )
		{
			if( ele.IsEnabled() )
			{
				_OrderType_LastSelect = ele.Type;
				return true;
			}
		}

		foreach( var ele in _OrderList )
		{
			if( ele.Type == _OrderType_LastSelect )
			{
				ele.SetEnabled( true );
				return false;
			}
		}
		return false;
	}

	public void Compression_Use( bool _use )
	{
		foreach( var ele in _MaskList )
		{
			if( ele.Type == SortMaskEquip.CompressionView )
			{
				// This only shows or hides the element and does not change its enabled state, so
				// GetMask still counts it while it is hidden.
				ele.gameObject.SetActive( _use );
			}
		}
	}

	public void PossessionSort_Use( bool _use )
	{
		foreach( var ele in _SortList )
		{
			if( ele.Type == SortType.PossessionCount )
			{
				ele.gameObject.SetActive( _use );
			}
		}
	}

	public UIButton[] _ButtonList;
	/// <summary>
	/// These fields hold the enum's default value until an Update call records a selection.
	/// </summary>
	private SortMaskEquip _MaskType_LastSelect;
	private SortType _SortType_LastSelect;
	private SortOrder _OrderType_LastSelect;
}
