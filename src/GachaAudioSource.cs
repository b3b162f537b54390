using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Gacha audio source.
/// </summary>
public class GachaAudioSource : MonoBehaviour {

	/// <summary>
	/// The audio source.
	/// </summary>
	private AudioSource _AudioSource;

	/// <summary>
	/// Gachas the voices.
	/// </summary>
	private List<VoiceAudioClip> _GachaVoices = new List<VoiceAudioClip>();



	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake()
	{
		this.GetAudioSource();
	}

	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	void OnDestroy()
	{
		this.Clear();
	}

	/// <summary>
	/// Gets the audio source.
	/// </summary>
	/// <returns>The audio source.</returns>
	public AudioSource GetAudioSource()
	{
		if( this._AudioSource == null ){
			this._AudioSource = this.GetComponent< AudioSource >();
		}
		
		return this._AudioSource;
	}

	/// <summary>
	/// Adds the voice clip.
	/// </summary>
	/// <param name="list">List.</param>
	/// <param name="voicename">Voicename.</param>
	void AddVoiceClip( List< VoiceAudioClip > list, string voicename )
	{
		// Empty voice ids add no clip.
		if( !string.IsNullOrEmpty( voicename ) )
		{
			// デフォルト audio clipの追加
			VoiceAudioClip audioClip = this.gameObject.AddComponent< VoiceAudioClip >();
			// Clip names carry the "Voice_" prefix; Play matches on the same prefixed name.
			audioClip.m_ClipName = "Voice_" + voicename;
			list.Add( audioClip );
			audioClip.PreLoad();
		}
	}


	/// <summary>
	/// Clear this instance.
	/// </summary>
	public void Clear()
	{
		// Each clip is cleared before the list is emptied; the components remain on the
		// GameObject.
		foreach( VoiceAudioClip audioClip in this._GachaVoices )
		{
			audioClip.Clear();
		}
		
		this._GachaVoices.Clear();
	}
	/// <summary>
	/// Add this instance.
	/// </summary>
	/// <param name="speech">Speech.</param>
	public void Add( MstGachaSpeech.Param speech )
	{
		if( speech != null )
		{
			this.AddVoiceClip( this._GachaVoices, speech.voiceId );
		}
	}

	/// <summary>
	/// Play the specified voiceID.
	/// </summary>
	/// <param name="voiceID">Voice I.</param>
	public void Play( string voiceID )
	{
		foreach( VoiceAudioClip audioClip in this._GachaVoices )
		{
			// Every clip with a matching name plays, so duplicate ids play together.
			if( audioClip.m_ClipName == "Voice_" + voiceID )
			{
				audioClip.Play();
			}
		}
	}
}
