/*
 * Drives one chat panel of a stage movie: it fades its widgets in, reports the height and the
 * combined collider bounds of its text and icon areas, loads a face-only unit icon, forwards base
 * clicks to another object and hides its parts on close.
 */
using UnityEngine;

public class StageMovieChatPanel : MonoBehaviour
{
    [SerializeField]
    UIIcon m_Icon; //キャラクターアイコン

	[SerializeField]
    UIWidget m_DragPanelText;
    [SerializeField]
    UIWidget m_DragPanelIcon;

    public UITypewriter m_UITypewriter;

    public GameObject m_MessageTarget;

    public GameObject[] m_CloseObjects;
    public UIWidget[] m_AlphaObjects;

    public void TweenAlphas()
    {
        foreach (UIWidget widget in m_AlphaObjects)
        {
            // Fades each widget to full alpha over 0.25 seconds. Setting both from and value to
            // 0.01 makes the first frame start almost invisible, and ignoreTimeScale keeps the
            // fade running while game time is scaled.
            TweenAlpha tween = TweenAlpha.Begin(widget.gameObject, 0.25f, 1f);
            tween.from = 0.01f;
            tween.value = 0.01f;
            tween.ignoreTimeScale = true;
        }
    }

    public int PanelHeight() {
		// The taller of the text and icon areas gives the panel height.
		return Mathf.Max(m_DragPanelText.height, m_DragPanelIcon.height);
	}

    void OnBaseClick()
    {
        if (m_MessageTarget != null)
        {
            // With DontRequireReceiver, a target without an OnBaseClick handler is skipped without
            // error.
            m_MessageTarget.SendMessage("OnBaseClick", SendMessageOptions.DontRequireReceiver);
        }
    }

    void OnDestroy()
    {
 		if(m_Icon != null) {
			m_Icon.IconDataRef = null;
			// Unlinking keeps a pending icon load from calling OnLoadIcon on this destroyed panel.
			IconManager.GetInstance().DelegateUnlink(OnLoadIcon);
		}
	}

	public Bounds GetBounds() {
		// The text collider is always read; the icon collider is merged in only when the icon
		// widget exists.
		Bounds bounds = m_DragPanelText.GetComponent<Collider>().bounds;
        if (m_DragPanelIcon != null)
        {
            bounds.Encapsulate(m_DragPanelIcon.GetComponent<Collider>().bounds);
        }
		return bounds;
	}

	public void LoadIcon(int mst_unit_id) {
		if(m_Icon != null) {
			IconManager.GetInstance().LoadIcon(ResourceNames.UnitIcon(mst_unit_id), "face", OnLoadIcon);
		}
	}

	void OnLoadIcon(IconDataRef icon) {
		if(icon != null) {
			icon.Data.SetFaceOnly(true);
			m_Icon.IconDataRef = icon;
		}
	}

	public void Close()
    {
        foreach (GameObject obj in m_CloseObjects)
        {
            obj.SetActive(false);
        }
    }
}
