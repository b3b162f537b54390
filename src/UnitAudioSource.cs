/*
 * Plays one unit's voices. Init reads the unit's text master entry and, for each non-empty voice
 * name, adds a preloaded VoiceAudioClip component named with a "Voice_" prefix, grouped by
 * situation. The Play methods pick a random clip from their group; attack and damage voices also
 * pass a percent chance and play after a delay through a coroutine. Extra named voices are
 * registered with AddVoice and played by name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UnitAudioSource : MonoBehaviour 
{
	private AudioSource                m_AudioSource;
	/// <summary>
	/// Percent chance from 0 to 100: Random.Range(0, 100) returns 0–99, so 30 plays about 30% of
	/// the time.
	/// </summary>
	private int                      m_AttackVoiceFreq;
	private int                      m_DamageVoiceFreq;

	/// <summary>
	/// Start empty so every Play method does nothing until Init fills them.
	/// </summary>
	private VoiceAudioClip[]			m_SortieVoices = new VoiceAudioClip[0];
	private VoiceAudioClip[]			m_SkillVoices  = new VoiceAudioClip[0];
	private VoiceAudioClip[]			m_DeadVoices   = new VoiceAudioClip[0];
	private VoiceAudioClip[]			m_AttackVoices = new VoiceAudioClip[0];
	private VoiceAudioClip[]			m_DamageVoices = new VoiceAudioClip[0];
	private VoiceAudioClip[]			m_EtsVoices    = new VoiceAudioClip[0];

	void Awake()
	{
		GetAudioSource();
	}

	public AudioSource GetAudioSource()
	{
		if( m_AudioSource == null )
		{
			m_AudioSource = GetComponent< AudioSource >();
		}
		return m_AudioSource;
	}

	private void AddVoiceClip( List< VoiceAudioClip > list , string voicename )
	{
		if( !string.IsNullOrEmpty( voicename ) )
		{
			// Every voice is its own component on this GameObject, loaded ahead at creation.
			VoiceAudioClip clip = gameObject.AddComponent< VoiceAudioClip >();
			clip.m_ClipName = "Voice_" + voicename;
			list.Add( clip );
			clip.PreLoad();
		}
	}

	public void Init( UnitControllerBase unit )
	{
		MstUnitText.Param mstUnitText = MstUnitText.instance.Search( unit.mstUnit.id );
		// With no text entry, every group keeps its earlier contents and chance.
		if( mstUnitText != null )
		{
			List< VoiceAudioClip > list = new List< VoiceAudioClip >();

			AddVoiceClip( list , mstUnitText.voiceSortieA );
			AddVoiceClip( list , mstUnitText.voiceSortieB );
			AddVoiceClip( list , mstUnitText.voiceSortieC );
			m_SortieVoices = list.ToArray();
			// ToArray copies, so clearing and reusing the list leaves the stored array unchanged.
			list.Clear();

			AddVoiceClip( list , mstUnitText.voiceSkillA );
			AddVoiceClip( list , mstUnitText.voiceSkillB );
			AddVoiceClip( list , mstUnitText.voiceSkillC );
			m_SkillVoices = list.ToArray();
			list.Clear();

			AddVoiceClip( list , mstUnitText.voiceDeadA );
			AddVoiceClip( list , mstUnitText.voiceDeadB );
			AddVoiceClip( list , mstUnitText.voiceDeadC );
			m_DeadVoices = list.ToArray();
			list.Clear();

			AddVoiceClip( list , mstUnitText.voiceAttackA );
			AddVoiceClip( list , mstUnitText.voiceAttackB );
			AddVoiceClip( list , mstUnitText.voiceAttackC );
			m_AttackVoices = list.ToArray();
			m_AttackVoiceFreq = mstUnitText.attackVoiceFreq;
			list.Clear();

			AddVoiceClip( list , mstUnitText.voiceDamageA );
			AddVoiceClip( list , mstUnitText.voiceDamageB );
			AddVoiceClip( list , mstUnitText.voiceDamageC );
			m_DamageVoices = list.ToArray();
			m_DamageVoiceFreq = mstUnitText.damageVoiceFreq;
		}
	}

	public void AddVoice( string voicename )
	{
		if( string.IsNullOrEmpty( voicename ) )
		{
			return;
		}
		
		string clipName = "Voice_" + voicename;
		
		// Looks up by prefixed clip name, so registering the same voice twice adds nothing.
		if( null == System.Array.Find( m_EtsVoices , ( VoiceAudioClip it ) => { return it.m_ClipName == clipName; } ) )
		{
			List< VoiceAudioClip > list = new List< VoiceAudioClip >( m_EtsVoices );
			AddVoiceClip( list , voicename );
			m_EtsVoices = list.ToArray();
		}
	}

	public void PlaySortie()
	{
		if( 0 < m_SortieVoices.Length )
		{
			// Uses the clip's parameterless Play, unlike the dead, attack and damage voices, which
			// pass this unit's AudioSource.
			m_SortieVoices[ Random.Range( 0 , m_SortieVoices.Length ) ].Play();
		}
	}

	public void PlaySkill()
	{
		if( 0 < m_SkillVoices.Length )
		{
			m_SkillVoices[ Random.Range( 0 , m_SkillVoices.Length ) ].Play();
		}
	}

	public void PlayDead()
	{
		if( 0 < m_DeadVoices.Length )
		{
			m_DeadVoices[ Random.Range( 0 , m_DeadVoices.Length )].Play(m_AudioSource);
		}
	}

	IEnumerator DelayedPlay( VoiceAudioClip clip , float delay )
	{
		// The wait is requested by real-time seconds, and the clip is chosen before the delay
		// starts.
		yield return StartCoroutine( JsonRpc.WaitForSecondsRealtime( delay ) );
		clip.Play( m_AudioSource );
	}

	public void PlayAttack( bool forcePlay )
	{
		// forcePlay skips the chance roll, so a frequency of 0 plays only when forced.
		if( Random.Range( 0 , 100 ) < m_AttackVoiceFreq || forcePlay )
		{
			// The delay is read at call time and falls back to 0 when no UnitParam instance
			// exists.
			float delay = UnitParam.instance != null ? UnitParam.instance.attackVoiceDelay : 0f;
			if( 0 < m_AttackVoices.Length )
			{
				StartCoroutine( DelayedPlay( m_AttackVoices[ Random.Range( 0 , m_AttackVoices.Length ) ] , delay ) );
			}
		}
	}

	public void PlayDamage( bool forcePlay )
	{
		if( Random.Range( 0 , 100 ) < m_DamageVoiceFreq || forcePlay )
		{
			float delay = UnitParam.instance != null ? UnitParam.instance.damageVoiceDelay : 0f;
			if( 0 < m_DamageVoices.Length )
			{
				StartCoroutine( DelayedPlay( m_DamageVoices[ Random.Range( 0 , m_DamageVoices.Length )] , delay ) );
			}
		}
	}

	public void PlayVoice( string voicename )
	{
		if( string.IsNullOrEmpty( voicename ))
		{
			return;
		}

		string clipName = "Voice_" + voicename;

		// Finds only voices registered through AddVoice, not the ones loaded by Init.
		VoiceAudioClip clip = System.Array.Find( m_EtsVoices , ( VoiceAudioClip it ) => { return it.m_ClipName == clipName; } );
		if( clip != null )
		{
            clip.Play(m_AudioSource);
        }
	}

	public void PlayVoice2D( string voicename )
	{
		if( string.IsNullOrEmpty( voicename ))
		{
			return;
		}

		string clipName = "Voice_" + voicename;
		
		VoiceAudioClip clip = System.Array.Find( m_EtsVoices , ( VoiceAudioClip it ) => { return it.m_ClipName == clipName; } );
		if( clip != null )
		{
			// Same lookup as PlayVoice but calls Play without this unit's AudioSource.
			clip.Play();
		}
	}
}
