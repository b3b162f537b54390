/*
 * Two small value holders: one pairs an enhancement material kind with a picked-up ID, and the
 * other pairs a master item ID with an amount. Each constructor only copies its arguments.
 */
using UnityEngine;
using System.Security.Cryptography;

//強化素材List
public class EnhanceMaterialListItem
{
	public EnhanceMaterialType	MaterialType;
	public long PickUpID;

	public EnhanceMaterialListItem( EnhanceMaterialType type, long pickUpID)
	{
		MaterialType	=	type;
		PickUpID		=	pickUpID;
	}
}

//進化素材List
public class EvolutionMaterialListItem
{
	public	int MstItemID;
	public	int	Amount;

	public EvolutionMaterialListItem( int mstItemID, int amount )
	{
		MstItemID		=	mstItemID;
		Amount			=	amount;
	}

}
