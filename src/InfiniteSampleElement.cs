/*
 * Fills a sample scroll row from a party number, with labels echoing its values.
 */
using System;
using UnityEngine;

public class InfiniteSampleElement : InfiniteScrollNode
{
	[SerializeField]
	private UILabel _PartyLabel;

	[SerializeField]
	private UILabel _SortLabel;

	[SerializeField]
	private UILabel _IndexLabel;

	public void Init(int party_id)
	{
		// Index is one below the party id: party 3 gets Index 2 and SortID 3.
		this.Index = party_id - 1;
		this.SortID = party_id;
		this._IndexLabel.text = "index = " + this.Index;
		this._PartyLabel.text = "party : " + party_id;
		this._SortLabel.text = "sort : " + this.SortID;
	}
}
