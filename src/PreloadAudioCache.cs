/*
 * Keeps preloaded sound-effect and voice components alive on a holder object that is created on
 * first use. The static Preload methods create the holder if needed and skip null or unnamed
 * clips. For the rest, DoPreload adds a fresh component to the holder, copies the clip name and
 * starts its load. Each dictionary keys those components by clip name, so a name is preloaded at
 * most once per kind, while the same name may appear in both.
 */
using UnityEngine;
using System.Collections.Generic;

public class PreloadAudioCache : MonoBehaviour
{
	public static PreloadAudioCache instance;
	private Dictionary<string, SEAudioClip> m_SEAudioClips = new Dictionary<string, SEAudioClip>();
	private Dictionary<string, VoiceAudioClip> m_VoiceAudioClips = new Dictionary<string, VoiceAudioClip>();

	void OnDestroy()
	{
		// The static is cleared only when it points at this object, so a newer holder is not
		// forgotten.
		if(instance == this){
			instance = null;
		}
	}
	
	static void Spawn()
	{
		if(instance == null){
			instance = new GameObject("PreloadAudioCache").AddComponent<PreloadAudioCache>();
		}
	}

	public void DoPreload(SEAudioClip audioclip)
	{
		// A name already in the dictionary is skipped, so a second request for the same clip
		// creates no second component.
		if(!m_SEAudioClips.ContainsKey(audioclip.m_ClipName)){
			SEAudioClip seac = gameObject.AddComponent<SEAudioClip>();
			seac.m_ClipName = audioclip.m_ClipName;
			//参照保持のためDictionary登録
			m_SEAudioClips.Add(audioclip.m_ClipName.Clone() as string, seac);
			// The new component is registered before PreLoad is called, so it is kept even if the
			// load completes at once.
			seac.PreLoad();
		}
	}

	public void DoPreload(VoiceAudioClip audioclip)
	{
		if(!m_VoiceAudioClips.ContainsKey(audioclip.m_ClipName)){
			VoiceAudioClip voiceac = gameObject.AddComponent<VoiceAudioClip>();
			voiceac.m_ClipName = audioclip.m_ClipName;
			//参照保持のためDictionary登録
			m_VoiceAudioClips.Add(audioclip.m_ClipName.Clone() as string, voiceac);
			voiceac.PreLoad();
		}
	}

	public static void Preload(SEAudioClip audioclip)
	{
		Spawn();
		if(instance != null && audioclip != null && !string.IsNullOrEmpty(audioclip.m_ClipName))
		{
			instance.DoPreload(audioclip);
		}
	}

	public static void Preload(VoiceAudioClip audioclip)
	{
		Spawn();
		if(instance != null && audioclip != null && !string.IsNullOrEmpty(audioclip.m_ClipName))
		{
			instance.DoPreload(audioclip);
		}
	}
}
