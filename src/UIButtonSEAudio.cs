/*
 * When a click message arrives and this component is enabled, plays the SEAudioClip on the same
 * object through the shared 2D source.
 */
using UnityEngine;

public class UIButtonSEAudio : MonoBehaviour
{
	//SEAudioClipコンポーネントをアタッチしているかどうか
	SEAudioClip m_SEAudioClip;

	void Awake(){
		m_SEAudioClip = gameObject.GetComponent<SEAudioClip>();
	}

	void OnClick()
	{
		if(enabled && m_SEAudioClip != null){
			m_SEAudioClip.Play();
		}
	}
}
