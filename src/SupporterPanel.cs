/*
 * A list row for one helper: it is placed by index, shows the helper's name, damage and leader
 * unit title and name, and reports loading until its icon callback arrives.
 */
using UnityEngine;

public class SupporterPanel : MonoBehaviour
{
    [SerializeField]
    UIWidget m_Base;

    [SerializeField]
	UIIcon m_Icon;
	[SerializeField]
	UILabel m_Label;

    bool m_IconLoading;

    public bool NowLoading()
    {
        return m_IconLoading;
    }


    void OnDestroy()
    {
		m_Icon.IconDataRef = null;
        IconManager.GetInstance().DelegateUnlink(OnLoadIcon);
    }

    public void Init(RaidHelpUser helper, int index)
    {
        m_IconLoading = true;
        // Rows stack downward by the base height; for example, index 2 with a height of 80 sits at
        // y -160.
        transform.localPosition = new Vector3(0, -index * m_Base.height, 0);

        //キャラクター情報
        MstUnit.Param param = MstUnit.instance.Search(helper.leader_unit.mst_id);
        m_Label.text = helper.name + "\nダメージ " + helper.damage.ToString()+"\n" + param.title + " " + param.name;

        IconManager.GetInstance().LoadIcon(ResourceNames.UnitIcon(helper.leader_unit.mst_id), string.Empty, OnLoadIcon);
    }

	void OnLoadIcon(IconDataRef icon) {
        // Cleared even when no icon came back, so the controller stops waiting.
        m_IconLoading = false;
        if (icon != null)
        {
            m_Icon.IconDataRef = icon;
        }
	}

}
