using UnityEngine;

/// <summary>
/// Gacha element point label.
/// </summary>
public class GachaElementPointLabel : MonoBehaviour {

	/// <summary>
	/// Point title label.
	/// </summary>
	[SerializeField] private UILabel _PointTitle;

	/// <summary>
	/// Point value label.
	/// </summary>
	[SerializeField] private UILabel _PointVal;


	/// <summary>
	/// Initialize with the specified gachaInfo.
	/// </summary>
	/// <param name="gachaInfo">Gacha info.</param>
	public void Initialize( Gachalist gachaInfo )
	{
		// The balance line is hidden for Vel draws and shown for Respect and ticket draws; other
		// types leave visibility as it was.
		if( gachaInfo.use_type == GachaUseItemType.Vel )
		{
			this.gameObject.SetActive( false );
		}
		else if( gachaInfo.use_type == GachaUseItemType.Respect )
		{
			this.gameObject.SetActive( true );
			this._PointTitle.text = "所持リスぺＰ";
            this._PointVal.text = Player.user.respect_point.ToString() + " ポイント";
		}
		else if( gachaInfo.use_type == GachaUseItemType.TicketItem )
		{
			this.gameObject.SetActive( true );

			Debug.Log( "gachaInfo.use_item_id : " + gachaInfo.use_item_id );

			this._PointTitle.text = "所持チケット";
			// Shows 0 tickets when the player holds no matching item.
			this._PointVal.text = "0 枚";

			// Only the first entry with the matching item id is counted.
			foreach( Itemlist item in Player.items )
			{
				if( item.mst_item_id == gachaInfo.use_item_id )
				{
					this._PointVal.text = item.amount.ToString() + " 枚";
					break;
				}
			}
		}
	}
}
