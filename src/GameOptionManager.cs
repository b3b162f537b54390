/*
 * Keeps one shared GameOption for the whole game on a prefab instance that is created on first
 * access through instance. Creation loads the option file from the cache folder. It then fills in
 * defaults if the loaded data was never initialized, and pushes volumes and mute flags to
 * SoundManager. The static volume properties go through GetGameOption, so any of them will create
 * the manager if it does not exist yet. SaveData writes a version header line and then the option
 * JSON line, and LoadData reads them back in that order.
 */
using UnityEngine;
using LitJson;

public class GameOptionManager : MonoBehaviour
{
	public const string OptionDataFileName = "option.txt";

	/// <summary>
	/// Written as the first line of the save file. LoadData discards the stored options when the
	/// header holds any other number, so changing this value resets every player's options on the
	/// next load.
	/// </summary>
	public const int OptionDataVersion = 10001;

	/// <summary>
	/// Serialized so the prefab can hold a value, but LoadData replaces it on every path before
	/// Initialize runs.
	/// </summary>
	[SerializeField]
	private GameOption _Option;

	/// <summary>
	/// The order matters: _Instance is assigned before LoadData and Initialize because both reach
	/// GetGameOption through instance. If _Instance were still null at that point, instance would
	/// start creating a second manager.
	/// </summary>
	private static GameOptionManager CreateInstance()
	{
		_Instance = GameObject.Instantiate(Resources.Load("Prefabs/GameOptionManager")) as GameObject;
		var manager = _Instance.GetComponent<GameOptionManager>();
		manager.LoadData();
		manager.Initialize();
		return manager;
	}

	/// <summary>
	/// Holds the GameObject, not the component. Null means no manager exists, and the instance
	/// getter looks the component up again on each call.
	/// </summary>
	private static GameObject _Instance;

	public static GameOptionManager instance
	{
		get
		{
			return _Instance == null
				? GameOptionManager.CreateInstance()
					: _Instance.GetComponent<GameOptionManager>();
		}
	}

	public static GameOption GetGameOption()
	{
		return instance._Option;
	}

	public static void SetGameOption(GameOption option)
	{
		instance._Option = option;
	}

	/// <summary>
	/// Clears the static reference so that the next access to instance creates and loads a fresh
	/// manager.
	/// </summary>
	private void OnDestroy()
	{
		if (_Instance != null)
		{
			GameObject.DestroyObject(_Instance);
			_Instance = null;
		}
	}

	/// <summary>
	/// Runs after LoadData on each new manager. The default branch runs only when IsInitialize is
	/// false, and it sets that flag at its end so it does not run again on the same GameOption.
	/// </summary>
	private void Initialize()
	{
		if (!this._Option.IsInitialize)
		{
			print("no file Initialize");
			this._Option.SetVolumeBGM(this._Option.GetDefaultValue(VolumeType.BGM));
			this._Option.SetVolumeSE(this._Option.GetDefaultValue(VolumeType.SE));
			this._Option.SetVolumeVoice(this._Option.GetDefaultValue(VolumeType.Voice));
			this._Option.MuteBGM = false;
			this._Option.MuteSE = false;
			this._Option.MuteVoice = false;
			this._Option.PushNotification = true;
			this._Option.IsInitialize = true;

			//ソートメニュー初期化
			this._Option.InitSortMenuData(GameOption.SortMenuType.BuildupUnit, 2047, 2, 3);
			this._Option.InitSortMenuData(GameOption.SortMenuType.EquipList, 8191, 2, 3);
			this._Option.InitSortMenuData(GameOption.SortMenuType.FittingRoom, 8191, 2, 3);
			this._Option.InitSortMenuData(GameOption.SortMenuType.ItemList, 15, 2, 3);
			this._Option.InitSortMenuData(GameOption.SortMenuType.PartySelect, 2047, 2, 3);
			this._Option.InitSortMenuData(GameOption.SortMenuType.PresentList, 15, 2, 3);
			this._Option.InitSortMenuData(GameOption.SortMenuType.UnitCollection, 2047, 2, 3);
			this._Option.InitSortMenuData(GameOption.SortMenuType.UnitEnhanceEquip, 8191, 2, 3);
			this._Option.InitSortMenuData(GameOption.SortMenuType.UnitEnhanceUnit, 2047, 2, 3);
			this._Option.InitSortMenuData(GameOption.SortMenuType.UnitLimitBreak, 2047, 2, 3);
			this._Option.InitSortMenuData(GameOption.SortMenuType.UnitList, 2047, 2, 3);
            this._Option.InitSortMenuData(GameOption.SortMenuType.EquipmentEnhance, 8191, 2, 3);
			
			//作業中編成初期化
			this._Option.SetWorkingMembers(new long[5]);
			
			//自動設定・入力初期化
			this._Option._FriendUnitAutoSelect = false;
			this._Option._RecoveryAutoUse = false;
			this._Option._AutoTapUse = false;
			this._Option._AutoTapSpeed = 0;
		}

		Debug.Log("SoundManagerSetteing");
		// When no SoundManager exists yet, this call pushes no volume or mute values.
		if (SoundManager.GetInstance() != null)
		{
			Debug.Log("SoundManagerSetteing - go");
			// Stored volumes are divided by 100f, so a stored 75 becomes 0.75 on SoundManager.
			SoundManager.GetInstance().BGMVolume = GameOptionManager.VolumeBGM / 100f;
			SoundManager.GetInstance().SEVolume = GameOptionManager.VolumeSE / 100f;
			SoundManager.GetInstance().VoiceVolume = GameOptionManager.VolumeVoice / 100f;
			Debug.Log("BGM:" + GameOptionManager.VolumeBGM);
			Debug.Log("SE:" + GameOptionManager.VolumeSE);
			Debug.Log("Voice:" + GameOptionManager.VolumeVoice);
			SoundManager.GetInstance()._BGM_Mute = GameOptionManager.GetGameOption().MuteBGM;
			SoundManager.GetInstance()._SE_Mute = GameOptionManager.GetGameOption().MuteSE;
			SoundManager.GetInstance()._Voice_Mute = GameOptionManager.GetGameOption().MuteVoice;
		}
	}

