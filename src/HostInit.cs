/*
 * On Start, asks the WindowHost to open the window named by the serialized moniker.
 */
using UnityEngine;

public class HostInit : MonoBehaviour
{
    [SerializeField]
    private WindowHost m_Host;

    [SerializeField]
    private StaticWindowMoniker m_WindowMoniker;

    void Start()
    {
        m_Host.NextWindow(m_WindowMoniker.Moniker());
    }
	
}
