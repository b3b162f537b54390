/*
 * Drives the look of one stage button: its label, a map-type face or mark, lock and close marks,
 * the new mark and per-difficulty clear marks. ChangeButtonFace picks a sprite on one shared mark
 * when _MapTypeMark is assigned, and otherwise shows one GameObject per map type. ChangeClearFlag
 * sets the new mark, and NewFlag reads it back through activeSelf. Clicks are passed up to the
 * parent object.
 */
using UnityEngine;

public class StageGraphButton : MonoBehaviour {
	
	[SerializeField] private UISprite _MapTypeMark = null;
	
	[SerializeField] private GameObject m_Button_Battle    = null;
	[SerializeField] private GameObject m_Button_Boss      = null;
	[SerializeField] private GameObject m_Button_Defence   = null;
	[SerializeField] private GameObject m_Button_Movie     = null;
	[SerializeField] private GameObject m_Button_DefenceBattle  = null;
	[SerializeField] private GameObject m_Button_Quest     = null;
	[SerializeField] private GameObject m_Button_Lock      = null;
	[SerializeField] private GameObject m_Mark_New         = null;
	[SerializeField] private GameObject m_Mark_Close       = null;
	[SerializeField] private GameObject m_Label            = null;
	[SerializeField] private GameObject[] m_ClearMark      = null;

	//! ステージ挑戦ボタンの前面にレンダリングしたいボタン
	private static int[] ClearMarkIndex = {1, 0, 2};

	/// <summary>
	/// Writes the same text, name then chapter on a second line, to a UILabel and a UILabelIndirect
	/// on m_Label if either is present. m_Label itself must be assigned.
	/// </summary>
	public void Initialize(string stage_name, string stage_chapter)
    {
        UILabel label = m_Label.GetComponent<UILabel>();
        if (label != null)
        {
            label.text = stage_name + "\n" + stage_chapter;
        }

        UILabelIndirect UILI = m_Label.GetComponent<UILabelIndirect>();

        if (UILI != null)
        {
            UILI.text = stage_name + "\n" + stage_chapter;
        }
    }

    /// <summary>
    /// Any nonzero _signal, or _active false, gives the lock face whatever mapType is; otherwise
    /// mapType chooses, with Boss and MultiRaid sharing the boss face. Example: _signal 0, _active
    /// true, TeamBattle gives "ui_icon_m_VS" on the mark path, but on the object path no face
    /// matches, so every face including lock is hidden.
    /// </summary>
    public void ChangeButtonFace(bool _active, MapType mapType, int _signal = 0)
    {
		if (_MapTypeMark != null)
        {
			_MapTypeMark.gameObject.SetActive(true);
			if(_signal == 0 && _active == true && mapType == MapType.BattleRoyal)
            {
				_MapTypeMark.spriteName = "ui_icon_m_battle"; // Battle
			}else if(_signal == 0 && _active == true && (mapType == MapType.Boss || mapType == MapType.MultiRaid))
            {
				_MapTypeMark.spriteName = "ui_icon_m_boss"; // Boss
			}else if(_signal == 0 && _active == true && mapType == MapType.TowerDefense)
            {
				_MapTypeMark.spriteName = "ui_icon_m_defense"; // Defence
			}else if(_signal == 0 && _active == true && mapType == MapType.Movie)
            {
				_MapTypeMark.spriteName = "ui_icon_m_movie"; // Movie
			}else if(_signal == 0 && _active == true && mapType == MapType.LineDefense)
            {
				_MapTypeMark.spriteName = "ui_icon_m_offense_and_defense"; // Defence and Battle
			}else if(_signal == 0 && _active == true && mapType == MapType.Normal)
            {
				_MapTypeMark.spriteName = "ui_icon_m_qest"; // Quest
			}else if(_signal == 0 && _active == true && mapType == MapType.TeamBattle)
            {
				_MapTypeMark.spriteName = "ui_icon_m_VS"; // Guild
			}else if(_signal != 0 || _active == false)
            {
				_MapTypeMark.spriteName = "ui_icon_m_p"; // Lock
			}else
            {
                // Reached only for an active, unsignalled stage whose map type has no sprite, so
                // the mark is hidden.
                _MapTypeMark.gameObject.SetActive(false);
            }

        }else
        {
	        if (m_Button_Battle != null)
	        {
	            m_Button_Battle.SetActive(_signal == 0 && _active == true && mapType == MapType.BattleRoyal);
	        }
	
	        if (m_Button_Boss != null)
	        {
	            m_Button_Boss.SetActive(_signal == 0 && _active == true && (mapType == MapType.Boss || mapType == MapType.MultiRaid));
	        }
	
	        if (m_Button_Defence != null)
	        {
	            m_Button_Defence.SetActive(_signal == 0 && _active == true && mapType == MapType.TowerDefense);
	        }
	        if (m_Button_Movie != null)
	        {
	            m_Button_Movie.SetActive(_signal == 0 && _active == true && mapType == MapType.Movie);
	        }
	        if (m_Button_DefenceBattle != null)
	        {
	            m_Button_DefenceBattle.SetActive(_signal == 0 && _active == true && mapType == MapType.LineDefense);
	        }
	        if (m_Button_Quest != null)
	        {
	            m_Button_Quest.SetActive(_signal == 0 && _active == true && mapType == MapType.Normal);
	        }
	        if (m_Button_Lock != null)
	        {
	            m_Button_Lock.SetActive(_signal != 0 || _active == false);
	        }
		}
        // On both paths a nonzero _signal also disables the UIButton on the lock object; this
        // method never turns it back on.
        if (_signal != 0 && m_Button_Lock != null)
        {
            UIButton button = m_Button_Lock.GetComponent<UIButton>();
            if (button != null)
            {
                button.enabled = false;
            }
        }

        if (m_Mark_Close != null)
        {
            // Follows _signal alone, whatever _active is.
            m_Mark_Close.SetActive(0 != _signal);
        }
    }

