/*
 * Builds resource path strings for icons, models, backgrounds, movies, sounds and animation clips
 * from ids or names. Numeric ids are zero-padded to six digits with the "000000" format, and
 * string names are appended to a fixed folder prefix.
 */
using UnityEngine;

public class ResourceNames
{
	public static string GetIcon( RewardType typeID, int targetID )
	{
		// Gold has no target id of its own and uses the item icon with id 3.
		if ( typeID == RewardType.Gold )	return ItemIcon(3);
		if ( typeID == RewardType.Avatar )	return AvatarIcon(targetID);
		if ( typeID == RewardType.Weapon )	return WeaponIcon(targetID);
		if ( typeID == RewardType.Unit )	return UnitIcon(targetID);
		if ( typeID == RewardType.Item )	return ItemIcon(targetID);
		// Reward types not listed above get an empty string, so callers must handle a missing icon
		// name.
		return string.Empty;
	}

	// アイテムアイコンのファイル名
	public static string ItemIcon( int mst_item_id )
	{
		// For example, id 42 becomes "ItemIcon000042". Ids longer than six digits are printed in
		// full, not cut.
		return string.Format("ItemIcon{0:000000}",mst_item_id);
	}
	// アバターアイコンのファイル名
	public static string AvatarIcon( int mst_avatars_id )
	{
		return string.Format("AvatarIcon{0:000000}",mst_avatars_id);
	}
	// 武器アイコンファイル名　名称はModelの都合だが、実質はアイテムの装備IDで指定出来る
	public static string WeaponIcon( int model_id )
	{
		return string.Format("WeaponIcon{0:000000}",model_id);
	}
	// テキストだけだとAndroidで読み込み出来ないためいったんAPKにBytes で同梱するため、
	// Unityバージョンが上がったら、ここのファイル名を修正すればよい
	public static string UnitIcon( long mst_units_id )
	{
		return string.Format("UnitIconData{0:000000}",mst_units_id);
	}

	public static string CardFrame( int rarity )
	{
		// Rarity is shifted to a zero-based, two-digit index: rarity 1 gives "CardFrameData00" and
		// rarity 3 gives "CardFrameData02".
		return string.Format("UnitIcon/CardFrame/CardFrameData{0:00}", rarity - 1);
	}

	public static string ModelCard(int model_id)
	{
	    return string.Format( "Image{0:000000}c", model_id );
	}
	
	public static string ModelFull(int model_id)
	{
	    return string.Format( "Image{0:000000}b", model_id );
	}


	public static string UnitModel( string modelname )
	{
		// The model name is inserted as given, so it must already be a valid path segment.
		return string.Format( "Unit_LinkTest/{0}", modelname );
	}
	
	public static string AvatarModel(int mst_avatars_id)
	{
		return string.Format("Equip_LinkTest/Clothes/Avatar{0:000000}",mst_avatars_id);
	}

	public static string HeadModel(int mst_avatars_id)
	{
		return string.Format("Equip_LinkTest/Headitem/Head{0:000000}",mst_avatars_id);
	}	

	public static string WeaponModel(int model_id)
	{
		return string.Format("Weapon/Weapon{0:000000}", model_id);
	}

	public static string StageSelect(int world_id)
	{
		return string.Format("StageSelect/World{0:000000}", world_id);
	}
	public static string WorldBackground(int world_id)
	{
		return string.Format("Background/MenuBackground{0:000000}", world_id);
	}
	public static string OpeningBackground()
	{
		return "Background/OpeningBackground";
	}
	public static string EffectModel(string modelname)
	{
		return string.Format( "Effect/{0}", modelname);
	}
	public static string StageMovie(int movie_id)
	{
		return string.Format("StageMovie/StageMovie{0:000000}", movie_id);
	}
	public static string BGM(int id)
	{
		return string.Format("Sound/BGM/BGM{0:000000}", id);
	}

	public static string SE(string audioname)
	{
		return string.Format("Sound/SE/{0}", audioname);
	}

	public static string Voice(string audioname)
	{
		return string.Format("Sound/Voice/{0}", audioname);
	}

	// アニメーションクリップ
	public static string AnimationClip(int animation_id)
	{
		return string.Format("AnimationClip/AnimClip{0:000000}", animation_id);
	}
}
