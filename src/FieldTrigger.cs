/*
 * A trigger volume that reacts when units enter and leave its collider. On entry it shows fairy
 * speech or speech balloons, plays voices, and can also play a stage movie, disable the control
 * panel and spawn a popup. Init reads the MessageData properties, so it must run after they are
 * set, or no voices are registered. Both trigger handlers check the per-message data in a fixed
 * order: fairy, then leader, then the NPC list. The first match returns, so the type-based switch
 * runs only when none of them matched. OnTriggerExit follows the same order to hide messages shown
 * with duration -1, undo the control-panel disable and remove the popup.
 */
using UnityEngine;
using System.Collections;

public class FieldTrigger : MonoBehaviour
{
	public int triggerId;
	/// <summary>
	/// Picks the switch branch: Fairy reacts to the leader unit, Npc to an NPC whose entryUnit.id
	/// equals id.
	/// </summary>
	public TriggerType type;

	/// <summary>
	/// In the Fairy branch this is the icon id passed to ShowFairySpeech; in the Npc branch it is
	/// compared with entryUnit.id.
	/// </summary>
	public int id;
	/// <summary>
	/// Limits only the stage movie and the type-based message; the popup and the control-panel
	/// disable have their own one-time flags.
	/// </summary>
	public bool onlyOnce;
	public int fontSize;

	public string message;

    public GameObject popUpPrefab;

	public bool disableController;

	bool playedMessage;
	bool playedDemo;
	bool playedPopup;
	/// <summary>
	/// Set on the first matching exit; after that, neither enter nor exit touches the control-panel
	/// counter again.
	/// </summary>
	bool playedDisableController;

	public StageMovie stageMovie { get; set; }
	public MessageData fairyMessageData { get; set; }
	public MessageData leaderMessageData { get; set; }
	public MessageData[] npsMessageDatas { get; set; }

	GameObject popUpInstance;
	UnitAudioSource unitAudio;

	public enum TriggerType
	{
		Fairy,
		Npc,
	}

	/// <summary>
	/// duration defaults to 2 seconds; a value of -1 marks a message that OnTriggerExit hides when
	/// the unit leaves.
	/// </summary>
	public class MessageData
	{
		public int id;
		public string message;
		public string voice;
		public bool onlyOnce;
		/// <summary>
		/// Set on every matching entry, even when onlyOnce stopped the message from showing.
		/// </summary>
		public bool played;
		public float duration = 2.0f;	
	}

	/// <summary>
	/// Builds the audio child only if at least one message has a non-empty voice. It then registers
	/// the voice of every non-null entry with UnitAudioSource.
	/// </summary>
	public void Init()
	{
		// 音声が設定されているか
		bool has_voice = false;
		// The |= keeps has_voice true once any entry sets it.
		if( fairyMessageData != null		){	has_voice |= ( ! string.IsNullOrEmpty( fairyMessageData.voice)	);	}
		if( leaderMessageData != null		){	has_voice |= ( ! string.IsNullOrEmpty( leaderMessageData.voice)	);	}
		if( npsMessageDatas   != null		)
		{	foreach( var data in npsMessageDatas	)
			{	has_voice |= ( ! string.IsNullOrEmpty( data.voice)	);	}
		}

		if( has_voice == true ){
			// Reuses an existing UnitAudioSource, so a second Init adds voices to the same child
			// instead of creating another.
			if( unitAudio == null )
			{
				GameObject audioObject = new GameObject("AudioSource");
				audioObject.transform.parent = this.transform;
				audioObject.transform.localPosition = Vector3.zero;
				audioObject.transform.localRotation = Quaternion.identity;
				audioObject.transform.localScale = Vector3.one;
				AudioSource source = audioObject.AddComponent<AudioSource>();
				source.dopplerLevel = 0.0f;
				source.rolloffMode = AudioRolloffMode.Linear;
				// Linear rolloff between 10 and 100 units, with doppler off, so the voice volume
				// depends only on distance.
				source.minDistance = 10.0f;
				source.maxDistance = 100.0f;
				unitAudio = audioObject.AddComponent<UnitAudioSource>();
			}
			if( fairyMessageData != null
			)		{	unitAudio.AddVoice( fairyMessageData.voice);	}
			if( leaderMessageData != null
			)		{	unitAudio.AddVoice( leaderMessageData.voice);	}
			if( npsMessageDatas != null
			)		
			{	foreach( var data in npsMessageDatas	)
				{	unitAudio.AddVoice( data.voice);	}
			}
		}
	}

