/*
 * Turns a downloaded zip of encrypted master tables into one MasterDownloadRes and hands it to a
 * callback. Decode creates a persistent GameObject carrying this component, and SpawnStart reads
 * every zip entry on the caller's thread, pairing each table's data with its ".iv" entry by file
 * name. RetarderAndroid then starts MAX_THREAD worker threads that claim records through a shared
 * atomic index, decrypt them and store each decoded array in its own field of m_Result. The
 * coroutine waits for every worker, then reports success, or logs the error and reports ERROR_MSG,
 * and destroys its GameObject. SetupMaster is a separate static step that takes an already decoded
 * result.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using static JsonRpc;

public class MasterDecoder : MonoBehaviour
{
	/// <summary>
	/// User-facing text passed to the error callback whenever any stage recorded an error; the
	/// detailed exception text goes only to the log.
	/// </summary>
	private const string ERROR_MSG = "接続に失敗しました。少しお待ちいただいてから再度お試しください。";
	/// <summary>
	/// Number of worker threads RetarderAndroid starts, and the starting value of m_ThreadCount,
	/// which must fall to zero before results are reported.
	/// </summary>
	private const int MAX_THREAD = 4;

	/// <summary>
	/// One table's payload gathered from the zip: the entry name without extension, the bytes of
	/// its ".iv" entry and the bytes of its other entry. A record is decrypted only once both byte
	/// arrays are set.
	/// </summary>
	public class MasterBinaryData
	{
		public string name;
		public byte[] iv;
		public byte[] data;
	}

	/// <summary>
	/// Key given to Decode; the same key decrypts every table, each with its own iv.
	/// </summary>
	private byte[] m_SrcKey;
	/// <summary>
	/// Modified only in SpawnStart, which fills it before any worker starts; workers then read it
	/// by claimed index.
	/// </summary>
	private List<MasterBinaryData> m_MasterSrc = new List<MasterBinaryData>();
	public delegate void OnSuccess(MasterDownloadRes res);

	private OnSuccess m_OnSuccess;
	private OnErrorCallback m_OnError;
	/// <summary>
	/// One result object shared by all workers; each table name writes a different field of it.
	/// </summary>
	private volatile MasterDownloadRes m_Result;
	/// <summary>
	/// Error text recorded by any stage, with later errors overwriting earlier ones; any non-null
	/// value at the end turns the outcome into the error callback.
	/// </summary>
	private volatile string m_Err;
	/// <summary>
	/// Shared claim counter for workers; it starts at -1 so the first Interlocked.Increment hands
	/// out index 0.
	/// </summary>
	private volatile int m_ReadIndex;
	/// <summary>
	/// Number of workers still running; the coroutine polls it and reports only when it reaches
	/// zero.
	/// </summary>
	private volatile int m_ThreadCount;

	/// <summary>
	/// For each table array present in res, copies it into a new list on a freshly created
	/// ScriptableObject of the matching type and sorts it with that Param type's own ordering; null
	/// arrays are skipped.
	/// </summary>
	public static void SetupMaster(MasterDownloadRes res)
	{
		if (res.mst_attacks != null)
		{
			MstAttack mst = ScriptableObject.CreateInstance<MstAttack>();
			mst.list = new List<MstAttack.Param>(res.mst_attacks);
			mst.list.Sort();
		}
		if (res.mst_avatars != null)
		{
			MstAvatar mst = ScriptableObject.CreateInstance<MstAvatar>();
			mst.list = new List<MstAvatar.Param>(res.mst_avatars);
			mst.list.Sort();
		}
		if (res.mst_default_avatars != null)
		{
			MstDefaultAvatar mst = ScriptableObject.CreateInstance<MstDefaultAvatar>();
			mst.list = new List<MstDefaultAvatar.Param>(res.mst_default_avatars);
			mst.list.Sort();
		}
		if (res.mst_equipment_level_exps != null)
		{
			MstEquipmentLevelExp mst = ScriptableObject.CreateInstance<MstEquipmentLevelExp>();
			mst.list = new List<MstEquipmentLevelExp.Param>(res.mst_equipment_level_exps);
			mst.list.Sort();
		}
		if (res.mst_equipment_levels != null)
		{
			MstEquipmentLevel mst = ScriptableObject.CreateInstance<MstEquipmentLevel>();
			mst.list = new List<MstEquipmentLevel.Param>(res.mst_equipment_levels);
			mst.list.Sort();
		}
		if (res.mst_error_words != null)
		{
			MstErrorWord mst = ScriptableObject.CreateInstance<MstErrorWord>();
			mst.list = new List<MstErrorWord.Param>(res.mst_error_words);
			mst.list.Sort();
		}
		if (res.mst_events != null)
		{
			MstEvent mst = ScriptableObject.CreateInstance<MstEvent>();
			mst.list = new List<MstEvent.Param>(res.mst_events);
			mst.list.Sort();
		}
		if (res.mst_items != null)
		{
			MstItem mst = ScriptableObject.CreateInstance<MstItem>();
			mst.list = new List<MstItem.Param>(res.mst_items);
			mst.list.Sort();
		}
		if (res.mst_map_enemies != null)
		{
			MstMapEnemy mst = ScriptableObject.CreateInstance<MstMapEnemy>();
			mst.list = new List<MstMapEnemy.Param>(res.mst_map_enemies);
			mst.list.Sort();
		}
		if (res.mst_maps != null)
		{
			MstMap mst = ScriptableObject.CreateInstance<MstMap>();
			mst.list = new List<MstMap.Param>(res.mst_maps);
			mst.list.Sort();
		}
		if (res.mst_messages != null)
		{
			MstMessage mst = ScriptableObject.CreateInstance<MstMessage>();
			mst.list = new List<MstMessage.Param>(res.mst_messages);
			mst.list.Sort();
		}
		if (res.mst_missions != null)
		{
			MstMission mst = ScriptableObject.CreateInstance<MstMission>();
			mst.list = new List<MstMission.Param>(res.mst_missions);
			mst.list.Sort();
		}
		if (res.mst_movies != null)
		{
			MstMovie mst = ScriptableObject.CreateInstance<MstMovie>();
			mst.list = new List<MstMovie.Param>(res.mst_movies);
			mst.list.Sort();
		}
		if (res.mst_npcs != null)
		{
			MstNpc mst = ScriptableObject.CreateInstance<MstNpc>();
			mst.list = new List<MstNpc.Param>(res.mst_npcs);
			mst.list.Sort();
		}
		if (res.mst_skills != null)
		{
			MstSkill mst = ScriptableObject.CreateInstance<MstSkill>();
			mst.list = new List<MstSkill.Param>(res.mst_skills);
			mst.list.Sort();
		}
		if (res.mst_speeches != null)
		{
			MstSpeech mst = ScriptableObject.CreateInstance<MstSpeech>();
			mst.list = new List<MstSpeech.Param>(res.mst_speeches);
			mst.list.Sort();
		}
		if (res.mst_gacha_speeches != null)
		{
			MstGachaSpeech mst = ScriptableObject.CreateInstance<MstGachaSpeech>();
			mst.list = new List<MstGachaSpeech.Param>(res.mst_gacha_speeches);
			mst.list.Sort();
		}
		if (res.mst_stages != null)
		{
			MstStage mst = ScriptableObject.CreateInstance<MstStage>();
			mst.list = new List<MstStage.Param>(res.mst_stages);
			mst.list.Sort();
		}
		if (res.mst_unit_ais != null)
		{
			MstUnitAi mst = ScriptableObject.CreateInstance<MstUnitAi>();
			mst.list = new List<MstUnitAi.Param>(res.mst_unit_ais);
			mst.list.Sort();
		}
		if (res.mst_unit_evolutions != null)
		{
			MstUnitEvolution mst = ScriptableObject.CreateInstance<MstUnitEvolution>();
			mst.list = new List<MstUnitEvolution.Param>(res.mst_unit_evolutions);
			mst.list.Sort();
		}
		if (res.mst_unit_level_exps != null)
		{
			MstUnitLevelExp mst = ScriptableObject.CreateInstance<MstUnitLevelExp>();
			mst.list = new List<MstUnitLevelExp.Param>(res.mst_unit_level_exps);
			mst.list.Sort();
		}
		if (res.mst_unit_levels != null)
		{
			MstUnitLevel mst = ScriptableObject.CreateInstance<MstUnitLevel>();
			mst.list = new List<MstUnitLevel.Param>(res.mst_unit_levels);
			mst.list.Sort();
		}
		if (res.mst_unit_special_exps != null)
		{
			MstUnitSpecialExp mst = ScriptableObject.CreateInstance<MstUnitSpecialExp>();
			mst.list = new List<MstUnitSpecialExp.Param>(res.mst_unit_special_exps);
			mst.list.Sort();
		}
		if (res.mst_unit_texts != null)
		{
			MstUnitText mst = ScriptableObject.CreateInstance<MstUnitText>();
			mst.list = new List<MstUnitText.Param>(res.mst_unit_texts);
			mst.list.Sort();
		}
		if (res.mst_units != null)
		{
			MstUnit mst = ScriptableObject.CreateInstance<MstUnit>();
			mst.list = new List<MstUnit.Param>(res.mst_units);
			mst.list.Sort();
		}
		if (res.mst_user_level_exps != null)
		{
			MstUserLevelExp mst = ScriptableObject.CreateInstance<MstUserLevelExp>();
			mst.list = new List<MstUserLevelExp.Param>(res.mst_user_level_exps);
			mst.list.Sort();
		}
		if (res.mst_weapons != null)
		{
			MstWeapon mst = ScriptableObject.CreateInstance<MstWeapon>();
			mst.list = new List<MstWeapon.Param>(res.mst_weapons);
			mst.list.Sort();
		}
		if (res.mst_worlds != null)
		{
			MstWorld mst = ScriptableObject.CreateInstance<MstWorld>();
			mst.list = new List<MstWorld.Param>(res.mst_worlds);
			mst.list.Sort();
		}
		if (res.mst_login_bonuses != null)
		{
			MstLoginBonus mst = ScriptableObject.CreateInstance<MstLoginBonus>();
			mst.list = new List<MstLoginBonus.Param>(res.mst_login_bonuses);
			mst.list.Sort();
		}
		if (res.mst_login_special_bonuses != null)
		{
			MstLoginSpecialBonus mst = ScriptableObject.CreateInstance<MstLoginSpecialBonus>();
			mst.list = new List<MstLoginSpecialBonus.Param>(res.mst_login_special_bonuses);
			mst.list.Sort();
		}
		if (res.mst_login_special_bonus_lists != null)
		{
			MstLoginSpecialBonusList mst = ScriptableObject.CreateInstance<MstLoginSpecialBonusList>();
			mst.list = new List<MstLoginSpecialBonusList.Param>(res.mst_login_special_bonus_lists);
			mst.list.Sort();
		}
		if (res.mst_login_special_bonus_rewards != null)
		{
			MstLoginSpecialBonusReward mst = ScriptableObject.CreateInstance<MstLoginSpecialBonusReward>();
			mst.list = new List<MstLoginSpecialBonusReward.Param>(res.mst_login_special_bonus_rewards);
			mst.list.Sort();
		}
		if (res.mst_webviews != null)
		{
			MstWebview mst = ScriptableObject.CreateInstance<MstWebview>();
			mst.list = new List<MstWebview.Param>(res.mst_webviews);
			mst.list.Sort();
		}
		if (res.mst_banners != null)
		{
			MstBanner mst = ScriptableObject.CreateInstance<MstBanner>();
			mst.list = new List<MstBanner.Param>(res.mst_banners);
			mst.list.Sort();
		}
		if (res.mst_user_names != null)
		{
			MstUserName mst = ScriptableObject.CreateInstance<MstUserName>();
			mst.list = new List<MstUserName.Param>(res.mst_user_names);
			mst.list.Sort();
		}
		if (res.mst_loading_tips != null)
		{
			MstLoadingTip mst = ScriptableObject.CreateInstance<MstLoadingTip>();
			mst.list = new List<MstLoadingTip.Param>(res.mst_loading_tips);
			mst.list.Sort();
		}
		if (res.mst_unit_tags != null)
		{
			MstUnitTag mst = ScriptableObject.CreateInstance<MstUnitTag>();
			mst.list = new List<MstUnitTag.Param>(res.mst_unit_tags);
			mst.list.Sort();
		}
		if (res.mst_voice_etcs != null)
		{
			MstVoiceEtc mst = ScriptableObject.CreateInstance<MstVoiceEtc>();
			mst.list = new List<MstVoiceEtc.Param>(res.mst_voice_etcs);
			mst.list.Sort();
		}
		if (res.mst_event_abilities != null)
		{
			MstEventAbility mst = ScriptableObject.CreateInstance<MstEventAbility>();
			mst.list = new List<MstEventAbility.Param>(res.mst_event_abilities);
			mst.list.Sort();
		}
		if (res.mst_special_missions != null)
		{
			MstSpecialMission mst = ScriptableObject.CreateInstance<MstSpecialMission>();
			mst.list = new List<MstSpecialMission.Param>(res.mst_special_missions);
			mst.list.Sort();
		}
		if (res.mst_passive_skills != null)
		{
			MstPassiveSkill mst = ScriptableObject.CreateInstance<MstPassiveSkill>();
			mst.list = new List<MstPassiveSkill.Param>(res.mst_passive_skills);
			mst.list.Sort();
		}
		if (res.mst_emotions != null)
		{
			MstEmotion mst = ScriptableObject.CreateInstance<MstEmotion>();
			mst.list = new List<MstEmotion.Param>(res.mst_emotions);
			mst.list.Sort();
		}
	}

	/// <summary>
	/// Routes one decrypted table to its type's Decode by table name and stores the array in the
	/// matching m_Result field. Names not listed here are ignored, and exceptions from Decode
	/// propagate to the caller, which records them in m_Err. Runs on worker threads.
	/// </summary>
	private void DecodeMessagePack(byte[] data, string data_name)
	{
		switch( data_name )
		{
		case "mst_attacks"                   : m_Result.mst_attacks = MstAttack.Decode(data); break;
		case "mst_avatars"                   : m_Result.mst_avatars = MstAvatar.Decode(data); break;
		case "mst_default_avatars"           : m_Result.mst_default_avatars = MstDefaultAvatar.Decode( data); break;
		case "mst_equipment_level_exps"      : m_Result.mst_equipment_level_exps = MstEquipmentLevelExp.Decode(data); break;
		case "mst_equipment_levels"          : m_Result.mst_equipment_levels = MstEquipmentLevel.Decode( data); break;
		case "mst_error_words"               : m_Result.mst_error_words = MstErrorWord.Decode( data); break;
		case "mst_events"                    : m_Result.mst_events = MstEvent.Decode( data); break;
		case "mst_items"                     : m_Result.mst_items = MstItem.Decode( data); break;
		case "mst_map_enemies"               : m_Result.mst_map_enemies = MstMapEnemy.Decode( data); break;
		case "mst_maps"                      : m_Result.mst_maps = MstMap.Decode( data); break;
		case "mst_messages"                  : m_Result.mst_messages = MstMessage.Decode( data); break;
		case "mst_missions"                  : m_Result.mst_missions = MstMission.Decode( data); break;
		case "mst_movies"                    : m_Result.mst_movies = MstMovie.Decode( data); break;
		case "mst_npcs"                      : m_Result.mst_npcs = MstNpc.Decode( data); break;
		case "mst_skills"                    : m_Result.mst_skills = MstSkill.Decode( data); break;
		case "mst_speeches"                  : m_Result.mst_speeches = MstSpeech.Decode( data); break;
		case "mst_stages"                    : m_Result.mst_stages = MstStage.Decode( data); break;
		case "mst_unit_ais"                  : m_Result.mst_unit_ais = MstUnitAi.Decode( data); break;
		case "mst_unit_evolutions"           : m_Result.mst_unit_evolutions = MstUnitEvolution.Decode( data); break;
		case "mst_unit_level_exps"           : m_Result.mst_unit_level_exps = MstUnitLevelExp.Decode( data); break;
		case "mst_unit_levels"               : m_Result.mst_unit_levels = MstUnitLevel.Decode(data); break;
		case "mst_unit_special_exps"         : m_Result.mst_unit_special_exps = MstUnitSpecialExp.Decode(data); break;
		case "mst_unit_texts"                : m_Result.mst_unit_texts = MstUnitText.Decode( data); break;
		case "mst_units"                     : m_Result.mst_units = MstUnit.Decode( data); break;
		case "mst_user_level_exps"           : m_Result.mst_user_level_exps = MstUserLevelExp.Decode( data); break;
		case "mst_weapons"                   : m_Result.mst_weapons = MstWeapon.Decode( data); break;
		case "mst_worlds"                    : m_Result.mst_worlds = MstWorld.Decode( data); break;
		case "mst_gacha_speeches"             : m_Result.mst_gacha_speeches = MstGachaSpeech.Decode( data); break;
		case "mst_login_bonuses"             : m_Result.mst_login_bonuses = MstLoginBonus.Decode(data); break;
		case "mst_login_special_bonuses"     : m_Result.mst_login_special_bonuses = MstLoginSpecialBonus.Decode( data); break;
		case "mst_login_special_bonus_lists" : m_Result.mst_login_special_bonus_lists = MstLoginSpecialBonusList.Decode( data); break;
		case "mst_login_special_bonus_rewards" : m_Result.mst_login_special_bonus_rewards = MstLoginSpecialBonusReward.Decode( data); break;
		case "mst_webviews"                  : m_Result.mst_webviews = MstWebview.Decode( data); break;
		case "mst_banners"                   : m_Result.mst_banners = MstBanner.Decode( data); break;
		case "mst_user_names"                : m_Result.mst_user_names = MstUserName.Decode( data); break;
		case "mst_loading_tips" 			 : m_Result.mst_loading_tips = MstLoadingTip.Decode( data); break;
		case "mst_unit_tags"				 : m_Result.mst_unit_tags = MstUnitTag.Decode( data); break;
		case "mst_voice_etcs"				 : m_Result.mst_voice_etcs = MstVoiceEtc.Decode( data); break;
		case "mst_event_abilities"			 : m_Result.mst_event_abilities = MstEventAbility.Decode( data); break;
		case "mst_special_missions"			 : m_Result.mst_special_missions = MstSpecialMission.Decode( data); break;
		case "mst_passive_skills"			 : m_Result.mst_passive_skills = MstPassiveSkill.Decode( data); break;
		case "mst_emotions"			 	     : m_Result.mst_emotions = MstEmotion.Decode( data); break;
		}
	}

	/// <summary>
	/// Reads from the stream until the buffer is full.
	/// </summary>
	private static void ReadAll(Stream s, byte[] buf)
	{
		int off = 0;
		while (off < buf.Length)
		{
			// Stream.Read may return fewer bytes than asked, so the loop advances off until the
			// buffer is full; a return of 0 means the entry ended early and raises
			// EndOfStreamException, which SpawnStart records as an error.
			int n = s.Read(buf, off, buf.Length - off);
			if (n <= 0) throw new EndOfStreamException();
			off += n;
		}
	}

	/// <summary>
	/// Stores the key and callbacks and resets the result and the record list, then unpacks the zip
	/// synchronously before handing off to the worker coroutine.
	/// </summary>
	private void SpawnStart(byte[] data, byte[] key, OnSuccess onSuccess, OnErrorCallback onError)
	{
		m_SrcKey = key;
		m_OnSuccess = onSuccess;
		m_OnError = onError;
		m_Result = new MasterDownloadRes();
		m_MasterSrc.Clear();
		try
		{
			// The MemoryStream is read-only over the caller's array; entries are visited in zip
			// order, and each entry's bytes must be read before GetNextEntry moves on.
			using ( MemoryStream ms = new MemoryStream(data, false) )
			using ( Ionic.Zip.ZipInputStream zi = new Ionic.Zip.ZipInputStream(ms) )
			for (Ionic.Zip.ZipEntry e = zi.GetNextEntry(); e != null;e = zi.GetNextEntry() )
			{
				// Entries are grouped by file name without extension, so for example
				// "mst_items.iv" and "mst_items.dat" fill the same record, whichever comes first
				// in the zip.
				string fname = Path.GetFileNameWithoutExtension(e.FileName);
				string suffix = Path.GetExtension(e.FileName);
				// Linear search by name; a repeated name with the same extension replaces the
				// earlier buffer.
				MasterBinaryData readinfo = m_MasterSrc.Find(it => 0 == string.Compare(it.name, fname));
				if ( readinfo == null )
				{
					readinfo = new MasterBinaryData();
					readinfo.name = fname;
					m_MasterSrc.Add(readinfo);
				}
				// Only the ".iv" extension is treated as the iv; any other extension, or none,
				// becomes the table data.
				if ( 0 == string.Compare(".iv", suffix) )
				{
					// Buffer length comes from the entry's uncompressed size, so ReadAll throws if
					// the stream yields fewer bytes than that.
					readinfo.iv = new byte[e.UncompressedSize];
					// Reads repeatedly until the whole buffer is filled.
					ReadAll(zi, readinfo.iv);
				}else
				{
					readinfo.data = new byte[e.UncompressedSize];
					ReadAll(zi, readinfo.data);
				}
			}
		}
		catch( Exception ee)
		{
			// A failure stops reading further entries but not the decode stage: records already
			// collected are still processed, and the non-null m_Err makes the final outcome the
			// error callback.
			m_Err = ee.ToString() + '\n' + ee.StackTrace;
		}

		// Decryption and decoding continue in a coroutine, so Decode returns before the tables are
		// ready and the callbacks fire later on the main thread.
		StartCoroutine( RetarderAndroid() );
	}

	private IEnumerator RetarderIOS()
	{
		float lastYieldTime = Time.realtimeSinceStartup;
		foreach( MasterBinaryData readinfo in m_MasterSrc )
		{
			if ( readinfo.data != null && readinfo.iv != null )
			{
				try
				{
					byte[] data = DecryptBytesRaw(m_SrcKey, readinfo.iv, readinfo.data, true);
					DecodeMessagePack(data, readinfo.name);
				}
				catch( Exception e )
				{
					m_Err = e.ToString() + '\n' + e.StackTrace;
				}
			}
			float now = Time.realtimeSinceStartup;
			if ( 0.2f < now - lastYieldTime )
			{
				lastYieldTime = now;
				yield return 0;
			}
		}
		if ( m_Err == null )
		{
			m_OnSuccess(m_Result);
		}else
		{
			Debug.LogError( m_Err );
			m_OnError(ERROR_MSG);
		}
		GameObject.Destroy(this.gameObject);
	}

	private IEnumerator RetarderAndroid()
	{
		// Both counters are set before any thread starts, so no worker sees an old index and the
		// wait loop cannot observe zero too early.
		m_ReadIndex = -1;
		m_ThreadCount = MAX_THREAD;

		for( int th = 0; th < MAX_THREAD; ++th )
		{
			// Each worker runs threadMain until its claimed index passes the end of m_MasterSrc.
			new Thread(threadMain).Start();
		}
		// Polls once per frame; the callbacks below therefore run on Unity's main thread, not on a
		// worker.
		while( m_ThreadCount != 0 )
		{
			yield return 0;
		}
		if ( m_Err == null )
		{
			m_OnSuccess(m_Result);
		}else
		{
			Debug.LogError( m_Err );
			m_OnError(ERROR_MSG);
		}
		// The component removes its own GameObject after reporting, so each Decode call makes one
		// single-use instance.
		GameObject.Destroy(this.gameObject);
	}

	private void threadMain()
	{
		for(;;)
		{
			// Interlocked.Increment gives each claim a distinct index: with 3 records and 4
			// workers, indices 0, 1 and 2 are processed, and the claims returning 3, 4, 5 and 6
			// end the four loops.
			int readindex =  Interlocked.Increment( ref m_ReadIndex);
			if ( readindex < m_MasterSrc.Count )
			{
				MasterBinaryData readinfo = m_MasterSrc[ readindex ];
				// Records missing either the iv or the data are skipped without recording an
				// error.
				if ( readinfo.data != null && readinfo.iv != null )
				{
					try
					{
						byte[] data = DecryptBytesRaw(m_SrcKey, readinfo.iv, readinfo.data, true);
						DecodeMessagePack(data, readinfo.name);
					}
					catch( Exception e )
					{
						// An exception ends only this table; the worker goes on to claim the next
						// index.
						m_Err = e.ToString() + '\n' + e.StackTrace;
					}
				}
			}else
			{
				break;
			}
		}
		// Runs once per worker after it leaves the loop, letting RetarderAndroid proceed when the
		// last one finishes.
		Interlocked.Decrement( ref m_ThreadCount);
	}

	/// <summary>
	/// Entry point. DontDestroyOnLoad keeps the object alive across scene loads so decoding can
	/// finish; the zip is read before this method returns, and one of onSuccess or onError is
	/// called later from the coroutine.
	/// </summary>
	public static void Decode(byte[] data, byte[] key, OnSuccess onSuccess, OnErrorCallback onError)
	{
		GameObject child = new GameObject("_MasterDecoder");
		DontDestroyOnLoad(child);
		MasterDecoder instance = child.AddComponent<MasterDecoder>();
		instance.SpawnStart(data, key, onSuccess, onError);
	}
}
