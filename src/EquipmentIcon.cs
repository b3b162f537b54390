/*
 * Maps a weapon or avatar category to a fixed sprite name and shows it on one serialized sprite.
 * Each public SetIcon overload looks the name up through its matching private GetIconName, assigns
 * it, then resizes the sprite.
 */
using UnityEngine;

/// <summary>
/// 装備アイコン.
/// </summary>
public class EquipmentIcon : MonoBehaviour
{
	/// @cond

	[SerializeField] private UISprite _Icon;

	/// @endcond

	/// <summary>
	/// 武器種別のアイコン名を取得.
	/// </summary>
	private string GetIconName(WeaponType type)
	{
		// Each case returns at once; a weapon type with no case here yields the empty string
		// below.
		switch (type) {
		case WeaponType.Sword:    { return "ui_icon_cat_01sword";     } break;
		case WeaponType.Spear:    { return "ui_icon_cat_02spear";     } break;
		case WeaponType.Knife:    { return "ui_icon_cat_03dagger";    } break;
		case WeaponType.Club:     { return "ui_icon_cat_04hammer";    } break;
		case WeaponType.Bow:      { return "ui_icon_cat_06bow";       } break;
		case WeaponType.LongBow:  { return "ui_icon_cat_14longbow";   } break;
		case WeaponType.Wand:     { return "ui_icon_cat_07staff";     } break;
		case WeaponType.LargeSword: { return "ui_icon_cat_13Bothhands"; } break;
        case WeaponType.Gun: { return "ui_icon_cat_15gun"; } break;

		default: break;
		}
		return string.Empty;
	}

	/// <summary>
	/// アバター種別のアイコン名を取得.
	/// </summary>
	private string GetIconName(AvatarType type)
	{
		// Same scheme for avatar slots: only the four listed slots get a name, anything else
		// returns empty.
		switch (type) {
		case AvatarType.Head:   { return "ui_icon_cat_08headress"; } break;
		case AvatarType.Upper:  { return "ui_icon_cat_11upper_H";  } break;
		case AvatarType.Downer: { return "ui_icon_cat_12lower_H";  } break;
		case AvatarType.Whole:  { return "ui_icon_cat_13tunagi";  } break;
		default: break;
		}
		return string.Empty;
	}
	
	/// <summary>
	/// 武器アイコンの設定.
	/// </summary>
	public void SetIcon(WeaponType type)
	{
		this._Icon.spriteName = this.GetIconName(type);
		// Resizing runs after the name is set, so the sprite takes the new image's native pixel
		// size.
		this._Icon.MakePixelPerfect();
	}
	
	/// <summary>
	/// アバターアイコンの設定.
	/// </summary>
	public void SetIcon(AvatarType type)
	{
		this._Icon.spriteName = this.GetIconName(type);
		this._Icon.MakePixelPerfect();
	}
}
