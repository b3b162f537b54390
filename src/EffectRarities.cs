/*
 * Turns a gacha result list into three effect tiers, Ball, Kanatoko and Bg, plus the highest
 * rarity drawn. Calc first scans the items for the top rarity. It then picks a band by that rarity
 * and rolls each element through CalcRarity, which returns the band's upper tier with the given
 * chance. The getters only expose stored results, so Calc must run before they are read.
 */
using System.Collections.Generic;
using UnityEngine;

public class EffectRarities
{
	private EffectRarity _Ball = EffectRarity.Low;
	private EffectRarity _Kanatoko = EffectRarity.Low;
	private EffectRarity _Bg = EffectRarity.Low;
	private int _MaxRarity = 1;
	private int _MaxUnitRarity = 1;

	// デバッグ用
	public int DebugRand = -1 ;


	public EffectRarity Ball { get { return this._Ball; } }
	public EffectRarity Kanatoko { get { return this._Kanatoko; } }
	public EffectRarity Bg { get { return this._Bg; } }
	public int MaxRarity { get { return this._MaxRarity; } }
	public int MaxUnitRarity { get { return this._MaxUnitRarity; } }


	private EffectRarity CalcRarity( int percent, EffectRarity min, EffectRarity max )
	{
		// Integer Random.Range excludes its upper bound, so the roll is 1 to 99. A percent of 100
		// therefore always gives max, and 80 gives max on rolls 1 to 80.
		var random = Random.Range( 1, 100 );
		// A positive DebugRand replaces the roll; for example, DebugRand 95 with percent 90 yields
		// min.
		random = DebugRand <= 0 ? random : DebugRand;
		return random > percent ? min : max;
	}

	/// <summary>
	/// Calc the specified items.
	/// </summary>
	/// <param name="items">Items.</param>
	public void Calc( List< GachaResultListItem > items ) 
	{
		// Rarities below 1 never lower this start value, so a list with only skipped items leaves
		// MaxRarity at 1 and every tier Low.
		this._MaxRarity = 1;

		foreach( GachaResultListItem item in items )
		{
			var rarity = item.GetRarity();

			Debug.Log( "item : " + item.PickUpID + " / rarity : " + item.GetRarity() + "/" + item.GetName() + " / gacha type=" + item.GachaType + " / reward type=" + item.ItemType );

			// Bonus items do not count toward either maximum, and neither do gauge results when
			// the list holds more than one item.
			if( item.IsBonusItem )
			{
				continue;
			}

			// nextがあるなら帰る
			if( items.Count > 1 && item.GachaType == GachaResultType.Gauge )
			{
				continue;
			}

			this._MaxRarity = rarity <= this._MaxRarity ? this._MaxRarity : rarity;

			if( item.ItemType == RewardType.Unit )
			{
				this._MaxUnitRarity = rarity <= this._MaxUnitRarity ? this._MaxUnitRarity : rarity;
			}
		}

		{
			// With 6 or more, all three are High. With 5, Bg is High on rolls up to 80 and Ball up
			// to 90. With 4, the limits are 40 and 60. With 3, the same 80/90 split chooses
			// between Low and Mid. Kanatoko always takes its band's upper tier because its percent
			// is 100.
			if( this.MaxRarity >= 6 )
			{
				this._Bg = this.CalcRarity( 100, EffectRarity.Mid, EffectRarity.High );
				this._Ball = this.CalcRarity( 100, EffectRarity.Mid, EffectRarity.High );
				this._Kanatoko = this.CalcRarity( 100, EffectRarity.Mid, EffectRarity.High );
			}
			else if( this.MaxRarity >= 5 )
			{
				this._Bg = this.CalcRarity( 80, EffectRarity.Mid, EffectRarity.High );
				this._Ball = this.CalcRarity( 90, EffectRarity.Mid, EffectRarity.High );
				this._Kanatoko = this.CalcRarity( 100, EffectRarity.Mid, EffectRarity.High );
			}
			else if( this.MaxRarity >= 4 )
			{
				this._Bg = this.CalcRarity( 40, EffectRarity.Mid, EffectRarity.High );
				this._Ball = this.CalcRarity( 60, EffectRarity.Mid, EffectRarity.High );
				this._Kanatoko = this.CalcRarity( 100, EffectRarity.Mid, EffectRarity.High );
			}
			else if( this.MaxRarity >= 3 )
			{
				this._Bg = this.CalcRarity( 80, EffectRarity.Low, EffectRarity.Mid );
				this._Ball = this.CalcRarity( 90, EffectRarity.Low, EffectRarity.Mid );
				this._Kanatoko = this.CalcRarity( 100, EffectRarity.Low, EffectRarity.Mid );
			}
			else
			{
				this._Bg = EffectRarity.Low;
				this._Ball = EffectRarity.Low;
				this._Kanatoko = EffectRarity.Low;
			}

			Debug.Log( "*****rand:" + this.DebugRand + "/ maxRarity:" + this._MaxRarity 
					+ "/ bg:" + this._Bg + "/ ball:" + this._Ball
					+ "/ kanatoko:" + this._Kanatoko) ;

			Debug.Log( "*****MaxRarity : " + this._MaxRarity + " MaxUnitRarity : " + this._MaxUnitRarity );
		}
	}
}