	void OnTriggerEnter(Collider collider)
	{
		// FindInParents searches up from the collider, so a collider on a child of a unit still
		// finds its UnitController.
		UnitController unitController = NGUITools.FindInParents<UnitController>(collider.transform);
        if (unitController == null)
            return;

		// Fairy data takes priority for the leader. The leader branch below is reached only when
		// this data is null or its message is empty.
		if( fairyMessageData != null
		&&  unitController.isLeader == true
		&&	! string.IsNullOrEmpty( fairyMessageData.message) 
		){
			if( ! fairyMessageData.onlyOnce	||  ! fairyMessageData.played ){
				// The hash of the text is the message id; OnTriggerExit compares it with the
				// speech currently shown, so it hides only this message.
				ShowFairySpeech(fairyMessageData.message, fontSize, fairyMessageData.duration, fairyMessageData.id, fairyMessageData.message.GetHashCode());
				if( unitAudio != null ){	unitAudio.PlayVoice( fairyMessageData.voice);	}
			}
			fairyMessageData.played = true;
			// Returning here keeps the type-based switch from also firing for the same entry.
			return;
		}
		else
		if( leaderMessageData != null
		&&  unitController.isLeader == true
		&&	! string.IsNullOrEmpty( leaderMessageData.message) 
		){
			if( ! leaderMessageData.onlyOnce	||  ! leaderMessageData.played ){
				StageInterfaceController.instance.ShowSpeechBalloon(unitController.cachedTransform, unitController.mstUnit.id, leaderMessageData.message, fontSize, leaderMessageData.duration);
				if( unitAudio != null ){	unitAudio.PlayVoice( leaderMessageData.voice);	}
			}
			leaderMessageData.played = true;
			return;
		}
		else
		if( npsMessageDatas != null
		){
			foreach( var data in npsMessageDatas	){
				if( unitController.isNpc == true &&  unitController.entryUnit.id == data.id 
				&&	! string.IsNullOrEmpty( data.message) 
				){
					if( ! data.onlyOnce	||  ! data.played ){
						StageInterfaceController.instance.ShowSpeechBalloon(unitController.cachedTransform, unitController.mstUnit.id, data.message, fontSize, data.duration);
						if( unitAudio != null ){	unitAudio.PlayVoice( data.voice);	}
					}
					data.played = true;
					return;
				}
			}
		}

		switch(type)
		{
		case TriggerType.Fairy:
			if(unitController.isLeader)
			{
				// Increments on each entry until the first exit sets playedDisableController; the
				// exit handler makes the matching decrement.
				if(disableController && !playedDisableController)
				{
					StageInterfaceController.instance.IncDisableControlPanelCount();
				}

				if(stageMovie != null)
				{
					if(!onlyOnce || !playedDemo)
					{
						// The current move is cancelled before the movie starts.
						StageInterfaceController.instance.MoveCancel();
						StageMovieController.instance.Play(stageMovie, 1.0f, false, true, false);
					}

					playedDemo = true;
				}

				if(!string.IsNullOrEmpty(message))
				{
					if(!onlyOnce || !playedMessage)
					{
						// Duration -1 keeps the speech up until the exit handler hides it. Because
						// the movie was started just above, DoShowFairySpeech delays this speech
						// until the movie ends.
						ShowFairySpeech(message, fontSize, -1.0f, id, message.GetHashCode());
					}

					playedMessage = true;
				}

				// playedPopup is never reset, so the popup is created at most once per trigger.
				// Exit destroys it.
				if(popUpPrefab != null && !playedPopup)
				{
					playedPopup = true;
					popUpInstance = GameObject.Instantiate(popUpPrefab);
				}
			}

			
			break;

        case TriggerType.Npc:

            if( unitController.isNpc
            &&  unitController.entryUnit.id == id )
			{
                if (disableController && !playedDisableController)
                {
                    StageInterfaceController.instance.IncDisableControlPanelCount();
                }

                if (stageMovie != null)
                {
                    if (!onlyOnce || !playedDemo)
                    {
                        StageInterfaceController.instance.MoveCancel();
                        StageMovieController.instance.Play(stageMovie, 1.0f, false, true, false);
                    }

                    playedDemo = true;
                }

				if(!string.IsNullOrEmpty(message))
				{
					if(!onlyOnce || !playedMessage)
					{
						StageInterfaceController.instance.ShowSpeechBalloon(unitController.cachedTransform, unitController.mstUnit.id, message, fontSize, -1.0f);
					}

					playedMessage = true;
				}

                if (popUpPrefab != null && !playedPopup)
                {
                    playedPopup = true;
                    popUpInstance = GameObject.Instantiate(popUpPrefab);
                }
            }

            break;
		}
	}

