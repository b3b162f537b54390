/*
 * Shows the outcome of a unit evolution. SetResult stores the unit ID and a result code (0
 * failure, 1 success, 2 great success) and fills in the balloon and the result label. Page-in then
 * spawns a card effect and schedules the sound effects that match that code. Each sound coroutine
 * lowers BGM and raises SE around its clip, then restores volume, and page-out clears menu
 * selections, destroys the effect and restores volume again. SetResult has to run before page-in,
 * because StartEnhanceEffect reads the stored ID and code.
 */
using System.Collections.Generic;
using System.Collections;

using UnityEngine;

public class UnitEvolutionResultView : SubPageContent
{	
	[SerializeField] private MyRoomTop _MyRoomTop;												// 親向けの各種情報
	[SerializeField] private MenuBackgroundController _MenuBackground;							// 背景調整
	[SerializeField] private GameObject _EnhanceEffectPrefab;									// 強化成功エフェクト
	
	[SerializeField] private GameObject _BalloonPanel;											// バルーンパネル
	[SerializeField] private UILabel _BalloonComment;											// バルーンコメント

	[SerializeField]
	private float _FailedWaitTime = 0.2f;
	[SerializeField]
	private float _SuccessWaitTime = 0.5f;
	[SerializeField]
	private float _GreatSuccessWaitTime = 0.5f;
	[SerializeField]
	private float _GreatSuccess2WaitTime = 3.2f;
	
	[SerializeField] private UILabel _SuccessLabel;												// 強化成功ラベル
	
	[SerializeField] private SEAudioClip _SeClip_Failed;
	[SerializeField] private SEAudioClip _SeClip_Success;
	[SerializeField] private SEAudioClip _SeClip_GreatSuccess;
	[SerializeField] private SEAudioClip _SeClip_GreatSuccess2;

	private GameObject        _EffectInstance;	// エフェクトの一時キャッシュ
	private int               _MstUnitID;		// 対象ユニットのID
        private int               _Success;			//強化成功可否	
    private List<UnitRiseParameter> _RiseStack = new List<UnitRiseParameter>();		// 必殺技ステータス上昇の情報

	// BGM/SE切替用
	float _BeforeBgmVol;
	float _BeforeSeVol;
	bool _IsSoundtmpChange;

	public override void BeginPageIn(WinMoniker thisMoniker)
	{
		// Effect and sounds start as the page begins to slide in, using the values that SetResult
		// stored.
		StartEnhanceEffect();
	}

	public override void EndPageIn(WinMoniker thisMoniker)
	{
		
	}

	public override void BeginPageOut(WinMoniker thisMoniker)
	{
		MenuGameData.GetInstance().PickupUnitIDs.Clear();
		// 選択リストのクリア
		MenuGameData.GetInstance().SelectionClearSelectsAll();
		
		// Volume is restored here as well as at the end of each clip, so leaving the page does not
		// depend on a clip finishing.
		_MenuBackground.NextNormalType();
		EndEnhanceEffect();

		SoundVoltmpChangeReturn();
	}
	
	public override void EndPageOut(WinMoniker thisMoniker)
	{
		
	}
	
	public void StartEnhanceEffect()
	{
		// With an effect already present, a second call spawns nothing and plays no sound;
		// EndEnhanceEffect clears the reference so the next page-in creates a fresh one.
		if (_EffectInstance==null)
		{
			_EffectInstance = GameObject.Instantiate(_EnhanceEffectPrefab);
			_EffectInstance.transform.localPosition = new Vector3(100f, 0f, 0f);
			_EffectInstance.SetActive(true);
			MstUnit.Param param = MstUnit.instance.Search(_MstUnitID);

			CardEffectType effectType;
			// Any code other than 1 or 2 takes the failed branch, including values that SetResult
			// leaves unhandled.
			if(_Success==1)
			{
				effectType = CardEffectType.Success;
				StartCoroutine(OnPlaySE(_SeClip_Success, _SuccessWaitTime));
			}
			else if(_Success==2)
			{
				effectType = CardEffectType.GreatSuccess;
				// Great success plays two clips. The first passes false so volume stays lowered
				// between them, and only the second, which starts at 3.2 s by default, restores
				// it.
				StartCoroutine(OnPlaySE(_SeClip_GreatSuccess, _GreatSuccessWaitTime, false));
				StartCoroutine(OnPlaySE(_SeClip_GreatSuccess2, _GreatSuccess2WaitTime));
			}
			else
			{
				effectType = CardEffectType.Failed;
				StartCoroutine(OnPlaySE(_SeClip_Failed, _FailedWaitTime));
			}
			
			_EffectInstance.GetComponent<CardEffectView>().OpenView(param, gameObject, new Vector3(0f, 0.2f, 0f),effectType);
		}
	}
	