    public void ChangeClearFlag(bool _clear)
    {
        if (m_Mark_New != null)
        {
            // Shown while the stage is not cleared.
            m_Mark_New.SetActive(!_clear);
		}
    }

    /// <summary>
    /// Hidden at zero or below; the alpha goes to the first UIWidget on go or its children.
    /// </summary>
    private void SetWidgetAlpha(GameObject go, float a)
    {
        go.SetActive(0.0f < a);
        UIWidget w = go.GetComponentInChildren<UIWidget>();
        if (w != null)
        {
            w.alpha = a;
        }
    }


    /// <summary>
    /// Any status other than Cleard or Open gives 0, which hides the mark.
    /// </summary>
    private float StageStatusAlpha(StageStatus status, float openalpha)
    {
        if (status == StageStatus.Cleard) return 1.0f;
        if (status == StageStatus.Open) return openalpha;
        return 0.0f;
    }

    /// <summary>
    /// 難易度をクリアしたかどうかのフラグ.
    /// </summary>
    /// <param name="_normal">NORMAL難易度のクリアフラグ. StageStatus.Lock のとき メソッドは何も行わない.</param>
    /// <param name="_hard">HARD 難易度のクリアフラグ</param>
    /// <param name="_veryHard">VERY_HARD 難易度のクリアフラグ</param>
    public void ChangeDifficultyFlag(StageStatus _normal, StageStatus _hard, StageStatus _veryHard)
    {
        // Needs at least three marks. ClearMarkIndex sends normal to slot 1, hard to slot 0 and
        // very hard to slot 2. Example: Cleard, Open, Lock gives slot 1 alpha 1, slot 0 alpha 0.3
        // and slot 2 hidden; normal Open gives 0 and is hidden.
        if (_normal != StageStatus.Lock && m_ClearMark != null && 3 <= m_ClearMark.Length)
        {
            SetWidgetAlpha(m_ClearMark[ClearMarkIndex[0]], StageStatusAlpha(_normal, 0.0f));
            SetWidgetAlpha(m_ClearMark[ClearMarkIndex[1]], StageStatusAlpha(_hard, 0.3f));
            SetWidgetAlpha(m_ClearMark[ClearMarkIndex[2]], StageStatusAlpha(_veryHard, 0.3f));
		}
    }

    public bool NewFlag() {
        return m_Mark_New != null && m_Mark_New.activeSelf;
    }

    public void OnButtonClick() {
        // Sends no argument; the object must have a parent transform.
        gameObject.transform.parent.gameObject.SendMessage("OnButtonClick", SendMessageOptions.DontRequireReceiver);
    }
}
