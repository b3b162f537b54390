/*
 * Rates a party by the rarity of its members and shows the result as a numbered rank sprite.
 * SetRank decides whether to show the sprite, asks GetRank for a rank by counting units in three
 * rarity bands against the party size, and turns the rank's numeric value into a sprite name.
 */
using UnityEngine;

public class PartyRank : MonoBehaviour
{
	/// <summary>
	/// ランク.
	/// </summary>
	public enum Rank
	{
		SSS = 10,
		SS = 9,
		S = 8,
		AAA = 7,
		AA = 6,
		A = 5,
		B = 4,
		C = 3,
		D = 2,
		E = 1,
	};

	/// @cond

	[SerializeField] private UILabel _RankTitle;
	[SerializeField] private UISprite _RankSprite;

	private string GetSpriteName(int rankscore) {
		// The rank value is zero-padded to three digits, so Rank.SS (9) becomes ui_r009.
		return "ui_r"+ string.Format("{0:D3}",rankscore);
	}

	public Rank GetRank(Unit[] units)
	{
		int rarityCount8 = 0;	// ★8
		int rarityCount5 = 0;	// ★5
		int rarityCount3 = 0;	// ★3
		
		foreach(Unit unit in units) {
			MstUnit.Param param = MstUnit.instance.Search(unit.mst_id);
			if (param != null)
			{
				if (param.rarity >= 5)
					rarityCount8++;
				else if (param.rarity == 4)
					rarityCount5++;
				else if (param.rarity == 3)
					rarityCount3++;
			}
		}

		// Party size counts every array slot and half the party uses integer division: with 5
		// units, two top-band units (2 >= 5/2) give SS, while one gives S.
		int partyCount = units.Length;
		// ★8がパーティー人数分いる場合
		if (rarityCount8 >= partyCount)
		{
			return Rank.SSS;
		}

		// ★8がいる場合
		if (rarityCount8 > 0 && rarityCount8 >= partyCount/2)
		{
			return Rank.SS;
		}

		// ★8が1人以上いる場合
		if (rarityCount8 >= 1)
		{
			return Rank.S;
		}

		// ★5がパーティー人数分いる場合
		if (rarityCount5 >= partyCount)
		{
			return Rank.AAA;
		}
		
		// ★5がいる場合
		if (rarityCount5 > 0 && rarityCount5 >= partyCount/2)
		{
			return Rank.AA;
		}
		
		// ★5が1人以上いる場合
		if (rarityCount5 >= 1)
		{
			return Rank.A;
		}
		
		// ★3がパーティー人数分いる場合
		if (rarityCount3 >= partyCount)
		{
			return Rank.B;
		}
		
		// ★3がいる場合
		if (rarityCount3 > 0 && rarityCount3 >= partyCount/2)
		{
			return Rank.C;
		}
		
		// ★3が1人以上いる場合
		if (rarityCount3 >= 1)
		{
			return Rank.D;
		}
		
		return Rank.E;
	}

	/// @endcond

	public void SetRank(Unit[] units, bool isTeam)
	{
		// The rank is shown only when the first slot holds a unit with a positive master id; other
		// slots are not checked here.
		if(units.Length > 0 && units[0] != null && units[0].mst_id > 0) {
			Rank rank = this.GetRank(units);
			this._RankSprite.spriteName = this.GetSpriteName((int)rank);
			this._RankSprite.MakePixelPerfect();
			this._RankSprite.gameObject.SetActive(true);
		} else {
			this._RankSprite.gameObject.SetActive(false);
		}
		if(isTeam) {
			this._RankTitle.text = "パーティ\nRank";
		} else {
			this._RankTitle.text = "部隊\nRank";
		}
	}
}
