/*
 * Drives a slider with the health ratio that decides defeat on the current map type. Start caches
 * the slider and, if the enemy destination carries a BreakableObject, that object as the defended
 * base; Update then recomputes the value every frame from the leader, the base, or the stage and
 * player totals.
 */
using UnityEngine;

public class PlayerLifeBar : MonoBehaviour {

    UISlider slider;
    IDamageable targetBo;

    private void Start() {
        slider = GetComponent<UISlider>();
        // The base is looked up only once here, so on defense maps the bar stays at 0 if the
        // destination has no BreakableObject.
        if(Map.instance.enemyDestination != null) {
            BreakableObject bo = Map.instance.enemyDestination.GetComponent<BreakableObject>();
            if(bo != null) {
                targetBo = bo;
            }
        }
    }

    private void Update() {
        switch(Map.instance.mapType) {
        case MapType.Normal:
        case MapType.BattleRoyal:
        case MapType.Movie:
            if(GameController.instance.leader != null) {
                slider.value = (float)GameController.instance.leader.hp / (float)GameController.instance.leader.maxHP;
            } else {
                slider.value = 0;
            }
            break;
        case MapType.LineDefense:
        case MapType.TowerDefense:
            if(targetBo != null) {
                slider.value = (float)targetBo.hp / (float)targetBo.maxHP;
            } else {
                slider.value = 0;
            }
            break;
        case MapType.Boss:
        case MapType.NormalRaid:
        case MapType.MultiRaid:
            // On boss and raid maps the lower of the stage durability ratio and the remaining
            // player HP is shown. For example, durability 30 of 100 with PlayerHPRest 0.5 gives
            // 0.3. Map types not listed leave the slider unchanged.
            slider.value = Mathf.Min((float)GameController.instance.stageDurability / (float)GameController.instance.stageDurabilityMax, GameController.instance.PlayerHPRest());
            break;
        case MapType.TeamBattle:
            slider.value = GameController.instance.PlayerHPRest();
            break;
        }
    }
}
