/*
 * Plays the entry cut-in when a unit enters. The single instance hides itself on Awake. Fire
 * reactivates it, restarts its effects on unscaled time and clones the unit model into unitRoot.
 * It then shows the unit title, name and entry words, plays the sortie voice and the model's
 * cut-in clip, and dresses a prism card with the rarity frame. The card's character picture
 * arrives later through OnLoadCard.
 */
using UnityEngine;

public class UnitEnter : MonoBehaviour
{
    public static UnitEnter instance { get; private set; }

    [SerializeField]
    Prizm m_IcnPrizm;
    IconDataRef m_CardData;

    public Transform unitRoot;
    public UILabel label;
    public UITypewriter message;
    public GameObject messageParent;

    /// <summary>
    /// Cache of card frame prefabs, one slot per rarity 1 to 8, each filled on first use.
    /// </summary>
    GameObject[] m_UICardDataGo = new GameObject[8];

    void Awake()
    {
        instance = this;
        // Stays hidden until Fire is called.
        gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        Prizm.Clear(m_IcnPrizm);
        m_CardData = null;
        IconManager.GetInstance().DelegateUnlink(OnLoadCard);
    }

    public void Fire(UnitController target)
    {
        gameObject.SetActive(true);
        
        // Clears the model of any earlier entry before the new one is cloned in.
        Util.DeleteAllChildren(unitRoot);

        // Sequenceの途中でTimeScaleを変化させられると動きがおかしくなるので
        // RealTimeに更新するよう対応
        foreach (Animation anim in GetComponentsInChildren<Animation>()) {
            RealTimeAnimation rta = anim.gameObject.GetComponent<RealTimeAnimation>();
            if (null == rta)
            {
                anim.gameObject.AddComponent<RealTimeAnimation>();
            }

            anim.Play();
        }
        foreach (ParticleSystem particle in GetComponentsInChildren<ParticleSystem>()) {
            RealTimeParticle rtp = particle.gameObject.GetComponent<RealTimeParticle>();
            if (null == rtp)
            {
                particle.gameObject.AddComponent<RealTimeParticle>();
            }

            particle.Play();
        }
        foreach (Animator anim in GetComponentsInChildren<Animator>()) {
            // Animators switch to unscaled time for the same reason the Animation and particle
            // components get real-time helpers.
            anim.updateMode = AnimatorUpdateMode.UnscaledTime;
            anim.Play("UnitEnterChar");
        }

        // This local shadows the static instance property for the rest of Fire.
        GameObject instance = target.CloneModel();
        if (instance == null)
        {
            // With no clone, the effects still play, but the label, message, voice and card keep
            // their previous state.
            return;
        }

        label.text = target.mstUnit.title + "\n" + target.mstUnit.name;

        string words = string.Empty;

        // The player's leader (or its summon entry) uses the user's own entry words and a friend
        // uses the friend's comment. Anything still empty falls back to the unit's sortie line
        // from master data.
        if (target.entryUnit.type == EntryUnit.ENTRYTYPE.PLAYER || target.entryUnit.type == EntryUnit.ENTRYTYPE.SUMMON)
        {
            if (Player.user.leader_unit_id == target.entryUnit.id)
            {
                words = Player.user.entry_words;
            }
        }
        else if (target.entryUnit.type == EntryUnit.ENTRYTYPE.FRIEND)
        {
            Friend friend = Player.SearchFriend(target.entryUnit.id);
            if (friend != null)
            {
                words = friend.comment;
            }
        }
        if (string.IsNullOrEmpty(words))
        {
            MstUnitText.Param text = MstUnitText.instance.Search(target.mstUnit.id);
            if (text != null)
            {
                words = text.sortie;
            }
        }
        // The typewriter is reset before the new text is set, and the bubble is hidden when there
        // are no words.
        message.Reset();
        message.text = words;
        if (string.IsNullOrEmpty(words))
            messageParent.SetActive(false);
        else
            messageParent.SetActive(true);

        target.unitAudio.PlaySortie();
        
        instance.transform.parent        = unitRoot;
        instance.transform.localPosition = Vector3.zero;
        instance.transform.localRotation = Quaternion.identity;
        instance.transform.localScale    = Vector3.one;

        // Puts the clone on the GUI layer so the UI camera draws it.
        NGUITools.SetLayer(instance, LayerSettings.GUI);

        Animation anime = instance.GetComponentInChildren<Animation>();
        if (anime == null)
        {
            // Without an Animation component, Fire stops here and the card is not updated.
            return;
        }
        RealTimeAnimation rt = instance.GetComponent<RealTimeAnimation>();
        if (null == rt)
        {
            instance.AddComponent<RealTimeAnimation>();
        }

        anime.Play(Util.ClipName(target.normalMotion.cutin));


        m_CardData = null;
        MeshRenderer mr = m_IcnPrizm.gameObject.GetComponent<MeshRenderer>();
        Material[] mat = mr.materials;

        // Clamps rarity into 1..8 to index the cache; for example, 0 maps to slot 0 and 10 maps to
        // slot 7.
        int rarity = Mathf.Max(1, Mathf.Min(target.mstUnit.rarity, 8));
        if (m_UICardDataGo[rarity - 1] == null)
        {
            m_UICardDataGo[rarity - 1] = Resources.Load(ResourceNames.CardFrame(rarity)) as GameObject;
        }
        UICardData cd = m_UICardDataGo[rarity - 1].GetComponent<UICardData>();

        m_IcnPrizm.blockSize = cd.BlockSize;
        mat[0].SetTexture("_MainTex", cd.TextureBaseRGB);
        mat[0].SetTexture("_MaskTex", cd.TextureBaseAAA);
        mat[0].SetTexture("_PrizmTex", cd.TexturePrizm);
        mat[0].SetTexture("_LookupTex", cd.TextureLockup);

        //モデルは遅延するので一時的に設定
        mat[1].SetTexture("_MainTex", null);
        mat[1].SetTexture("_MaskTex", null);

        mat[2].SetTexture("_MainTex", cd.TextureFrameRGB);
        mat[2].SetTexture("_MaskTex", cd.TextureFrameAAA);
        mat[3].SetTexture("_MainTex", cd.TextureReverse);

        IconManager.GetInstance().LoadCard(ResourceNames.ModelCard(target.mstUnit.model != 0 ? target.mstUnit.model : target.mstUnit.id), string.Empty, OnLoadCard);
    }

    void OnLoadCard(IconDataRef icon)
    {
        // A null result is stored too, which leaves material 1 blank as Fire set it.
        m_CardData = icon;

        if (m_CardData == null)
        {
            return;
        }

        MeshRenderer mr = m_IcnPrizm.gameObject.GetComponent<MeshRenderer>();
        Material[] mat = mr.materials;

        mat[1].SetTexture("_MainTex", m_CardData.Data.TextureRGB);
        mat[1].SetTexture("_MaskTex", m_CardData.Data.TextureAAA);
    }
}
