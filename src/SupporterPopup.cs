/*
 * Presents one supporter in the pre-stage sequence. Init reads the helper's leader unit from
 * master data and paints a prism card with the rarity frame. It then starts async loads of the
 * card picture and a preview model, and for friends it may preload a sortie voice. AnimStart
 * writes the shared user, unit and message labels and plays the voice and a celebration motion;
 * AnimStop hides the popup and parks the model again. A negative damage marks a friend entry, and
 * zero or more marks a raid helper.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SupporterPopup : MonoBehaviour
{
    bool m_Enable;      // 表示されているか.

    [SerializeField]
    Prizm m_Prizm;
    /// <summary>
    /// Labels and the model root are shared by all popups of the controller, and each popup
    /// overwrites the labels in AnimStart.
    /// </summary>
    UILabel m_UserLbl;
    UILabel m_UnitLbl;
    UILabel m_MessageLbl;
    IconDataRef m_CardData;
    GameObject m_ModelRoot;
    GameObject m_Model;
    UnitController m_UnitController;

    bool m_IconLoading;
    bool m_ModelLoading;

    public VoiceAudioClip m_VoiceClip;

    public bool NowLoading()
    {
        // Stays true until both the card callback and the model callback have run, whether or not
        // they returned data.
        return m_IconLoading || m_ModelLoading;
    }

    public void SetEnable(bool enable)
    {
        m_Enable = enable;
    }

    public bool GetEnable()
    {
        return m_Enable;
    }

    public SupporterController GetOwnerSupporterController()
    {
        return m_Owner;
    }


    public int GetIndex()
    {
        return m_Index;
    }

    void OnDestroy()
    {
        Prizm.Clear(m_Prizm);
        IconManager.GetInstance().DelegateUnlink(OnLoadCard);

        if (m_Model != null)
        {
            m_Model.name = m_Model.name + "_destroy";
            // The model is parented to the model root passed in, not to this popup, so it is
            // destroyed here; the name suffix marks it as being removed.
            Destroy(m_Model);
        }
    }

    RaidHelpUser m_Helper;
    SupporterController m_Owner;
    int m_Index;

    public void Init(SupporterController owner, RaidHelpUser helper, UILabel userLbl, UILabel unitLbl, UILabel messageLbl, GameObject modelRoot, int index)
    {
        m_Owner = owner;
        m_UserLbl = userLbl;
        m_UnitLbl = unitLbl;
        m_MessageLbl = messageLbl;

        m_Helper = helper;

        // Both flags stay set until their callbacks run, and the controller waits on NowLoading
        // before showing anything.
        m_IconLoading = true;
        m_ModelLoading = true;

        m_Index = index;

        m_ModelRoot = modelRoot;

        //キャラクター情報
        MstUnit.Param param = MstUnit.instance.Search(helper.leader_unit.mst_id);

        //レア度による背景
        GameObject cardFrame = Resources.Load(ResourceNames.CardFrame(param.rarity)) as GameObject;
        // Fills materials 0, 2 and 3 from the rarity frame; material 1 gets the character card
        // later in OnLoadCard.
        SetTexture(cardFrame.GetComponent<UICardData>());

        //キャラのアイコン
        m_CardData = null;
        // A non-zero model id selects the card; otherwise the unit id is used.
        IconManager.GetInstance().LoadCard(ResourceNames.ModelCard(param.model != 0 ? param.model : param.id), string.Empty, OnLoadCard);

        // Uses the leader's own weapon when it has one, otherwise the unit's subweapon from master
        // data.
        MstWeapon.Param weapon = MstWeapon.instance.Search(helper.leader_unit.weapon == null ? param.subweapon : helper.leader_unit.weapon.mst_id);
        Avatar avatars = new Avatar();
        MstDefaultAvatar.Param avatar = MstDefaultAvatar.instance.Search(helper.leader_unit.mst_id);
        if (avatar != null)
        {
            // Default inner wear is added first, then each equipped cloth at its level.
            avatars.Add(avatar.innerUpper, 1, AvatarType.Upper);
            avatars.Add(avatar.innerDowner, 1, AvatarType.Downer);
        }
        if (helper.leader_unit.cloths != null)
        {
            foreach (FriendCloth cloth in helper.leader_unit.cloths)
            {
                MstAvatar.Param clothAvatar = MstAvatar.instance.Search(cloth.mst_id);
                avatars.Add(clothAvatar, cloth.level);
            }
        }

        UnitFactory.instance.CreateUnitForPreview(helper.leader_unit.mst_id, Vector3.zero, Quaternion.identity, false, weapon, avatars, OnLoadModel);
        // m_Model is set only by OnLoadModel, so this applies only when that callback has already
        // run.
        if (m_Model != null)
        {
            m_Model.transform.localPosition = new Vector3(2, 0, 0);
        }
        
        //アイコンの上に表示される台詞
        MstUnitText.Param voice = MstUnitText.instance.Search(m_Helper.leader_unit.mst_id);
        // Raid helpers (damage zero or more) get no voice; only friends pick one of their sortie
        // voices.
        if (m_Helper.damage >= 0)
        {
        }
        else if (voice != null)
        {
            List<string> voices = new List<string>();
            string voiceName = string.Empty;
            if (!string.IsNullOrEmpty(voice.voiceSortieA))
            {
                voices.Add(voice.voiceSortieA);
            }
            if (!string.IsNullOrEmpty(voice.voiceSortieB))
            {
                voices.Add(voice.voiceSortieB);
            }
            if (!string.IsNullOrEmpty(voice.voiceSortieC))
            {
                voices.Add(voice.voiceSortieC);
            }


            if (voices.Count > 0)
            {
                Debug.Log("Count:" + voices.Count + "|" + param.name);

                // The int overload of Random.Range excludes its upper bound, so with three voices
                // the index is 0, 1 or 2.
                int voiceIndex = UnityEngine.Random.Range(0, voices.Count);
                voiceName = voices[voiceIndex];

                if (!string.IsNullOrEmpty(voiceName))
                {
                    m_VoiceClip.m_ClipName = "Voice_" + voiceName;
                    // Preloading lets the controller hold the sequence until the clip is ready, so
                    // Play in AnimStart can start at once.
                    m_VoiceClip.PreLoad();

                    Debug.Log("voicename:"+voiceName);
                }
            }
            voices.Clear();
        }
    }

    public void AnimStart()
    {
        gameObject.SetActive(true);

        MstUnit.Param param = MstUnit.instance.Search(m_Helper.leader_unit.mst_id);
        MstUnitText.Param voice = MstUnitText.instance.Search(m_Helper.leader_unit.mst_id);

        // Raid helpers show their damage and help words, falling back to the unit's relief line.
        // Friends are labelled 友軍 and show the sortie line together with the voice.
        if (m_Helper.damage >= 0)
        {            
            m_UserLbl.text = m_Helper.name + "\nダメージ " + m_Helper.damage.ToString();
            m_UnitLbl.text = param.title + "\n" + param.name;
            if (!string.IsNullOrEmpty(m_Helper.help_words))
            {
                m_MessageLbl.text = m_Helper.help_words;
            }
            else
            {
                m_MessageLbl.text = voice == null ? string.Empty : voice.relief;
            }
        }
        else
        {
            m_UserLbl.text = "友軍\n" + m_Helper.name;
            m_UnitLbl.text = param.title + "\n" + param.name;
            m_MessageLbl.text = voice == null ? string.Empty : voice.sortie;

            m_VoiceClip.Play();
        }
        

        //モーション指定
        if (m_Model != null)
        {
            // Moves the model from its parked x of 100 to the root origin for display.
            m_Model.transform.localPosition = new Vector3(0, 0, 0);
            if (m_UnitController.normalMotion.celebration != null)
            {
                m_UnitController.anim.Play(Util.ClipName(m_UnitController.normalMotion.celebration));
            }
        }
    }

    public void AnimStop()
    {
        gameObject.SetActive(false);

        if (m_Model != null)
        {
            // Parks the model at x 100 again, the same place OnLoadModel first puts it.
            m_Model.transform.localPosition = new Vector3(100, 0, 0);
        }
    }

    

    void OnLoadModel(UnitController uc)
    {
        m_ModelLoading = false;

        if(uc != null) {
            m_UnitController = uc;
            m_Model = uc.gameObject;
            // Attached under the shared model root with unit scale and no rotation, and parked at
            // x 100 until AnimStart.
            m_Model.transform.parent = m_ModelRoot.transform;
            m_Model.transform.localPosition = new Vector3(100, 0, 0);
            m_Model.transform.localScale    = Vector3.one;
            m_Model.transform.localRotation = Quaternion.identity;
        }
    }

    void OnLoadCard(IconDataRef icon)
    {
        m_IconLoading = false;
		if(icon != null) {
	        m_CardData = icon;
	
	        MeshRenderer mr = m_Prizm.gameObject.GetComponent<MeshRenderer>();
	        Material[] mat = mr.materials;
	        
	        // Material 1 takes the character card's colour and mask textures; the other slots were
	        // filled by SetTexture.
	        mat[1].SetTexture("_MainTex", m_CardData.Data.TextureRGB);
	        mat[1].SetTexture("_MaskTex", m_CardData.Data.TextureAAA);
		}
    }
    private void SetTexture(UICardData cd)
    {
        MeshRenderer mr = m_Prizm.gameObject.GetComponent<MeshRenderer>();
        Material[] mat = mr.materials;

        m_Prizm.blockSize = cd.BlockSize;
        mat[0].SetTexture("_MainTex", cd.TextureBaseRGB);
        mat[0].SetTexture("_MaskTex", cd.TextureBaseAAA);
        mat[0].SetTexture("_PrizmTex", cd.TexturePrizm);
        mat[0].SetTexture("_LookupTex", cd.TextureLockup);
        mat[2].SetTexture("_MainTex", cd.TextureFrameRGB);
        mat[2].SetTexture("_MaskTex", cd.TextureFrameAAA);
        mat[3].SetTexture("_MainTex", cd.TextureReverse);
    }

    public bool GetHukidasiUse()
    {
        // The controller reads this right after AnimStart, so it reflects the message just
        // written.
        if (string.IsNullOrEmpty(m_MessageLbl.text))
        {
            return false;
        }

        return true;
    }
}
