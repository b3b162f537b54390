/*
 * Holds the player's saved settings: sound volumes and mutes, push notifications, battle auto
 * options, tutorial flags, per-menu sort state, the last news date and the last party. The volume
 * setters keep the public int fields and the private VolumeManager objects in step, and the slider
 * methods convert between slider values and volumes through those objects. The sort, news, party
 * and battle-flag setters write the field and then call GameOptionManager.instance.SaveData, so
 * each change is saved at once. InitSortMenuData and the volume and tutorial setters do not save.
 * Clone builds the copy used for saving.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class GameOption
{
	public bool IsInitialize;

	/// <summary>
	/// These are the stored volume values; set them through SetVolumeBGM, SetVolumeSE and
	/// SetVolumeVoice so the matching VolumeManager follows.
	/// </summary>
	public int VolumeBGM;
	public int VolumeSE;
	public int VolumeVoice;

	public bool MuteBGM;
	public bool MuteSE;
	public bool MuteVoice;

	public bool PushNotification;
	// バトル画面 - 友情ユニットの初期設定
	public bool _FriendUnitAutoSelect;
	// バトル画面 - スタミナ回復アイテムの使い方
	public bool _RecoveryAutoUse;
	// バトル画面 - 自動タップ機能のON/OFF
	public bool _AutoTapUse;
	// バトル画面 - 自動タップ機能の高速化
	public int _AutoTapSpeed;

	// チュートリアルの状態
	public Dictionary<string, int>	TutorialFlag	= new Dictionary<string, int>();
	// ソート状態
	public int[]					_SortMask		= new int[(int)SortMenuType.Max];
	/// <summary>
	/// Each sort array has one slot per SortMenuType before Max, indexed by (int)type, and the
	/// getters treat 0 as not set.
	/// </summary>
	public int[]					_SortOrder		= new int[(int)SortMenuType.Max];
	public int[]					_SortType		= new int[(int)SortMenuType.Max];

	// ニュース更新日
	public string NewsUpdateDay						= string.Empty;

	// 最後に使用したパーティー
	public int[]					_WorkingMembers	= new int[5];

	/// <summary>
	/// These managers are private and built fresh for every instance, so their volume comes only
	/// from the setter calls, which Clone also uses.
	/// </summary>
	private VolumeManager BGM						= new VolumeManager(0, 100);
	private VolumeManager SE						= new VolumeManager(0, 100);
	private VolumeManager Voice						= new VolumeManager(0, 100);

	/// <summary>
	/// The values before Max index the sort arrays and Max gives their length, so a new menu type
	/// must go before Max.
	/// </summary>
	public enum SortMenuType
	{
		UnitList,					// ユニット一覧
		EquipList,					// 装備一覧
		PresentList,				// プレゼント
		UnitCollection,				// ユニット図鑑
		PartySelect,				// パーティー選択
		FittingRoom,				// 着せ替え
		ItemList,					// 素材アイテム一覧
		BuildupUnit,				// ユニット強化
		UnitEnhanceUnit,			// ユニット強化-ユニット
		UnitEnhanceEquip,			// ユニット強化-シューター
		UnitLimitBreak,				// 追加-ユニット-限界突破
		EquipmentEnhance,			// 追加-装備-強化

		Max,
	}

	/// <summary>
	/// セーブ用コピー用クラスを返します
	/// </summary>
	/// <returns>コピーしたGameOptionのインスタンスを返します</returns>
	public GameOption Clone()
	{
		// A new GameOption starts with its own empty dictionary and zeroed sort arrays, which are
		// filled below.
		GameOption clone					= new GameOption();

		clone.IsInitialize = this.IsInitialize;

		// Volumes are copied through the setters so the clone's VolumeManagers receive the values
		// too.
		clone.SetVolumeBGM(this.GetVolumeBGM());
		clone.SetVolumeSE(this.GetVolumeSE());
		clone.SetVolumeVoice(this.GetVolumeVoice());

		clone.MuteBGM = this.MuteBGM;
		clone.MuteSE = this.MuteSE;
		clone.MuteVoice = this.MuteVoice;

		clone.PushNotification = this.PushNotification;

		// チュートリアルフラグ
		foreach(KeyValuePair<string, int> tut in TutorialFlag)
		{
			// Each entry is added to the clone's own dictionary, so later flag changes on either
			// object do not reach the other.
			clone.TutorialFlag.Add(tut.Key, tut.Value);
		}
		// ソート状態
		for(int i = 0;i < _SortMask.Length;i ++)
		{
			// The bounds check keeps the copy in range if this instance's arrays are longer than
			// SortMenuType.Max.
			if(i < clone._SortMask.Length)
			{
				clone._SortMask[i] = this._SortMask[i];
			}
		}
		for(int i = 0;i < _SortOrder.Length;i ++)
		{
			if(i < clone._SortOrder.Length)
			{
				clone._SortOrder[i] = this._SortOrder[i];
			}
		}
		for(int i = 0;i < _SortType.Length;i ++)
		{
			if(i < clone._SortType.Length)
			{
				clone._SortType[i] = this._SortType[i];
			}
		}

		// ニュース更新日
		clone.NewsUpdateDay = this.NewsUpdateDay;
		// ワーキングメンバー保存
		clone._WorkingMembers = _WorkingMembers;
		// バトル画面 - 友情ユニット自動選択
		clone._FriendUnitAutoSelect = _FriendUnitAutoSelect;
		// バトル画面 - 回復道具自動使用
		clone._RecoveryAutoUse = _RecoveryAutoUse;
		// バトル画面 - 自動タップ機能使用
		clone._AutoTapUse = _AutoTapUse;
		// バトル画面 - 自動タップ機能の高速化
		clone._AutoTapSpeed = _AutoTapSpeed;




		// _WorkingMembers was assigned by reference above, so the clone shares that array with
		// this instance, unlike the sort arrays, which are copied element by element.
		return clone;
	}

	/// <summary>
	/// チュートリアルフラグゲット
	/// </summary>
	public int GetTutorialFlag(string id)
	{
		// An unknown ID reads as 0, the same as a stored 0.
		int ret = 0;
		if(TutorialFlag.TryGetValue(id, out ret))
			return ret;
		return 0;
	}

	/// <summary>
	/// チュートリアルフラグセット
	/// </summary>
	public void SetTutorialFlag(string id, int val)
	{
		// The indexer adds or overwrites the entry; nothing is saved here.
		TutorialFlag[id] = val;
	}

	/// <summary>
	/// チュートリアルフラグクリア
	/// </summary>
	public void ClearTutorialFlag()
	{
		TutorialFlag.Clear();
	}

	#region コンフィグ関連

	public int GetVolumeBGM()
	{
		return VolumeBGM;
	}

	public void SetVolumeBGM(int value)
	{
		VolumeBGM = value;
		// Both the field and the manager are updated so the int getter and the VolumeManager-based
		// getters agree.
		BGM.Volume = VolumeBGM;
	}

	public int GetVolumeSE()
	{
		return VolumeSE;
	}

	public void SetVolumeSE(int value)
	{
		VolumeSE = value;
		SE.Volume = VolumeSE;
	}

	public int GetVolumeVoice()
	{
		return VolumeVoice;
	}

	public void SetVolumeVoice(int value)
	{
		VolumeVoice = value;
		Voice.Volume = VolumeVoice;
	}

	public int GetDefaultValue(VolumeType type)
	{
		//マジックで音の大きさを調整
		const float magicBGM = 0.3f;
		const float magicSE = 0.6f;
		const float magicVoice = 1f;
		
		// Example: if DefaultVolume were 100, this returns 30 for BGM, 60 for SE and 100 for
		// Voice, with the int cast truncating any fraction.
		switch (type)
		{
		case VolumeType.BGM:
			return (int)((float)BGM.DefaultVolume * magicBGM);
		case VolumeType.SE:
			return (int)((float)SE.DefaultVolume * magicSE);
		case VolumeType.Voice:
			return (int)((float)Voice.DefaultVolume * magicVoice);
		}

		return 0;
	}

	/// <summary>
	/// 指定した音声種で管理している数値をfloatで返します
	/// </summary>
	/// <param name="type">音声種</param>
	/// <returns>0.00f-1.00fの値を返します</returns>
	public float GetFloatValue(VolumeType type)
	{
		switch (type)
		{
		case VolumeType.BGM:
			return BGM.GetFloatValue();
		case VolumeType.SE:
			return SE.GetFloatValue();
		case VolumeType.Voice:
			return Voice.GetFloatValue();
		}
		
		// Any volume type not listed returns 0.
		return 0.00f;
	}

	/// <summary>
	/// VolumeManager.Valueの数値を返します
	/// </summary>
	/// <param name="type">音声種類</param>
	/// <returns>0-100の値を返します</returns>
	public float GetSliderValue(VolumeType type)
	{
		switch (type)
		{
		case VolumeType.BGM:
			return BGM.GetSliderValue();
		case VolumeType.SE:
			return SE.GetSliderValue();
		case VolumeType.Voice:
			return Voice.GetSliderValue();
		}
		
		return 0f;
	}

	/// <summary>
	/// SliderValueから音量に変換してセットする
	/// </summary>
	/// <param name="type">音声種類</param>
	/// <param name="floatVolume">0-100</param>
	public void SetVolumeFromSliderValue(VolumeType type, float floatVolume)
	{
		switch (type)
		{
		case VolumeType.BGM:
			// The manager's GetValue converts the slider value, the result is stored in the
			// manager, and SetVolumeBGM then writes the int field and sets the manager again with
			// the same value; SE and Voice follow the same steps.
			BGM.Volume = BGM.GetValue(floatVolume);
			this.SetVolumeBGM(BGM.Volume);
			break;
		case VolumeType.SE:
			SE.Volume = SE.GetValue(floatVolume);
			this.SetVolumeSE(SE.Volume);
			break;
		case VolumeType.Voice:
			Voice.Volume = Voice.GetValue(floatVolume);
			this.SetVolumeVoice(Voice.Volume);
			break;
		}
	}
	#endregion

	#region ソートメニュー
	/// <summary>
	/// ソート状態を初期化
	/// </summary>
	/// <param name="_mask">対応タイプ内の状態を設定する型</param>
	/// <param name="_order">次のオーダー状態</param>
	public void InitSortMenuData(SortMenuType type, int _mask, int _order, int _type)
	{
		// Makes the same writes as SetSortMenuData but does not call SaveData.
		int					index							= (int)type;
		_SortMask[index]									= _mask;
		_SortOrder[index]									= _order;
		_SortType[index]									= _type;
	}

	/// <summary>
	/// ソートメニューに設定したデータを格納
	/// </summary>
	/// <param name="type">メニュータイプ</param>
	/// <param name="_mask">対応タイプ内の状態を設定する型</param>
	/// <param name="_order">次のオーダー状態</param>
	/// <param name="_type">ソートタイプ</param>
	public void SetSortMenuData(SortMenuType type, int _mask, int _order, int _type)
	{
		// Writes all three values for the menu, then saves immediately.
		int					index							= (int)type;
		_SortMask[index]									= _mask;
		_SortOrder[index]									= _order;
		_SortType[index]									= _type;

		// セーブ
		GameOptionManager.instance.SaveData();
	}
	/// <summary>
	/// ソートメニューに設定したマスクを取得(未設定なら-1)
	/// </summary>
	/// <param name="type">メニュータイプ</param>
	public int GetSortMask(SortMenuType type)
	{
		int					index							= (int)type;
		// A stored 0 is returned as -1, so 0 cannot be kept as a real mask, order or type; the two
		// getters below follow the same rule.
		if(_SortMask[index] != 0)
		{
			return			_SortMask[index];
		}
		return -1;
	}
	/// <summary>
	/// ソートメニューに設定したオーダーを取得(未設定なら-1)
	/// </summary>
	/// <param name="type">メニュータイプ</param>
	public int GetSortOrder(SortMenuType type)
	{
		int					index							= (int)type;
		if(_SortOrder[index] != 0)
		{
			return			_SortOrder[index];
		}
		return -1;
	}
	/// <summary>
	/// ソートメニューに設定したソートタイプを取得(未設定なら-1)
	/// </summary>
	/// <param name="type">メニュータイプ</param>
	public int GetSortType(SortMenuType type)
	{
		int					index							= (int)type;
		if(_SortType[index] != 0)
		{
			return			_SortType[index];
		}
		return -1;
	}
	/// <summary>
	/// ソート状態の判定
	/// </summary>
	/// <param name="_mask">チェックしたい型</param>
	public bool CheckSortMask(SortMaskEquip _mask)
	{
		// If either main weapons or main cloth are shown, the result is true at once.
		if((_mask & SortMaskEquip.SHOW_MAIN_WEAPON) > 0 || (_mask & SortMaskEquip.SHOW_MAIN_CLOTH) > 0)
		{
			return true;
		}

		// Otherwise the result is false only when every "other" flag from weapon through hair is
		// set, and missing any one of them returns true.
		if( (_mask & SortMaskEquip.SHOW_OTHER_WEAPON) > 0 && (_mask & SortMaskEquip.SHOW_OTHER_CLOTH) > 0
			&& (_mask & SortMaskEquip.SHOW_OTHER_HEAD) > 0 && (_mask & SortMaskEquip.SHOW_OTHER_UPPER) > 0 && (_mask & SortMaskEquip.SHOW_OTHER_LOWER) > 0
			&& (_mask & SortMaskEquip.SHOW_OTHER_EXTRA) > 0 && (_mask & SortMaskEquip.SHOW_OTHER_FINGER) > 0 && (_mask & SortMaskEquip.SHOW_OTHER_ARM) > 0
			&& (_mask & SortMaskEquip.SHOW_OTHER_TAIL) > 0 && (_mask & SortMaskEquip.SHOW_OTHER_WING) > 0  && (_mask & SortMaskEquip.SHOW_OTHER_FACE) > 0
			&& (_mask & SortMaskEquip.SHOW_OTHER_HAIR) > 0)
		{
			return false;
		}

		return true;
	}
	public bool CheckSortMask(SortMaskItemReward _mask)
	{
		// Item reward masks always give false.
		return false;
	}
	public bool CheckSortMask(SortMaskUnit _mask)
	{
		// SHOW_DENIAL returns true at once; otherwise the result is false only when every listed
		// type flag and SHOW_FOLLOW are all set.
		if((_mask & SortMaskUnit.SHOW_DENIAL) > 0)
		{
			return true;
		}

		if( (_mask & SortMaskUnit.SHOW_T_SHOOTER) > 0 && (_mask & SortMaskUnit.SHOW_T_NORMAL) > 0
			&& (_mask & SortMaskUnit.SHOW_T_TANK) > 0 && (_mask & SortMaskUnit.SHOW_T_BACK) > 0 && (_mask & SortMaskUnit.SHOW_T_HEAL) > 0
			&& (_mask & SortMaskUnit.SHOW_T_SPECIAL) > 0  && (_mask & SortMaskUnit.SHOW_T_RUSH) > 0
			&& (_mask & SortMaskUnit.SHOW_T_SNIPE) > 0 && (_mask & SortMaskUnit.SHOW_T_SUPPORT) > 0 && (_mask & SortMaskUnit.SHOW_T_SPEED) > 0
			&& (_mask & SortMaskUnit.SHOW_FOLLOW) > 0)
		{
			return false;
		}

		return true;
	}
	#endregion

	#region ニュース更新日

	/// <summary>
	/// ニュース更新日
	/// </summary>
	public void SaveNewsUpdateDay(string _newUpdateDay)
	{
		// Stores the date and saves immediately.
		NewsUpdateDay							= _newUpdateDay;
		GameOptionManager.instance.SaveData();
	}
	/// <summary>
	/// ニュース更新日
	/// </summary>
	public string GetNewsUpdateDay()
	{
		return NewsUpdateDay;
	}
	#endregion

	#region //スタートした時に選択しているメンバーIDを格納

	public int[] GetWorkingMembers()
	{
		// Returns the stored array itself, so a caller's changes alter this setting without
		// saving.
		return _WorkingMembers;
	}
	
	public void SetWorkingMembers(long[] memberID)
	{
		// Every slot is zeroed first, so a shorter list leaves zeros in the unused slots: IDs [11,
		// 12] give [11, 12, 0, 0, 0]. memberID may hold at most as many entries as
		// _WorkingMembers, and each long ID is cast to int.
		for(int i = 0 ;i < _WorkingMembers.Length ;i ++)
		{
			_WorkingMembers[i]				= 0;
		}
		
		int							count						= 0;
		foreach(long ID in memberID)
		{
			_WorkingMembers[count]			= (int)ID;
			count							++;
		}

		GameOptionManager.instance.SaveData();
	}

	private void SetGameOption_WorkingMembers(GameOption gameoption)
	{
		// Gives the other instance the same array reference, so both then share it.
		gameoption._WorkingMembers					= _WorkingMembers;
	}
	#endregion

	#region //バトル画面でのオートスキル

	/// <summary>
	/// Each battle-flag setter stores the choice and saves immediately.
	/// </summary>
	public void SetFriendUnitAutoSelect(bool flag)
	{
		_FriendUnitAutoSelect						= flag;

		GameOptionManager.instance.SaveData();
	}
	public void SetRecoveryAutoUse(bool flag)
	{
		_RecoveryAutoUse							= flag;

		GameOptionManager.instance.SaveData();
	}
	#endregion
}