	/// <summary>
	/// StopAllCoroutines drops any earlier speech still waiting on a movie, so only the latest
	/// request is shown.
	/// </summary>
	void ShowFairySpeech(string text, int fontSize, float time, int iconId, int messageID)
	{
		StopAllCoroutines();
		StartCoroutine(DoShowFairySpeech(text, fontSize, time, iconId, messageID));
	}

	IEnumerator DoShowFairySpeech(string text, int fontSize, float time, int iconId, int messageID)
	{
		// Polls once per frame while a stage movie is playing.
		while(StageMovieController.instance.Playing)
			yield return null;
		
		StageInterfaceController.instance.ShowFairySpeech(text, fontSize, time, iconId, messageID);
	}

	void OnTriggerExit(Collider collider)
	{
		UnitController unitController = NGUITools.FindInParents<UnitController>(collider.transform);
        if (unitController == null)
            return;

		if( fairyMessageData != null
		&&  unitController.isLeader == true
		&&	! string.IsNullOrEmpty( fairyMessageData.message) 
		){
			// Only messages with duration -1 are hidden here; timed ones expire on their own.
			if( fairyMessageData.duration == -1.0f)
			{
				// Also cancels a speech still waiting for a movie, so it cannot appear after the
				// unit has left.
				StopAllCoroutines();
				if(fairyMessageData.message.GetHashCode() == StageInterfaceController.instance.ShowingFairySpeechMessageID())
					StageInterfaceController.instance.HideFairySpeech();
			}
			return;
		}
		else
		if( leaderMessageData != null
		&&  unitController.isLeader == true
		&&	! string.IsNullOrEmpty( leaderMessageData.message) 
		){
			if( leaderMessageData.duration == -1.0f)
			{
				StopAllCoroutines();
				StageInterfaceController.instance.HideSpeechBalloon(unitController.cachedTransform);
			}
			return;
		}
		else
		if( npsMessageDatas != null
		){
			foreach( var data in npsMessageDatas	){
				if( unitController.isNpc == true &&  unitController.entryUnit.id == data.id 
				&&	! string.IsNullOrEmpty( data.message)
				){
					if( data.duration == -1.0f)
					{
						StopAllCoroutines();
						StageInterfaceController.instance.HideSpeechBalloon(unitController.cachedTransform);
					}
					return;
				}
			}
		}

		switch(type)
		{
		case TriggerType.Fairy:
			if(unitController.isLeader)
			{
				// Pairs with the increment on entry. Setting playedDisableController makes later
				// entries and exits skip the counter.
				if(disableController)
				{
					if(!playedDisableController)
					{
						StageInterfaceController.instance.DecDisableControlPanelCount();
					}

					playedDisableController = true;
				}

				if(!string.IsNullOrEmpty(message))
				{
					// The type-based message was shown with duration -1, so it is always hidden on
					// exit. The hash check leaves other triggers' speech alone.
					StopAllCoroutines();
					if(message.GetHashCode() == StageInterfaceController.instance.ShowingFairySpeechMessageID())
						StageInterfaceController.instance.HideFairySpeech();
				}

				// The popup is removed on exit, and playedPopup stays true, so it is not created
				// again.
				if(popUpInstance != null)
				{
					GameObject.Destroy(popUpInstance);
					popUpInstance = null;
				}
			}

			break;
        case TriggerType.Npc:

            if( unitController.isNpc
            &&  unitController.entryUnit.id == id)
            {
                if (disableController)
                {
                    if (!playedDisableController)
                    {
                        StageInterfaceController.instance.DecDisableControlPanelCount();
                    }

                    playedDisableController = true;
                }

				if(!string.IsNullOrEmpty(message))
				{
					StopAllCoroutines();
					StageInterfaceController.instance.HideSpeechBalloon(unitController.cachedTransform);
				}
                if (popUpInstance != null)
                {
                    GameObject.Destroy(popUpInstance);
                    popUpInstance = null;
                }
            }

            break;
		}
	}
}
