/*
 * Plays the sound effect from the SEAudioClip on the same GameObject at start, on enable or on
 * request, and waits for the clip to report Loaded before playing. A request that can't play yet
 * sets m_Triger and enables the component, so Update checks each frame. With treeD set, playback
 * goes through an AudioSource that is found or added and given distance falloff with no Doppler.
 */
using UnityEngine;

//イベント用サウンドトリガー
public class EventSEAudio : MonoBehaviour
{
	public bool useStartSound;
	public bool useEnableSound;
    public bool treeD=true;

	private AudioSource m_AudioSource;
	private SEAudioClip m_SEAudioClip;
	/// <summary>
	/// Set when playback was asked for before the clip finished loading; Update clears it once the
	/// sound plays.
	/// </summary>
	private bool m_Triger;

	void PlaySound(){

		if (m_AudioSource != null) {
			m_SEAudioClip.Play (m_AudioSource);
		} 
		else {
			m_SEAudioClip.Play ();
		}

	}

    void Awake()
    {
        if (base.gameObject.GetComponent<SEAudioClip>() == null)
        {
            Debug.LogError("SEAudioClip : Not Found (" + gameObject.name + ")");
        }
    }

    // Use this for initialization
    void Start () {
		m_SEAudioClip = base.gameObject.GetComponent<SEAudioClip> ();

        if (m_SEAudioClip == null)
        {
            return;
        }

		m_SEAudioClip.PreLoad();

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
			if (m_SEAudioClip != null && m_SEAudioClip.Loaded ()) {
				PlaySound ();
			} else {
				m_Triger = true;
				this.enabled = true;
			}
		}

	}

	/// <summary>
	/// On the first enable this runs before Start, so m_SEAudioClip is still null and the sound is
	/// queued through m_Triger instead of played.
	/// </summary>
	void OnEnable (){
		
		if (useEnableSound) {
			if (m_SEAudioClip != null && m_SEAudioClip.Loaded ()) {
				PlaySound ();
			} else {
				m_Triger = true;
				this.enabled = true;
			}
		}
		
	}
	
	public void RequestPlaySE(){
		if (m_SEAudioClip != null && m_SEAudioClip.Loaded ()) {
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
			if (m_SEAudioClip != null && m_SEAudioClip.Loaded ()) {
				m_Triger = false;
				PlaySound ();
			}
		} else {
			// With nothing pending, the component stays enabled only when useEnableSound is set.
			this.enabled = useEnableSound;
		}
	}

}
