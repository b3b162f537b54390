/*
 * Fills one row of a camera list with the party skill at its index in MenuGameData.PartySkills:
 * title, level over max level, description and a type icon. SetImageIcon hides every object in
 * _ImageIcons, then enables only the child named after the skill type, so a reused row never shows
 * the icon of its previous skill.
 */
using UnityEngine;


public class TroopsSkillContent : CameraListViewContent
{
    [SerializeField]
    private UILabel _Title;
    [SerializeField]
    private UILabel _Description;
    [SerializeField]
    private UILabel _LevelNumerator;
    [SerializeField]
    private UILabel _LevelDenominator;

    [SerializeField]
    private ObjectList _ImageIcons;
    ////////////////////////////////////////////////////////////////
    public override void SetContent(CameraListView owner, int index)
    {
        // An index past the end of the list leaves the row's previous contents unchanged.
        if(MenuGameData.GetInstance().PartySkills.Count > index)
        {
            PartySkillData Data = MenuGameData.GetInstance().PartySkills[index];
            _Title.text = Data.title;
            _LevelNumerator.text = Data.level.ToString();
            _LevelDenominator.text = Data.maxlevel.ToString();
            _Description.text = Data.message;
            SetImageIcon(Data.skilltype);
        }
    }

    void SetImageIcon(PartySkillType nSkilltype)
    {
        // With no icon list, or an empty one, the icons are left as they are.
        if (_ImageIcons == null)
            return;

        if (_ImageIcons.GetList().Length == 0)
            return;

        //あらかたを非アクティ
        _ImageIcons.SetActiveALL(false);
        string GameObjName = string.Empty;
        // Each case maps a skill type to the child object name that _ImageIcons must contain.
        switch (nSkilltype)
        {
            case PartySkillType.Growth:
                GameObjName = "Growth";
                break;
            case PartySkillType.Bargain:
                GameObjName = "Bargain";
                break;
            case PartySkillType.Leader:
                GameObjName = "Leader";
                break;
            case PartySkillType.Capacity:
                GameObjName = "Capacity";
                break;
            case PartySkillType.Action:
                GameObjName = "Action";
                break;
            case PartySkillType.Fortune:
                GameObjName = "Fortune";
                break;
            case PartySkillType.Learn:
                GameObjName = "Learn";
                break;
            default:
                break;
        }
        // When no matching child is found, every icon stays hidden.
        if(_ImageIcons.GetGameObject(GameObjName) != null)
        {
            _ImageIcons.GetGameObject(GameObjName).SetActive(true);
        }

    }
}
