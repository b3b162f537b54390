/*
 * One-shot timer: after popupTime seconds of scaled time counted only while InGame, it shows the
 * raid item damage over its parent unit if that unit is the living boss.
 */
using UnityEngine;

public class RaidBossDamagePopup : MonoBehaviour
{
    public float popupTime;

    private float sumT;
    private bool fire;

    private void Update()
    {
        if (GameController.instance == null || GameController.instance.state != GameController.State.InGame)
        {
            return;
        }

        sumT += Time.deltaTime;

        // fire latches before the checks, so the popup is tried only once; if the unit is not the
        // living boss at that moment, nothing shows.
        if (popupTime < sumT && !fire)
        {
            fire = true;
            UnitController unit = GetComponentInParent<UnitController>();
            if (unit != null && !unit.isDead && unit == GameController.instance.boss && Map.instance != null && Map.instance.gameInfo != null && 0 < Map.instance.gameInfo.item_damage)
            { 
                StageInterfaceController.instance.PopDamageLabel(Map.instance.gameInfo.item_damage, unit.cachedTransform, unit.isEnemy, false, false, false);
            }
        }
    }
}
