/*
 * Edits sound and push-notification options on a clone of the saved GameOption. Open loads the
 * saved values into the sliders and mute icons. Every slider or mute handler updates the clone and
 * passes the value straight to SoundManager, so it can be heard at once. OnEnterClicked stores the
 * clone, saves it and applies it. Close applies the saved options again, so changes not confirmed
 * with OK are undone when the panel closes. Volumes are divided by 100 before they reach
 * SoundManager.
 */
using UnityEngine;

//設定画面のボリユームの変更
public class OptionSettingPanel : MonoBehaviour
{
    [SerializeField]
    UISlider _VolumeBGM;

    [SerializeField]
    UISlider _VolumeSE;

    [SerializeField]
    UISlider _VolumeVoice;
    
    [SerializeField]
    UISlider _PushNotification;

    [SerializeField]
    UISprite _MuteBGM;

    [SerializeField]
    UISprite _MuteSE;

    [SerializeField]
    UISprite _MuteVoice;

    [SerializeField]
    SEAudioClip _SeClip;

    /// <summary>
    /// Last SE value seen, so the sample sound plays only when a slider event actually changes the
    /// volume.
    /// </summary>
    [SerializeField]
    float _SeVolume_OLD;

    [SerializeField]
    VoiceAudioClip _VoiceClip;
    
    [SerializeField]
    float _VoiceVolume_OLD;

    /// <summary>
    /// Working copy, replaced by a fresh clone on every Open so edits always start from the saved
    /// state.
    /// </summary>
    GameOption _EditOption = new GameOption();

    public void Open()
    {   
        this.gameObject.SetActive(true);
        _EditOption = GameOptionManager.GetGameOption().Clone();
        this._VolumeBGM.value = _EditOption.GetSliderValue(VolumeType.BGM);
        this._VolumeSE.value = _EditOption.GetSliderValue(VolumeType.SE);
        this._VolumeVoice.value = _EditOption.GetSliderValue(VolumeType.Voice);
        this._PushNotification.value = _EditOption.PushNotification ? 1.0F : 0.0F;
        SetMuteBGM(_EditOption.MuteBGM);
        SetMuteSE(_EditOption.MuteSE);
        SetMuteVoice(_EditOption.MuteVoice);

        _SeVolume_OLD = _EditOption.GetSliderValue(VolumeType.SE);
        _VoiceVolume_OLD = _EditOption.GetSliderValue(VolumeType.Voice);
    }

    public void Close()
    {
        Debug.Log("Option Close");
        // Reads the saved options rather than _EditOption, which undoes any preview that OK did
        // not commit.
        float volBGM = GameOptionManager.GetGameOption().VolumeBGM / 100.0f;
        float volSE = GameOptionManager.GetGameOption().VolumeSE / 100.0f;
        float volVoice = GameOptionManager.GetGameOption().VolumeVoice / 100.0f;

        // Without a SoundManager every push to the audio is skipped; the panel still closes.
        if (SoundManager.GetInstance() != null)
        {
            SoundManager.GetInstance().BGMVolume = volBGM;
            SoundManager.GetInstance().SEVolume = volSE;
            SoundManager.GetInstance().VoiceVolume = volVoice;

            SoundManager.GetInstance()._BGM_Mute = GameOptionManager.GetGameOption().MuteBGM;
            SoundManager.GetInstance()._SE_Mute = GameOptionManager.GetGameOption().MuteSE;
            SoundManager.GetInstance()._Voice_Mute = GameOptionManager.GetGameOption().MuteVoice;
        }

        this.gameObject.SetActive(false);
    }

    private void SetMuteBGM(bool mute)
    {
        // Keeps the option flag and the icon's active state in step, because the toggle handlers
        // flip whatever the icon shows.
        _EditOption.MuteBGM = mute;
        _MuteBGM.gameObject.SetActive(mute);
    }
    
    private void SetMuteSE(bool mute)
    {
        _EditOption.MuteSE = mute;
        _MuteSE.gameObject.SetActive(mute);
    }

    private void SetMuteVoice(bool mute)
    {
        _EditOption.MuteVoice = mute;
        _MuteVoice.gameObject.SetActive(mute);
    }

