/*
 * A persistent singleton that caches clips by name with use counts, loads them through a few
 * coroutines and crossfades background music. LoadAudioData either answers at once from the sorted
 * cache or stores the callback and queues the name. Queueing coroutines then load queued names and
 * give each waiting callback its own AudioDataRef. Update unloads entries that have had no refs
 * for over 60 frames. It also fades music out before a switch that m_LoadBGM requests, then starts
 * the new track.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One cache entry: count is the number of live refs, del_wait counts idle frames, and waitinglist
/// holds the callbacks waiting for the clip; CompareTo orders entries by name so BinarySearch works
/// on the cache.
/// </summary>
public class AudioData : IComparable<AudioData>
{
	public string audioname;
	public int count;
	public AudioClip clip;
	public int del_wait = 0;
	public List<OnLoad> waitinglist = new List<OnLoad>();

	public int CompareTo(AudioData other){
		return audioname.CompareTo(other.audioname);
	}

	/// <summary>
	/// A single shared probe object; each call overwrites its name, so the result must be used
	/// before the next call.
	/// </summary>
	public static AudioData gSearchThunk = new AudioData();
	public static AudioData SearchThunk(string _audioname)
	{
		gSearchThunk.audioname = _audioname;
		return gSearchThunk;
	}

	public delegate void OnLoad(AudioDataRef audiodata);
}

public class AudioDataRef
{
	private AudioData m_Data;

	public AudioDataRef(AudioData data)
	{
		m_Data = data;
		m_Data.count++;
	}
	/// <summary>
	/// The count goes down only when the garbage collector finalizes a ref, not when the last
	/// reference to it is dropped.
	/// </summary>
	~AudioDataRef()
	{
		m_Data.count--;
	}

	public AudioClip Data {
		get {
			return m_Data.clip;
		}
	}
}

public class SoundManager : MonoBehaviour
{
	public const int BGM_NULL = 0;
	public const int BGM_OPENING = 1;
	public const int BGM_MENU = 3;
	public const int BGM_GACHA = 4;
	public const int BGM_LOSE = 119;
	public const int BGM_RESULT = 119;

	/// <summary>BGM の ID</summary>
	public static class SOUND_ID_BGM
	{
		public const int BGM_119 = 119;
	}

	/// <summary>ガチャ演出の BGM</summary>
	public static class BGM
	{
		public const int Gacha_A = BGM_GACHA;
		/// <summary>
		/// Equals 5.
		/// </summary>
		public const int Gacha_B = BGM_GACHA + 1;
	}

	[SerializeField]
	[Range(0f, 1f)]
	public float BGMVolume = 1f;
	[Range(0f, 1f)]
	[SerializeField]
	public float SEVolume = 1f;
	[Range(0f, 1f)]
	[SerializeField]
	public float VoiceVolume = 1f;

	[SerializeField]
	public bool _BGM_Mute = false;
	[SerializeField]
	public bool _SE_Mute = false;
	[SerializeField]
	public bool _Voice_Mute = false;

	public AudioSource m_BGMAudioSource = null;
	public AudioSource m_SE2DAudioSource = null;
	public AudioSource m_Voice2DAudioSource = null;

	/// <summary>
	/// Fade level from 0 to 1; the BGM volume uses its square.
	/// </summary>
	private float m_BGMTrackLevel = 0f;
	private static SoundManager m_Instance = null;

	/// <summary>
	/// Number of Queueing coroutines that are running; DoLoadAudioData starts a new one only while
	/// there are fewer than 4.
	/// </summary>
	int m_Queueing = 0;

	/// <summary>
	/// -1 means none. m_LoadBGM is a request waiting for the fade-out, m_NextBGM is being loaded
	/// and m_CurrentBGM is playing.
	/// </summary>
	int m_CurrentBGM = -1;
	int m_NextBGM = -1;
	int m_LoadBGM = -1;

	/// <summary>
	/// Kept sorted by name so BinarySearch and Insert(~index) work.
	/// </summary>
	List<AudioData> m_AudioCache = new List<AudioData>();
	Queue<string> m_Queue = new Queue<string>();

	static SoundManager()
	{

	}

	void Start()
	{
		//singleton化されているかどうかを調べる
		GameOptionManager goManager = GameOptionManager.instance;
	}

	void Awake()
	{
		// The first instance claims the singleton and survives scene loads; any later copy renames
		// itself and destroys its object.
		if(GetInstanceBeforeStart() != this) {
			name += "_destroy";
			Destroy(gameObject);
		}
	}

	void OnLevelWasLoaded()
	{
		foreach(SEAudioClip v in Resources.FindObjectsOfTypeAll<SEAudioClip>())
		{
			// Components on the PreloadAudioCache holder are skipped, and only objects whose
			// hideFlags are None or HideInHierarchy are preloaded.
			if(v.GetComponent<PreloadAudioCache>() != null) continue;

			if(v.hideFlags == HideFlags.None || v.hideFlags == HideFlags.HideInHierarchy)
			{
				PreloadAudioCache.Preload(v);
			}
		}
	}

	public static SoundManager GetInstance()
	{
		return m_Instance;
	}

	public SoundManager GetInstanceBeforeStart()
	{
		if (m_Instance == null)
		{
			m_Instance = this;
			DontDestroyOnLoad(gameObject);
		}
		return m_Instance;
	}

	/// <summary>
	/// Removes the callback from every entry, so a callback waits on at most one entry.
	/// </summary>
	void DoDelegateUnlink(AudioData.OnLoad onLoad){
		for(int i=0; i<m_AudioCache.Count;i++){
			AudioData data = m_AudioCache[i];
			data.waitinglist.Remove(onLoad);
		}
	}

	IEnumerator Queueing()
	{
		m_Queueing++;
		try{
			// Coroutines share one queue and each keeps dequeuing until the queue is empty, so
			// names queued past the limit of 4 are still handled.
			while(m_Queue.Count>0){
				string audioname = m_Queue.Dequeue();
				int index = m_AudioCache.BinarySearch(AudioData.SearchThunk(audioname));
				if(0<=index){
					AudioData data = m_AudioCache[index];
					// The clip may already have been loaded through an earlier queued copy of the
					// name; the waiting callbacks are then served without a new load.
					if(data.clip != null){
						// Iterating over a copy lets callbacks change the list; each callback gets
						// its own ref, and an exception is logged so the remaining callbacks still
						// run.
						foreach(AudioData.OnLoad onLoad in data.waitinglist.ToArray()){
							try{
								onLoad(new AudioDataRef(data));
							}catch(System.Exception ex){
								Debug.LogException(ex);
							}
						}
						data.waitinglist.Clear();
						continue;
					}
				}
				AudioClip clip = null;
				IEnumerator iter = AssetBundleController.instance.LoadAssetAsync(ResourceNames.SE(audioname), false, delegate(UnityEngine.Object o){
					clip = o as AudioClip;
					return null;
				});

				while(iter.MoveNext()){
					yield return iter.Current;
				}

				// The entry is searched again because inserts made while yielding can shift
				// indexes.
				index = m_AudioCache.BinarySearch(AudioData.SearchThunk(audioname));
				if(index < 0){
					throw new System.Exception("サウンドキャッシュデータが消えているので読み込みを中止しました");
				}
				AudioData loaded = m_AudioCache[index];
				loaded.clip = clip;
				foreach(AudioData.OnLoad onLoad in loaded.waitinglist.ToArray()){
					try{
						onLoad(new AudioDataRef(loaded));
					}catch(System.Exception ex){
						Debug.LogException(ex);
					}
				}
				loaded.waitinglist.Clear();
			}
		}finally{
			// Runs even when the throw ends the coroutine, so the count of running coroutines
			// stays correct.
			m_Queueing--;
		}
	}

	/// <summary>
	/// Returns true only when the clip was already cached and the callback ran before returning;
	/// false means the callback is waiting. A second request for a name that is still loading joins
	/// the waiting list without queuing the name again.
	/// </summary>
	private bool DoLoadAudioData(string audioname, AudioData.OnLoad onLoad)
	{
		DelegateUnlink(onLoad);
		int index = m_AudioCache.BinarySearch(AudioData.SearchThunk(audioname));
		if(0<=index){
			AudioData data = m_AudioCache[index];
			if(data.clip != null){
				try{
					onLoad(new AudioDataRef(data));
				}catch(System.Exception ex){
					Debug.LogException(ex);
				}
				return true;
			}
			data.waitinglist.Add(onLoad);
		}else{
			AudioData data = new AudioData ();
			data.audioname = audioname;
			data.count = 0;
			data.clip = null;
			data.waitinglist.Add(onLoad);
			// BinarySearch returned the complement of the insertion point, so inserting at ~index
			// keeps the list sorted.
			m_AudioCache.Insert(~index, data);

			m_Queue.Enqueue(audioname);
			if(m_Queueing < 4){
				StartCoroutine(Queueing());
			}
		}
		return false;
	}

	/// <summary>
	/// Only one BGM load runs at a time. A later id overwrites m_NextBGM, and when the load
	/// finishes, a mismatch unloads the loaded clip and loads the newest id. Example: LoadBGM(3)
	/// then LoadBGM(4) before the callback: the callback sees 4, unloads clip 3 and loads 4.
	/// </summary>
	void LoadBGM(int id)
	{
		if(m_NextBGM == -1){
			m_NextBGM = id;
			AssetBundleController.instance.LoadAsset(ResourceNames.BGM(id), false, delegate(UnityEngine.Object o){
				AudioClip clip = o as AudioClip;
				if(m_NextBGM == id){
					m_NextBGM = -1;
					m_CurrentBGM = id;
					m_BGMAudioSource.clip = clip;
				}else{
					if(clip != null){
						Resources.UnloadAsset(clip);
					}
					id = m_NextBGM;
					m_NextBGM = -1;
					LoadBGM(id);
				}
				return null;
			});
		}else{
			m_NextBGM = id;
		}
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update()
	{
		// Walks backwards so RemoveAt does not skip entries. An entry with no clip never builds
		// del_wait, so an entry still loading is never removed. A loaded entry is removed on the
		// 61st frame in a row with no refs.
		for(int i=m_AudioCache.Count-1;0<=i;--i){
			AudioData data = m_AudioCache[i];
			if(data.count <= 0 && data.clip != null){
				data.del_wait++;
			}else{
				data.del_wait = 0;
			}
			if(60 < data.del_wait){
				if(data.clip != null){
					Resources.UnloadAsset(data.clip);
				}
				m_AudioCache.RemoveAt(i);
			}
		}

		// Nothing pending and a track current: the level rises by frame time capped at 0.1 s, and
		// when playback starts it jumps straight to 1.
		if(m_LoadBGM == -1 && m_NextBGM == -1 && m_CurrentBGM != -1){
			if(m_BGMAudioSource.clip != null){
				m_BGMTrackLevel = Mathf.Min(m_BGMTrackLevel + Mathf.Min(Time.unscaledDeltaTime, 0.10f) * 1f, 1f);
				if(!m_BGMAudioSource.isPlaying){
					m_BGMAudioSource.loop = true;
					m_BGMAudioSource.Play();
					m_BGMTrackLevel = 1f;
				}
			}
		}else{
			// Fades out over about one second of unscaled time; at zero the current clip is
			// stopped and unloaded, then the pending request starts loading.
			m_BGMTrackLevel = Mathf.Max(0f, m_BGMTrackLevel - Mathf.Min(Time.unscaledDeltaTime, 0.10f) * 1f);
			if(m_BGMTrackLevel == 0f){
				if(m_CurrentBGM != -1){
					m_BGMAudioSource.Stop();
					AudioClip clip = m_BGMAudioSource.clip;
					m_BGMAudioSource.clip = null;
					if(clip != null){
						Resources.UnloadAsset(clip);
					}
					m_CurrentBGM = -1;
				}

				if(m_LoadBGM != -1){
					LoadBGM(m_LoadBGM);
					m_LoadBGM = -1;
				}
			}
		}
		
		if(_BGM_Mute){
			m_BGMAudioSource.volume = 0f;
		}else{
			// Example: level 0.5 and BGMVolume 0.8 give 0.25 × 0.8 = 0.2.
			m_BGMAudioSource.volume = m_BGMTrackLevel * m_BGMTrackLevel * BGMVolume;
			ScreenCenter.FlashCounter();
		}
	}

	public void DoPlayBGM(int id)
	{
		// The request is ignored only when the same id is already current and nothing is pending.
		if(m_LoadBGM == -1 && m_NextBGM == -1 && m_CurrentBGM == id){
			return;
		}
		m_LoadBGM = id;
	}
	public void DoPlaySE(AudioSource aus, AudioDataRef adref)
	{
		// This sets the volume of the whole source, which also affects sounds already playing on
		// it.
		aus.volume = SEVolume;
		if(_SE_Mute){
			aus.volume = 0f;
		}
		aus.PlayOneShot(adref.Data);
	}

	public void DoPlayVoice(AudioSource aus, AudioDataRef adref)
	{
		aus.volume = VoiceVolume;

		if(_Voice_Mute){
			aus.volume = 0f;
		}

		aus.PlayOneShot(adref.Data);
	}

	public void DoPlaySE2D(AudioDataRef adref)
	{
		m_SE2DAudioSource.volume = SEVolume;
		if(_SE_Mute){
			m_SE2DAudioSource.volume = 0f;
		}
		m_SE2DAudioSource.PlayOneShot(adref.Data);
	}

	public void DoPlayVoice2D(AudioDataRef adref)
	{
		m_Voice2DAudioSource.volume = VoiceVolume;

		if(_Voice_Mute){
			m_Voice2DAudioSource.volume = 0f;
		}

		m_Voice2DAudioSource.PlayOneShot(adref.Data);
	}
	
	public static bool LoadAudioData(string audioname, AudioData.OnLoad onLoad)
	{
		// Returns false also when there is no manager.
		return GetInstance() != null && GetInstance().DoLoadAudioData(audioname, onLoad);
	}
	public static void DelegateUnlink(AudioData.OnLoad onLoad)
	{
		if(GetInstance() != null){
			GetInstance().DoDelegateUnlink(onLoad);
		}
	}
	public static void PlayBGM(int id)
	{
		// Negative ids are ignored.
		if(id < 0)return ;
		if(GetInstance() != null)
			GetInstance().DoPlayBGM(id);
	}
	public static void PlaySE2D(AudioDataRef adref)
	{
		if(adref == null || adref.Data == null)return ;
		if(GetInstance() != null)
			GetInstance().DoPlaySE2D(adref);
	}
	public static bool IsPlayingSE2D(AudioDataRef adref)
	{
		if(adref == null || adref.Data == null)return false;
		return GetInstance() != null && GetInstance().m_SE2DAudioSource.isPlaying;
	}
	public static void PlayVoice2D(AudioDataRef adref)
	{
		if(adref == null || adref.Data == null)return ;
		if(GetInstance() != null)
			GetInstance().DoPlayVoice2D(adref);
	}
	public static void PlaySE(AudioSource aus, AudioDataRef adref)
	{
		if(adref == null || adref.Data == null)return ;
		if(GetInstance() != null)
			GetInstance().DoPlaySE(aus, adref);
	}
	public static void PlayVoice(AudioSource aus, AudioDataRef adref)
	{
		if(adref == null || adref.Data == null)return ;
		if(GetInstance() != null)
			GetInstance().DoPlayVoice(aus, adref);
	}

	/// <summary>
	/// Lets other code run the scene preload scan on demand.
	/// </summary>
	public static void CallOnLevelWasLoaded()
	{
		if(GetInstance() != null)
			GetInstance().OnLevelWasLoaded();
	}

	/// <summary>
	/// サウンドマネージャーを消去する(ログアウト時も必須・削除するとシングルトンが再構成できなくなるので)
	/// </summary>
	public static void DestroyManager()
	{
		if(GetInstance() != null) {
			GetInstance().m_BGMAudioSource.Stop();
			GetInstance().m_SE2DAudioSource.Stop();
			GetInstance().m_Voice2DAudioSource.Stop();

			Destroy(GetInstance().gameObject);
			// Clearing the singleton lets a later SoundManager's Awake claim it.
			m_Instance = null;
		}
	}
}
