/*
 * Shows an enlarged popup copy of a card that is already on screen. Initialize copies the source
 * card's visuals through Clone and writes its name and stats into the labels. It shows the icon
 * renderer only for unit and item cards and turns on the filter and the backlight. For a unit card
 * whose unit text entry has a gacha result voice, it preloads that clip and starts a coroutine
 * that waits for the load and then plays it. Update pulses the backlight alpha every frame, and
 * detail clicks are forwarded to the owner.
 */
using UnityEngine;
using System.Collections;

public class PopupPrizmCard : PrizmCardControl {
    [SerializeField]
    private StatusBaseParameters _Params;
    [SerializeField]
    private GameObject _BGFilter;
    [SerializeField]
    private UISprite _BGBacklight;
    [SerializeField]
    private UILabel _CardName;

    [SerializeField]
    private GameObject _Loading;

    private int _FrameCount = 0;
    private float _SinValue = 0.025f;

    private bool _IsVoicePlay;  //! Voice再生中フラグ

    [SerializeField]
    private VoiceAudioClip _VoiceClip;

    public bool LoadingEffect        { set { _Loading.SetActive( value ); } }

    void OnDestroy() { StopCoroutine( PlayVoice() ); }

    public virtual void Initialize(PrizmCardControl card, GameObject owner) {
        _Owner = owner;
        SetParams(card);
        if (card.CardType == PrizmCardType.Unit || card.CardType == PrizmCardType.Item) {
            _CardIcon.gameObject.SetActive(true);
        }
        else {
            _CardIcon.gameObject.SetActive(false);
        }
        if (_BGFilter != null) {
            _BGFilter.gameObject.SetActive(true);
        }

        // Restarting the frame count restarts the pulse: at frame 0 the sine is 0, so the alpha
        // starts at 1 - 1/6, about 0.83.
        _FrameCount = 0;
        if (_BGBacklight != null) {
            _BGBacklight.gameObject.SetActive(true);
            _BGBacklight.alpha = 1.0f;
        }

        gameObject.SetActive(true);

        LoadVoiceData( card );  // 　Voice 再生 ( データの読み込み開始 )
    }

    public void SetParams(PrizmCardControl card) {
        Clone(card);

        if (_CardName != null) {
            _CardName.text = card.Name;
        }
        if (_Params != null) {
            _Params.Hp = card.Life.ToString();
            _Params.Attack = card.Attack.ToString();
            _Params.Defense = card.Defense.ToString();
            _Params.Cost = card.Cost.ToString();
        }
    }

    void Update() {
        if (_BGBacklight != null) {
            _FrameCount++;
            // The sine term keeps (sin + 1) / 6 within 0 to 1/3, so the alpha moves between 1 and
            // about 0.67. One full cycle takes 2π / 0.025, about 251 frames; near frame 63 the
            // sine peaks and the alpha is lowest.
            _BGBacklight.alpha = 1.0f - (Mathf.Sin(_FrameCount * _SinValue) + 1.0f)/6.0f;
        }
    }

    public void OnCardDetailClicked() {
        if (_Owner != null) {
            // No SendMessageOptions are passed, so Unity's default requires a receiver and reports
            // an error if the owner has no OnCardDetailClicked method.
            _Owner.SendMessage("OnCardDetailClicked");
        }
    }

    /*! *************************************************************
    * @brief	カードに紐付いたボイスを読んでおく
    * @param	card
    * @return	なし
    ***************************************************************/
    private void LoadVoiceData( PrizmCardControl card )
    {
        if( _VoiceClip == null )
        {
            return;
        }

        if( card == null )
        {
            return;
        }

        // Only unit cards carry a voice, which is looked up by MasterID in the unit text master.
        if( card.CardType != PrizmCardType.Unit )
        {
            return;
        }

        MstUnitText.Param p = MstUnitText.instance.Search(card.MasterID);
        string voice_name = string.Empty;
        if (p != null) {
            voice_name = p.gachaResultVoice;
        }

        if( !string.IsNullOrEmpty( voice_name ) )
        {
            // The clip name is the master's voice name with a "Voice_" prefix.
            _VoiceClip.m_ClipName = "Voice_" + voice_name;
            _VoiceClip.PreLoad();
            Debug.Log( "voiceName:" +  _VoiceClip.m_ClipName );
            StartCoroutine( PlayVoice() );
        }
    }

    /*! *************************************************************
    * @brief	 ボイス再生処理
    * @return	なし
    ***************************************************************/
    private IEnumerator PlayVoice()
    {
        // Both this local copy and the clip name are checked before waiting, so nothing plays when
        // either is missing.
        VoiceAudioClip work = _VoiceClip;
        if( work == null )
        {
            Debug.LogWarning( "VoiceAudioClipが設定されていません" );
            yield break;
        }

        if( string.IsNullOrEmpty(work.m_ClipName) )
        {
            yield break;
        }

        // VoiceAudioClip ロード開始
        if( work.Loading() )
        {
            // ロード待ち
            while( !work.Loaded() )
            {
                // The loop checks once per frame until the clip reports it is loaded. If Loading()
                // returned false, the clip is never played.
                yield return new WaitForEndOfFrame();
            }

            work.Play();
            Debug.Log( "VoicePlay" );
        }

        yield return null;
    }
}