	private IEnumerator OnPlaySE(SEAudioClip clip, float waitTime, bool bgmReset=true)
	{
		// Example with BGM 0.8 and SE 0.5: after the wait, BGM drops to 0.16 and SE rises to 0.75
		// until the clip stops.
		yield return new WaitForSeconds(waitTime);
		SoundVoltmpChange(0.2f, 1.5f);
		clip.Play();
		// Polls once per frame until the clip has stopped.
		while (clip.IsPlaying())
		{
			yield return new WaitForEndOfFrame();
		}
		if (bgmReset) SoundVoltmpChangeReturn();
	}

	public void EndEnhanceEffect()
	{
		if (_EffectInstance != null)
		{
			GameObject.DestroyObject(_EffectInstance);
			_EffectInstance = null;
		}
	}	
	
	// ユニット個別項目を更新する
	public void SetResult(Unit unit, int isSuccess, string baloonComment)
	{
		// 対象ユニットのID
		_MstUnitID = unit.mst_id;
                // An isSuccess value outside 0 to 2 is still stored, but the balloon and label
                // keep their previous state.
                _Success = isSuccess;
            if (isSuccess == 2)
            {
                _BalloonPanel.SetActive(true);
                _BalloonComment.text = baloonComment;
                _SuccessLabel.text = "大成功";
            }
            else if (isSuccess == 1)
            {
                _BalloonPanel.SetActive(true);
                _BalloonComment.text = baloonComment;
                _SuccessLabel.text = "成功";
            }
            else if(isSuccess == 0)
            {
                // On failure the balloon is hidden and its text is never set, so baloonComment is
                // ignored.
                _BalloonPanel.SetActive(false);
                _SuccessLabel.text = "失敗";
            }
        }

	public void OnBackEvolutionClicked()
	{
		print("OnBackEnhanceClicked");
		EndEnhanceEffect();
		// Both buttons destroy the effect before asking MyRoomTop to switch pages; this one
		// returns to the evolution base view.
		_MyRoomTop.OnTroopsUnitEvolutionBaseViewClick(true);
	}
	
	public void OnCompleteEvolutionClicked()
	{
		print("OnCompleteEnhanceClicked");
		EndEnhanceEffect();
		_MyRoomTop.OnTroopsClick();
		
	}

	// 音量の強弱
	void SoundVoltmpChange(float bgmMag, float seMag)
	{
		// 現在値を保存
		float tmpBgm = SoundManager.GetInstance().BGMVolume;
		float tmpSe = SoundManager.GetInstance().SEVolume;
		// The current volumes are saved on every call, overwriting any pair saved earlier.
		_BeforeBgmVol = tmpBgm;
		_BeforeSeVol = tmpSe;
		_IsSoundtmpChange = true;
		Debug.Log("Change B="+_BeforeBgmVol+"/ S="+_BeforeSeVol);
		
		tmpBgm *= bgmMag;
		tmpSe *= seMag;
		// 比率変更
		SoundManager.GetInstance().BGMVolume = tmpBgm;
		SoundManager.GetInstance().SEVolume = tmpSe;
	}

	// ボリュームを戻す
	void SoundVoltmpChangeReturn()
	{
		// 読み込んでいなければそのまま
		if (GameOptionManager.GetGameOption() == null)
		{
			// 保存していた数値に戻す
			SoundManager.GetInstance().BGMVolume = _BeforeBgmVol;
			SoundManager.GetInstance().SEVolume = _BeforeSeVol;
			return;
		}
		// Option volumes are divided by 100, so an option value of 80 becomes a volume of 0.8.
		float volBGM = GameOptionManager.GetGameOption().GetVolumeBGM();
		float volSE = GameOptionManager.GetGameOption().GetVolumeSE();
		SoundManager.GetInstance().BGMVolume = volBGM / 100f;
		SoundManager.GetInstance().SEVolume = volSE / 100f;
	}
}