	/// <summary>
	/// The setter changes only the GameOption value. It does not touch SoundManager, and nothing
	/// reaches disk until SaveData runs.
	/// </summary>
	public static int VolumeBGM
	{
		get
		{
			return GetGameOption().GetVolumeBGM();
		}

		set
		{
			GetGameOption().SetVolumeBGM(value);
		}
	}

	public static int VolumeSE
	{
		get
		{
			return GetGameOption().GetVolumeSE();
		}

		set
		{
			GetGameOption().SetVolumeSE(value);
		}
	}

	public static int VolumeVoice
	{
		get
		{
			return GetGameOption().GetVolumeVoice();
		}

		set
		{
			GetGameOption().SetVolumeVoice(value);
		}
	}

	/// <summary>
	/// Mute takes priority: a muted channel reports 0 whatever its stored volume is. Otherwise the
	/// value comes from GameOption.GetFloatValue.
	/// </summary>
	public static float FloatVolumeBGM
	{
		get
		{
			var option = GameOptionManager.GetGameOption();
			if (option.MuteBGM)
			{
				return 0.0f;
			}
			else
			{
				return option.GetFloatValue(VolumeType.BGM);
			}
		}
	}

	public static float FloatVolumeSE
	{
		get
		{
			var option = GameOptionManager.GetGameOption();
			if (option.MuteSE)
			{
				return 0.0f;
			}
			else
			{
				return option.GetFloatValue(VolumeType.SE);
			}
		}
	}

	public static float FloatVolumeVoice
	{
		get
		{
			var option = GameOptionManager.GetGameOption();
			if (option.MuteVoice)
			{
				return 0.0f;
			}
			else
			{
				return option.GetFloatValue(VolumeType.Voice);
			}
		}
	}

	/// <summary>
	/// Serialized as the first JSON line of the save file. The parameterless constructor lets
	/// JsonMapper.ToObject build it when reading.
	/// </summary>
	private class OptionSaveHeader
	{
		public int DataVersion;

		public OptionSaveHeader()
		{
		}

		public OptionSaveHeader(int version)
		{
			this.DataVersion = version;
		}
	}

	/// <summary>
	/// SaveData, LoadData and DeleteSaveData all use this one path.
	/// </summary>
	private static string GetOptionDataFilePath()
	{
		return SaveFileUtility.GetCachePath() + "/" + OptionDataFileName;
	}

	/// <summary>
	/// Clears the tutorial flag on the current options and writes them to disk at once.
	/// </summary>
	public static void NewStart()
	{
		var option = GetGameOption();
		option.ClearTutorialFlag();

		instance.SaveData();
	}

	/// <summary>
	/// File.Delete does not throw when the file is absent. The in-memory options stay as they are
	/// until a new manager loads.
	/// </summary>
	public static void DeleteSaveData()
	{
		var filePath = GetOptionDataFilePath();
		System.IO.File.Delete(filePath);
	}

	/// <summary>
	/// Writes two lines, the header JSON first and then the option JSON, and LoadData depends on
	/// that order. The file is opened before the try, so only errors raised while writing are
	/// logged here.
	/// </summary>
	public void SaveData()
	{
		var filePath = GetOptionDataFilePath();
		Debug.Log("GameOptionManager: save at destroyed.");

		var writer = new System.IO.StreamWriter(filePath);

		try
		{
			var header = new OptionSaveHeader(OptionDataVersion);
			writer.WriteLine(JsonMapper.ToJson(header));
			writer.WriteLine(JsonMapper.ToJson(this._Option));
		}
		catch (System.Exception ex)
		{
			Debug.Log("ExceptionTrap: " + ex.ToString());
			Debug.Log("gemOptionManager: Save error!");
		}
		print("! save filePath:" + filePath);
		writer.Close();
	}

	/// <summary>
	/// A missing file, a version mismatch or any exception while reading each give a new
	/// GameOption. Loaded data passes through Clone before it is stored.
	/// </summary>
	private void LoadData()
	{
		var filePath = GetOptionDataFilePath();
		Debug.Log("FilePath:" + filePath);
		if (System.IO.File.Exists(filePath))
		{
			Debug.Log("GameOptionManager: load game option.");

			var reader = new System.IO.StreamReader(filePath);
			try
			{
				var header = JsonMapper.ToObject<OptionSaveHeader>(reader.ReadLine());
				// For example, a file whose header holds 10000 gets a new GameOption; only a
				// header of 10001 keeps the stored line.
				if (header.DataVersion == OptionDataVersion)
				{
					Debug.Log("GameOptionManager: load Data");
					this._Option = JsonMapper.ToObject<GameOption>(reader.ReadLine()).Clone();
				}
				else
				{
					Debug.Log("GameOptionManager: new option");
					this._Option = new GameOption();
				}
			}
			catch (System.Exception ex)
			{
				Debug.LogError("ExceptionTrap: " + ex.ToString());
				Debug.LogError("GameOptionManager: Load error! Clear game option.");
				this._Option = new GameOption();
			}
			reader.Close();
		}
		else
		{
			this._Option = new GameOption();
		}

		var option = GetGameOption();
	}
}
