/*
 * Picks and plays a character's spoken line for a gacha pull. Initalize filters the speech master
 * list by pull count and rarity and splits the matches by scene. It keeps one random speech each
 * from scenes 1 and 2 and queues them on the audio source. Play shows the queued speech for a
 * scene with a typewriter effect, plays its voice and loads the speaker's face icon. Stop and
 * OnDestroy clear the icon and unlink the load callback.
 */
using UnityEngine;
using System.Collections.Generic;

public class GachaSpeechController : MonoBehaviour
{
	public enum GachaCountType
	{
		Single = 1,
		Multi = 10
	}
	[SerializeField]
	private UIIcon _IconFace;
	[SerializeField]
	private UITypewriter _Typewriter;
	[SerializeField]
	private GachaAudioSource _AudioSource;

	private MstGachaSpeech.Param _PickupSpeech;
	private List<MstGachaSpeech.Param> _SpeechParams = new List<MstGachaSpeech.Param>();

	public int MstUnitID
	{
		// Returns fixed fallback IDs until a speech has been picked.
		get { return _PickupSpeech == null ? 45000 : _PickupSpeech.mstUnitId; }
	}

	public int MstAvatarWholeID
	{
		get { return _PickupSpeech == null ? 100790 : _PickupSpeech.mstWholeId; }
	}

	public int MstAvatarHeadID
	{
		get { return _PickupSpeech == null ? 300170 : _PickupSpeech.mstHeadId; }
	}

	public void Initalize(int count, int rare)
	{
		List<MstGachaSpeech.Param> _Params_Navi = new List<MstGachaSpeech.Param>();
		List<MstGachaSpeech.Param> _Params_NotNavi = new List<MstGachaSpeech.Param>();
		bool multi = count > 1;
		foreach (MstGachaSpeech.Param param in MstGachaSpeech.instance.list)
		{
			// && binds tighter than ||, so this matches a multi pull against any numberOfTimes of
			// 2 or more, or a single pull against exactly 1, in both cases with rare inside
			// rareMin..rareMax inclusive.
			if (multi && param.numberOfTimes >= 2
				&& rare >= param.rareMin
			    && rare <= param.rareMax ||
			    !multi && param.numberOfTimes == (int) GachaCountType.Single
			    && rare >= param.rareMin
			    && rare <= param.rareMax)
			{
				if (param.scene == 1)
				{
					_Params_Navi.Add(param);
				}
				else if (param.scene == 2)
				{
					_Params_NotNavi.Add(param);
				}
			}
		}

		int rand = 0;

		_SpeechParams.Clear();
		_AudioSource.Clear();

		if (0 < _Params_Navi.Count)
		{
			rand = Random.Range(0, _Params_Navi.Count);
			print("rand:" + rand);
			_SpeechParams.Add(_Params_Navi[rand]);
			// _PickupSpeech is replaced only when a scene-1 speech matched; otherwise it keeps the
			// speech from an earlier call.
			_PickupSpeech = _Params_Navi[rand];
		}
		if (0 < _Params_NotNavi.Count)
		{
			rand = Random.Range(0, _Params_NotNavi.Count);
			_SpeechParams.Add(_Params_NotNavi[rand]);
		}

		foreach (MstGachaSpeech.Param _speech in _SpeechParams)
		{
			print(_speech.text);
			_AudioSource.Add(_speech);
		}
	}

	public void Play(int sceneID)
	{
		foreach (MstGachaSpeech.Param _speech in _SpeechParams)
		{
			// When no queued speech has this scene, the previous pickup is shown again.
			if (_speech.scene == sceneID)
			{
				_PickupSpeech = _speech;
			}
		}

		if (_PickupSpeech != null)
		{
			_Typewriter.Reset();
			_Typewriter.text = _PickupSpeech.text;
			_AudioSource.Play(_PickupSpeech.voiceId);
			gameObject.SetActive(true);

			IconManager.GetInstance().LoadIcon(
				ResourceNames.UnitIcon(_PickupSpeech.mstUnitId), "face", new IconData.OnLoadIcon(OnLoadIcon));
		}
	}

	public void Stop()
	{
		_Typewriter.Complete();
		_IconFace.IconDataRef = null;
		IconManager.GetInstance().DelegateUnlink(new IconData.OnLoadIcon(OnLoadIcon));
		gameObject.SetActive(false);
	}

	private void OnDestroy()
	{
		if (_IconFace != null)
		{
			_IconFace.IconDataRef = null;
		}
		IconManager.GetInstance().DelegateUnlink(new IconData.OnLoadIcon(OnLoadIcon));
	}

	private void OnLoadIcon(IconDataRef icon)
	{
		if (icon != null)
		{
			icon.Data.SetFaceOnly(true);
			_IconFace.IconDataRef = icon;
		}
	}
}
