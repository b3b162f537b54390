/*
 * Shows a floating damage number and keeps it turned toward whichever camera is drawing the scene.
 * Init sets up the text, colour, hit marker and layer once, and LateUpdate then turns the label to
 * face the camera after that frame's movement.
 */
using UnityEngine;

public class PopupDamageLabel : MonoBehaviour {
    public UILabel27 m_Label;
    public GameObject m_PlayerObj;
    public GameObject m_EnemyObj;

    /// <summary>
    /// Damage on enemies shows in white on the enemy layer and damage on player units in red on the
    /// player layer; tagHit only turns a marker on, never off.
    /// </summary>
    public void Init(int damage, bool isEnemy, bool tagHit) {
        m_Label.text = damage.ToString();
        if(isEnemy) {
            m_Label.color = Color.white;
            if(m_PlayerObj != null) {
                if(tagHit) {
                    m_PlayerObj.SetActive(true);
                }
            }
            NGUITools.SetLayer(gameObject, LayerSettings.ENEMY_UNIT);
        } else {
            m_Label.color = Color.red;
            if(m_EnemyObj != null) {
                if(tagHit) {
                    m_EnemyObj.SetActive(true);
                }
            }
            NGUITools.SetLayer(gameObject, LayerSettings.PLAYER_UNIT);
        }
    }

    private void LateUpdate() {
        // While a skill movie plays its camera takes priority, and otherwise the main camera is
        // used. If neither exists, the label keeps its last facing.
        if(SkillMovieController.instance != null && SkillMovieController.instance.Playing) {
            m_Label.gameObject.transform.forward = SkillMovieController.instance.GetMovieCamera().transform.forward;
        } else if(CameraController.instance != null) {
            m_Label.gameObject.transform.forward = CameraController.instance.cachedTransform.forward;
        }
    }
}
