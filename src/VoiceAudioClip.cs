/*
 * The voice counterpart of SEAudioClip: names a voice clip, requests it from SoundManager once
 * through Start or PreLoad, and keeps the returned AudioDataRef. It plays that ref on the shared
 * 2D voice source or on a given AudioSource, and a null ref, before loading or after Clear, is
 * ignored. Clear drops the ref, resets both flags and unlinks any waiting callback, so after Clear
 * a PreLoad call can request the clip again.
 */
using UnityEngine;

/// <summary>
/// ボイス専用クラス
/// </summary>
public class VoiceAudioClip : MonoBehaviour
{
	public string m_ClipName;
	
	AudioDataRef m_AudioDataRef;
	bool m_Loading;
	bool m_Loaded;

	void OnDestroy()
	{
		Clear();
	}


	void Start()
	{
		// With no SoundManager nothing is requested and m_Loading stays false, so a later call can
		// try again.
		if(!m_Loading && m_AudioDataRef == null && !string.IsNullOrEmpty(m_ClipName) && SoundManager.GetInstance() != null){
			SoundManager.LoadAudioData(ResourceNames.Voice(m_ClipName), OnLoad);
			m_Loading = true;
		}
	}
	
	public void PreLoad()
	{
		if(!m_Loading && m_AudioDataRef == null && !string.IsNullOrEmpty(m_ClipName) && SoundManager.GetInstance() != null){
			SoundManager.LoadAudioData(ResourceNames.Voice(m_ClipName), OnLoad);
			m_Loading = true;
		}
	}

	/// <summary>
	/// Stores the ref and marks the clip loaded, but m_Loading stays true, so no second request is
	/// made until Clear.
	/// </summary>
	void OnLoad(AudioDataRef clip)
	{
		m_AudioDataRef = clip;
		m_Loaded = true;
	}

	public bool Loading()
	{
		return m_Loading;
	}
	
	public bool Loaded()
	{
		return m_Loaded;
	}

	/// <summary>
	/// 2DなのでAudioSourceはいらない。
	/// </summary>
	public void Play()
	{
		SoundManager.PlayVoice2D(m_AudioDataRef);
	}

	public void Play(AudioSource aus)
	{
		SoundManager.PlayVoice(aus, m_AudioDataRef);
	}

	public void Clear()
	{
		m_AudioDataRef = null;
		m_Loading = false;
		m_Loaded = false;
		SoundManager.DelegateUnlink(OnLoad);
	}
}
