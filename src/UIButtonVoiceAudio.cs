/*
 * When a click message arrives and this component is enabled, plays the VoiceAudioClip on the same
 * object through the shared 2D voice source.
 */
using UnityEngine;

public class UIButtonVoiceAudio : MonoBehaviour
{
	//VoiceAudioClipコンポーネントをアタッチしているかどうか
	VoiceAudioClip m_VoiceAudioClip;
	
	void Awake(){
		m_VoiceAudioClip = gameObject.GetComponent<VoiceAudioClip>();
	}
	
	void OnClick()
	{
		if(enabled && m_VoiceAudioClip != null){
			m_VoiceAudioClip.Play();
		}
	}
}
