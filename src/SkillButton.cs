/*
 * A per-unit skill button that shows the unit's skill cost. Update removes the button once the
 * unit is gone or dead. It shows the button only in skill mode and only while the unit can reserve
 * a skill. A click passes this button to the skill dialog; SkillCast reserves the skill and
 * removes the button.
 */
using UnityEngine;

public class SkillButton : MonoBehaviour {
    [SerializeField] GameObject skillButton;
    [SerializeField] UILabel skillText;

    public UnitController target {get; private set;}

    public void Init(UnitController _target) {
        target = _target;
        skillText.text = target.mstUnit.skillCost.ToString();
    }
    
    void Update() {
        if (target == null || target.isDead) {
            Destroy(gameObject);
            return;
        }

        skillButton.gameObject.SetActive(CommandModeController.instance.isSkillMode && target.CanReserveSkill());
    }

    public void OnSkillButtonClicked() {
        StageInterfaceController.instance.OnSkillDialogOpen(this);
    }

    public void SkillCast() {
        target.ReserveSkill();
        Destroy(gameObject);
    }
}
