/*
 * A checkbox mask that carries a rarity. SetRarity labels it with レア and the enum's number, so a
 * value of 3 shows レア3.
 */
using UnityEngine;

public class MaskItemRarity : CheckBoxMask {
	[SerializeField] private PresentRarity _Rarity;
	[SerializeField] private UILabel _RarityText;
	public PresentRarity Rarity{
		get{
			return _Rarity;
		}
	}
	
	public void SetRarity( PresentRarity rarity ){
		_Rarity = rarity;
		_RarityText.text = "レア" + ((int)rarity).ToString();
	}
}
