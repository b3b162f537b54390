/*
 * Shows a unit's card either full size at the centre or at half size offset to a corner. The card
 * is reloaded only when a different unit is given. A popup scale tween can optionally be replayed.
 */
using UnityEngine;

public class UnitCardView : PrizmCardControl
{
	[SerializeField]
	private GameObject	_ScalingAnchor; // スケーリング用の親アンカー
	[SerializeField]
	private TweenScale 	_PopupCard;
	
	private Unit _ActiveUnit;
	
	public UnitCardView()
	{
	}
	
	public Unit ActiveUnit
	{
		get
		{
			return _ActiveUnit;
		}
	}
	
	private void Initialize(Unit unit, bool isPopup, bool isFade)
	{
		if(_ActiveUnit != null)
			print("Initializeunit.id : " + unit.id + " ActiveUnit:" + _ActiveUnit.id);
		
		// Units are compared by id, so reopening the same unit keeps the loaded card.
		if(_ActiveUnit == null || unit.id != _ActiveUnit.id)
		{
			_ActiveUnit = unit;
			MstUnit.Param param = MstUnit.instance.Search(unit.mst_id);
			LoadCard(param, false, false, false, null);
		}
	
		if(isPopup && _PopupCard != null)
		{
			_PopupCard.ResetToBeginning();
			_PopupCard.PlayForward();
			_PopupCard.gameObject.SetActive(true);
		}
	}
	
	public void OpenCard(Unit unit, bool isPopup, bool isFade)
	{
		Initialize(unit, isPopup, isFade);
		
		_ScalingAnchor.transform.localPosition	= Vector3.zero;
		_ScalingAnchor.transform.localScale 	= new Vector3(1.0f, 1.0f, 1.0f);
		
		gameObject.SetActive(true);
	}
	
	public void OpenShere(Unit unit)
	{
		Initialize(unit, false, false);
		
		_ScalingAnchor.transform.localPosition	= new Vector3(-160.0f, 250.0f, 0.5f);
		_ScalingAnchor.transform.localScale 	= new Vector3(0.5f, 0.5f, 1.0f);
		
		gameObject.SetActive(true);
	}
	
	public void ChangeUnit(Unit unit)
	{
		// The log reads the current unit's id, so a unit must already be open.
		print ("*** ChangeUnit : " + _ActiveUnit.id + " → " + unit.id);

		OpenCard(unit, true, false);
	}
	
	public void CloseCard()
	{
		// Clears the inherited card and hides the popup, while Close only hides this object.
		Clear();
		_PopupCard.gameObject.SetActive(false);
	}
	
	public void Close()
	{
		gameObject.SetActive(false);
	}
	
	public void SetParams(PrizmCardControl card)
	{
		Clone(card);
	}
}