    public void OnBGMMute()
    {
        SetMuteBGM(!_MuteBGM.gameObject.activeSelf);

        if (SoundManager.GetInstance() != null)
        {
            SoundManager.GetInstance()._BGM_Mute = _EditOption.MuteBGM;
        }
    }

    public void OnSEMute()
    {
        SetMuteSE(!_MuteSE.gameObject.activeSelf);

        if (SoundManager.GetInstance() != null)
        {
            SoundManager.GetInstance()._SE_Mute = _EditOption.MuteSE;
            // Plays the SE sample right after the toggle.
            _SeClip.Play();
        }
    }

    public void OnVoiceMute()
    {
        SetMuteVoice(!_MuteVoice.gameObject.activeSelf);

        if (SoundManager.GetInstance() != null)
        {
            SoundManager.GetInstance()._Voice_Mute = _EditOption.MuteVoice;
        }
    }

    //#### スライダー操作 ####################################

    public void OnBGMSliderChange()
    {
        // UIProgressBar.current is the slider that raised this event; the option converts its
        // value into the stored volume, which is read back and divided by 100.
        _EditOption.SetVolumeFromSliderValue(VolumeType.BGM, UIProgressBar.current.value);

        float vol = _EditOption.VolumeBGM / 100.0f;

        if (SoundManager.GetInstance() != null)
        {
            SoundManager.GetInstance().BGMVolume = vol;
        }
    }

    public void OnSESliderChange()
    {
        _EditOption.SetVolumeFromSliderValue(VolumeType.SE, UIProgressBar.current.value);

        float vol = _EditOption.VolumeSE / 100.0f;

        if (SoundManager.GetInstance() != null)
        {
            SoundManager.GetInstance().SEVolume = vol;
            // Repeated events at the same value play no sample.
            if (_SeVolume_OLD != vol)
            {
                _SeClip.Play();
            }
        }

        _SeVolume_OLD = vol;
    }

    public void OnVoiceSliderChange()
    {
        _EditOption.SetVolumeFromSliderValue(VolumeType.Voice, UIProgressBar.current.value);

        float vol = _EditOption.VolumeVoice / 100.0f;

        if (SoundManager.GetInstance() != null)
        {
            SoundManager.GetInstance().VoiceVolume = vol;
            if (_VoiceVolume_OLD != vol)
            {
                _VoiceClip.Play();
            }
            SoundManager.GetInstance().VoiceVolume = vol;
        }

        _VoiceVolume_OLD = vol;
    }

    //プッシュ通知のスライダー操作
    public void OnPushNotificationSliderChange()
    {
        print("UISlider.current.value :" + UIProgressBar.current.value);
        // The notification slider works as a switch, with values above 0.5 meaning on; it changes
        // only the working copy until OK.
        _EditOption.PushNotification = UIProgressBar.current.value > 0.5F ? true : false; 
    }

    //#### OKボタンのハンドラ ################################

    public void OnEnterClicked()
    {
        // Commits the working copy and then writes it to storage.
        GameOptionManager.SetGameOption(_EditOption);
        GameOptionManager.instance.SaveData();

        print("VolumeBGM:" + GameOptionManager.GetGameOption().VolumeBGM);
        print("VolumeSE:" + GameOptionManager.GetGameOption().VolumeSE);
        print("VolumeVoice:" + GameOptionManager.GetGameOption().VolumeVoice);
        print("PushNotification:" + GameOptionManager.GetGameOption().PushNotification);

        // Applies the committed values so SoundManager matches what was saved.
        float volBGM = GameOptionManager.GetGameOption().VolumeBGM / 100.0f;
        float volSE = GameOptionManager.GetGameOption().VolumeSE / 100.0f;
        float volVoice = GameOptionManager.GetGameOption().VolumeVoice / 100.0f;

        if (SoundManager.GetInstance() != null)
        {
            SoundManager.GetInstance().BGMVolume = volBGM;
            SoundManager.GetInstance().SEVolume = volSE;
            SoundManager.GetInstance().VoiceVolume = volVoice;

            SoundManager.GetInstance()._BGM_Mute = GameOptionManager.GetGameOption().MuteBGM;
            SoundManager.GetInstance()._SE_Mute = GameOptionManager.GetGameOption().MuteSE;
            SoundManager.GetInstance()._Voice_Mute = GameOptionManager.GetGameOption().MuteVoice;
        }
    }
}
