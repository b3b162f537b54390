/*
 * Plays the VoiceAudioClip on the same GameObject at start, on enable or through RequestPlayVoice,
 * and waits for the clip to load first. A request that can't play yet sets m_Triger and enables
 * the component, so Update checks Loaded each frame. treeD routes playback through an AudioSource,
 * added if absent, with falloff from 10 to 100 and no Doppler.
 */
using UnityEngine;

//イベント用サウンドトリガー
public class EventVoiceAudio : MonoBehaviour
{
	public bool useStartSound;
	public bool useEnableSound;
    public bool treeD=true;

	private AudioSource m_AudioSource;
	private VoiceAudioClip m_VoiceAudioClip;
	private bool m_Triger;

	void PlaySound(){
		
		if (m_AudioSource != null) {
			m_VoiceAudioClip.Play (m_AudioSource);
		} 
		else {
			m_VoiceAudioClip.Play ();
		}

	}

	// Use this for initialization
	void Start () {
		m_VoiceAudioClip = base.gameObject.GetComponent<VoiceAudioClip> ();

		if (m_VoiceAudioClip == null)
		{
			// Without a VoiceAudioClip nothing is set up, and any request stays pending because
			// Update's check for the clip never passes.
			return;
		}

		m_VoiceAudioClip.PreLoad();

        if (treeD)
        {
            m_AudioSource = base.gameObject.GetComponent<AudioSource>();

            if (m_AudioSource == null)
            {
                m_AudioSource = base.gameObject.AddComponent<AudioSource>();
            }

            m_AudioSource.dopplerLevel = 0.0f;
            m_AudioSource.rolloffMode = AudioRolloffMode.Logarithmic;
            m_AudioSource.minDistance = 10;
            m_AudioSource.maxDistance = 100;
        }

        if (useStartSound) {
			if (m_VoiceAudioClip != null && m_VoiceAudioClip.Loaded ()) {
				PlaySound ();
			} else {
				m_Triger = true;
				this.enabled = true;
			}
		}

	}

	void OnEnable (){
		
		if (useEnableSound) {
			if (m_VoiceAudioClip != null && m_VoiceAudioClip.Loaded ()) {
				PlaySound ();
			} else {
				m_Triger = true;
				this.enabled = true;
			}
		}
		
	}

	public void RequestPlayVoice(){
		if (m_VoiceAudioClip != null && m_VoiceAudioClip.Loaded ()) {
			PlaySound ();
		} else {
			m_Triger = true;
			this.enabled = true;
		}
	}

	// Update is called once per frame
	void Update () {
		
		//ロードまち
		if (m_Triger) {
			if (m_VoiceAudioClip != null && m_VoiceAudioClip.Loaded ()) {
				m_Triger = false;
				PlaySound ();
			}
		} else {
			// Once nothing is pending the component turns itself off, so checking stops until a
			// request or OnEnable path enables it again.
			this.enabled = false;
		}
	}
}
