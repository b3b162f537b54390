/*
 * Shows a stage's supporters one at a time before its map loads. Once the unit database calls
 * back, it builds one popup and one panel for each helper that has a leader unit. The helpers come
 * from the raid helpers or, if there are none, from friends converted with damage -1. Each frame
 * it waits until every panel, popup and preloaded voice is ready, then plays the base animation
 * for the next popup and removes that popup from the list. When the list is empty, or after a
 * background click, it loads the stage's current map once.
 */
using UnityEngine;
using System.Collections.Generic;

public class SupporterController : MonoBehaviour
{

    List<SupporterPopup> m_PopupItems = new List<SupporterPopup>();
    List<SupporterPanel> m_PanelItems = new List<SupporterPanel>();

    [SerializeField]
    GameObject m_SupporterPopupPrefb;
    [SerializeField]
    GameObject m_SupporterPopupRoot;
    [SerializeField]
    GameObject m_ModelRoot;

    [SerializeField]
    GameObject m_SupporterPanelPrefb;
    [SerializeField]
    GameObject m_SupporterPanelRoot;
    [SerializeField]
    UILabel m_SupporterPanelLabel;
    [SerializeField]
    UIPanel m_SupporterPanelView;
    [SerializeField]
    UIScrollView m_SupporterPanelS;
    [SerializeField]
    UIScrollBar m_SupporterPanelBar;

    [SerializeField]
    UILabel m_UserLbl;
    [SerializeField]
    UILabel m_UnitLbl;
    [SerializeField]
    UILabel m_MessageLbl;
    [SerializeField]
    GameObject m_MessageLblParent;

    [SerializeField]
    Animation m_BaseAnimation;

    /// <summary>
    /// Popup currently shown; it is stopped before the next one starts.
    /// </summary>
    SupporterPopup _NowPopup;

    /// <summary>
    /// Set by NextScene so the map load is requested only once.
    /// </summary>
    bool _IsNext;

    bool m_Init;
    bool m_CountDown;
    bool m_MotionWait;
    bool m_RequestLoadMap;
    int m_MotionIndex;

    void Start()
    {
        // Playing, sampling and then stopping applies the base animation's first frame as a
        // starting pose without leaving the animation running.
        m_BaseAnimation.Play();
        m_BaseAnimation.Sample();
        m_BaseAnimation.Stop();

        //キャラクター
        UnitDatabase.Initialize(UpdateUnit);
        _IsNext = false;
    }

    void UpdateUnit()
    {
        RaidHelpUser[] helps = StageLoader.gameInfo.helpUsers;
        if (StageLoader.gameInfo.helpUsers.Length == 0)
        {
            // Friends carry no damage, so converted entries get -1, which SupporterPopup treats as
            // a friend rather than a raid helper.
            helps = FriendDataToRaidHelpUser(StageLoader.gameInfo.friends);
        }
		List<RaidHelpUser> helpuser = new List<RaidHelpUser>();
		foreach(RaidHelpUser help in helps) {
			if(help.leader_unit != null) {
				helpuser.Add(help);
			}
		}

		// Helpers without a leader unit are dropped here, so popup and panel indexes follow this
		// filtered array. For example, three helpers where the second lacks a leader give two
		// items, indexed 0 and 1.
		helps = helpuser.ToArray();

        for (int i = 0; i < helps.Length; ++i)
        {
            m_PopupItems.Add(Util.Instantiate(m_SupporterPopupPrefb, m_SupporterPopupRoot.transform).GetComponent<SupporterPopup>());
            m_PanelItems.Add(Util.Instantiate(m_SupporterPanelPrefb, m_SupporterPanelRoot.transform).GetComponent<SupporterPanel>());
        }
        // Hides the panel label; Update copies this alpha to the panel view and scroll bar every
        // frame.
        m_SupporterPanelLabel.alpha = 0;

        int index = 0;
        foreach (SupporterPopup popup in m_PopupItems)
        {
            popup.Init(this, helps[index], m_UserLbl, m_UnitLbl, m_MessageLbl, m_ModelRoot, index);
            ++index;
        }
        index = 0;
        foreach (SupporterPanel panel in m_PanelItems)
        {
            panel.Init(helps[index], index);
            ++index;
        }

        if (m_PopupItems.Count == 0)
        {
            Debug.Log("m_PopupItems：情報無し");
        }


        foreach (SupporterPopup popup in m_PopupItems)
        {
            // Popups start hidden; Update activates them one by one through AnimStart.
            popup.gameObject.SetActive(false);
        }
    }



    void Update()
    {
        m_SupporterPanelView.alpha = m_SupporterPanelLabel.alpha;
        m_SupporterPanelBar.alpha = m_SupporterPanelLabel.alpha;

        foreach (SupporterPanel panel in m_PanelItems)
        {
            if (panel.NowLoading())
            {
                return;
            }
        }
        foreach (SupporterPopup popup in m_PopupItems)
        {
            if (popup.NowLoading())
            {
                return;
            }

            // A voice that has started loading but not finished holds the sequence back; a popup
            // with no voice request is not waited on.
            if (popup.m_VoiceClip.Loading() && !popup.m_VoiceClip.Loaded())
            {
                return;
            }
        }

        if (m_RequestLoadMap)
        {
            m_RequestLoadMap = false;
            // This branch does not return, but _IsNext makes any later NextScene call do nothing.
            NextScene();
        }

        // Each popup stays up for one run of the base animation.
        if (m_BaseAnimation.isPlaying)
        {
            return;
        }

        // Only the first popup left in the list is handled per pass. Removing it is what advances
        // the sequence, and returning right after the removal keeps it from disturbing the
        // enumeration.
        foreach (SupporterPopup popup in m_PopupItems)
        {
            if (_NowPopup != null)
            {
                _NowPopup.AnimStop();
            }

            popup.AnimStart();
            m_BaseAnimation.Play();
            _NowPopup = popup;

            m_SEClip.Play();

            // The message bubble shows only when AnimStart has filled the message label.
            if (_NowPopup.GetHukidasiUse())
            {
                m_MessageLblParent.SetActive(true);
            }
            else
            {
                m_MessageLblParent.SetActive(false);
            }

            m_PopupItems.Remove(popup);
             return;
        }

        NextScene();
    }

    void OnBackgroundClick()
    {
        m_RequestLoadMap = true;
    }


    public RaidHelpUser[] FriendDataToRaidHelpUser(Friend[] friend)
    {
        Debug.Log("FriendDataToRaidHelpUser()");
        List<RaidHelpUser> helps = new List<RaidHelpUser>();

        foreach (Friend f in friend)
        {
            RaidHelpUser h = new RaidHelpUser();

            h.damage = -1;
            h.name = f.name;
            h.leader_unit = f.leader_unit;
            h.help_words = f.entry_words;
            helps.Add(h);
        }

        return helps.ToArray();
    }

    private void NextScene()
    {
        if (_IsNext) { return; }
        _IsNext = true;

        // Loads the map at mapOrder in the stage's map list.
        LoadingController.currentInstance.LoadMap(StageLoader.gameInfo.maps[StageLoader.mapOrder].mapId,false);
    }


    [SerializeField]
    public SEAudioClip m_SEClip;
}
