/*
 * Shows a reward dialog with a single text line that slides in from the right and is destroyed
 * when OK is pressed.
 */
using UnityEngine;
using System.Collections.Generic;

public class RaidReward02Dialog : MonoBehaviour {
    [SerializeField]
    GameObject m_Pivot = null;
    [SerializeField]
    GameObject m_IconPrefb = null;

    [SerializeField]
    GameObject m_PartyMaxMessagePrefab = null;
    [SerializeField]
    GameObject m_UnitMaxMessagePrefab = null;
    [SerializeField]
    UILabel m_ItemLabel = null;

    List<ResultItemIcon> m_Icons = new List<ResultItemIcon>();

    private void Start() {
    }

    private void Update() {
    }

    public void OpenResult(string _text) {
        // The pivot starts 1000 units to the right and springs back to the centre.
        m_Pivot.transform.localPosition = new Vector3(1000, 0, 0);
        SpringPosition.Begin(m_Pivot, Vector3.zero, 20f);

        m_ItemLabel.text = _text;
    }

    /// <summary>
    /// Destroys the whole dialog object, so OpenResult has to be called on a new instance each
    /// time.
    /// </summary>
    public void OnButtonOk() {
        Object.Destroy(gameObject);
    }
}
