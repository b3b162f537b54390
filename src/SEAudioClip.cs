/*
 * Names a sound effect and asks SoundManager to load it, either from Start or earlier through
 * PreLoad. OnLoad stores the returned AudioDataRef, and while that ref exists it keeps the cached
 * clip's use count up. The Play methods pass the ref to SoundManager, which ignores a null ref, so
 * playing before the load finishes makes no sound.
 */
using UnityEngine;

public class SEAudioClip : MonoBehaviour
{
	public string m_ClipName;

	AudioDataRef m_AudioDataRef;
	bool m_Loading;
	bool m_Loaded;

	void OnDestroy()
	{
		// Dropping the ref lets its finalizer lower the cache count later, and unlinking removes
		// any callback still waiting for a load.
		m_AudioDataRef = null;
		SoundManager.DelegateUnlink(OnLoad);
	}


	void Start()
	{
		// m_Loading stays true after the load finishes, so Start and PreLoad together request a
		// clip at most once; with no SoundManager nothing is requested, and a later call can try
		// again.
		if(!m_Loading && m_AudioDataRef == null && !string.IsNullOrEmpty(m_ClipName) && SoundManager.GetInstance() != null){
			SoundManager.LoadAudioData(ResourceNames.SE(m_ClipName), OnLoad);
			m_Loading = true;
		}
	}

	public void PreLoad()
	{
		if(!m_Loading && m_AudioDataRef == null && !string.IsNullOrEmpty(m_ClipName) && SoundManager.GetInstance() != null){
			SoundManager.LoadAudioData(ResourceNames.SE(m_ClipName), OnLoad);
			m_Loading = true;
		}
	}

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
	/// 2DなのでAudioSourceは不要。
	/// </summary>
	public void Play()
	{
		SoundManager.PlaySE2D(m_AudioDataRef);
	}

	public void Play(AudioSource aus)
	{
		SoundManager.PlaySE(aus, m_AudioDataRef);
	}

	/// <summary>
	/// Reports whether the shared 2D sound-effect source is playing anything, not only this clip.
	/// </summary>
	public bool IsPlaying()
	{
		return SoundManager.IsPlayingSE2D(m_AudioDataRef);
	}
}
