/*
 * Sets up one page of the party scroll list: Initialize assigns the list position, sort key and
 * party id, then initializes each unit icon with its slot index, and Clear empties the icons and
 * the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class PartyScrollListElement : InfiniteScrollNode
{
	[SerializeField]                    private List<UnitIcon>          _UnitIcons;
	[SerializeField]                    private GameObject              _TutorialTag;

	[SerializeField, HideInInspector]    private int                     _PartyID;

	public int PartyID { get { return _PartyID; } }

	public List<UnitIcon> UnitIcons{get{return _UnitIcons;}}

	public void Initialize(GameObject owner, int party_id, GameObject _object, bool isFirstElement)
	{
		// Party ids start at 1, so party 1 sits at list index 0.
		Index = party_id -1;
		SortID = party_id;
		_PartyID = party_id;

		int index = 0;
		foreach (UnitIcon icon in _UnitIcons) {
			icon.Init(owner, index , _object); index ++;
		}

		// The tutorial tag component is removed on every element except the first one.
		if(_TutorialTag != null && !isFirstElement){
			Destroy(_TutorialTag.GetComponent<TutorialTag>());
		}

	}

	public void Clear()
	{
		foreach (UnitIcon icon in _UnitIcons) icon.Clear();
		_UnitIcons.Clear();
	}
}
