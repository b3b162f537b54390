using UnityEngine;

/// <summary>
/// Gacha element button.
/// </summary>
public class GachaElementButton : MonoBehaviour {

	/// <summary>
	/// Use num label.
	/// </summary>
	[SerializeField] private UILabel _UseNum;

	/// <summary>
	/// Name label
	/// </summary>
	[SerializeField] private UILabel _Name;


	/// <summary>
	/// Initialize with the specified gachaInfo.
	/// </summary>
	/// <param name="gachaInfo">Gacha info.</param>
	public void Initialize( Gachalist gachaInfo )
	{
		this._UseNum.text = this.GetPriceLabel( gachaInfo );
		this._Name.text = this.GetTitleLabel( gachaInfo );
	}
		
	/// <summary>
	/// Gets the title label.
	/// </summary>
	/// <returns>The title label.</returns>
	/// <param name="gachaInfo">Gacha info.</param>
	private string GetTitleLabel( Gachalist gachaInfo )
	{
		// チケットガチャだったら固定の表示
		if( gachaInfo.use_type == GachaUseItemType.TicketItem )
		{
			return "チケットでガチャる";
		}
		
		// One draw or fewer uses the single label; e.g. 10 gives "10連ガチャる".
		return gachaInfo.number_of_times <= 1 ? "ガチャる" : gachaInfo.number_of_times.ToString() + "連ガチャる";
	}

	/// <summary>
	/// Gets the price label.
	/// </summary>
	/// <returns>The price label.</returns>
	/// <param name="gachaInfo">Gacha info.</param>
	private string GetPriceLabel( Gachalist gachaInfo )
	{
		// Unknown use types get an empty price.
		if( gachaInfo.use_type == GachaUseItemType.Vel )
		{
			return gachaInfo.use_count.ToString() + " 魔石";
		}
		else if( gachaInfo.use_type == GachaUseItemType.TicketItem )
		{
			return "チケット" + gachaInfo.use_count.ToString() + "枚";
		}
		else if( gachaInfo.use_type == GachaUseItemType.Respect )
		{
			return gachaInfo.use_count.ToString() + "リスぺＰ";
		}
		
		return string.Empty;
	}
}
