/*
 * Row content for a camera-driven list view. Awake caches the drag components among its children;
 * SetContent records the owner and row index and points every cached drag component at the owner's
 * draggable camera.
 */
using UnityEngine;

public class NormalVSListContent : CameraListViewContent
{
    [SerializeField]
    private UILabel _LblUserName;

    [SerializeField]
    private UILabel _LblComment;

    [SerializeField]
    private UIIcon _IcnFace;

    [SerializeField]
    private GameObject _FriendIcon;

    [SerializeField]
    private UILabel _LblLastLogin;

    private CameraListView m_Owner;
    public CameraListView Owner
    {
        get { return m_Owner; }
    }

    private int m_Index;
    public int Index
    {
        get { return m_Index; }
    }

    private UIDragCamera2[] m_DragCamera2s;

    private void Awake()
    {
        m_DragCamera2s = gameObject.GetComponentsInChildren<UIDragCamera2>();
    }

    public override void SetContent(CameraListView owner, int index)
    {
        m_Owner = owner;
        m_Index = index;

        // The null check covers a SetContent call that arrives before Awake has cached the
        // components.
        for (int i = 0, iMax = m_DragCamera2s == null ? 0 : m_DragCamera2s.Length; i < iMax; i++)
        {
            m_DragCamera2s[i].draggableCamera = owner.draggableCamera;
        }
    }
}
