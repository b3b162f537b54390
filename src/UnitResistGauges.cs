/*
 * Fills nine bar sprites, three for attack resistance and six for terrain values, through
 * ParamGauge.SetGaugeParam. Initialize empties every bar. Each SetGaugeParameter overload takes
 * its values from a different source: unit, weapon or avatar master data, values UnitManager
 * computes for a unit, or a live UnitController.
 */
using UnityEngine;

public class UnitResistGauges : MonoBehaviour
{
	[SerializeField]
    private UISprite _BarMeleeResist;

	[SerializeField]
    private UISprite _BarRangeResist;
    
	[SerializeField]
    private UISprite _BarAreaResist;
    
    [SerializeField]
    private UISprite _BarPlain;

    [SerializeField]
    private UISprite _BarWasteland;

    [SerializeField]
    private UISprite _BarDesert;

    [SerializeField]
    private UISprite _BarWater;

    [SerializeField]
    private UISprite _BarBush;
    
    [SerializeField]
    private UISprite _BarAir;

    /// <summary>
    /// Sets fillAmount directly to zero without going through ParamGauge, so every bar starts
    /// empty.
    /// </summary>
    public void Initialize()
    {
        _BarMeleeResist.fillAmount = 0.0f;
        _BarRangeResist.fillAmount = 0.0f;
        _BarAreaResist.fillAmount = 0.0f;
        _BarPlain.fillAmount = 0.0f;
        _BarWasteland.fillAmount = 0.0f;
        _BarDesert.fillAmount = 0.0f;
        _BarWater.fillAmount = 0.0f;
        _BarBush.fillAmount = 0.0f;
        _BarAir.fillAmount = 0.0f;
    }

    public void SetGaugeParameter( MstUnit.Param mstUnit )
    {
        ParamGauge.SetGaugeParam( _BarMeleeResist, mstUnit.meleeResist );
        ParamGauge.SetGaugeParam( _BarRangeResist, mstUnit.rangeResist );
        ParamGauge.SetGaugeParam( _BarAreaResist,  mstUnit.areaResist );

        ParamGauge.SetGaugeParam( _BarPlain,     mstUnit.plain );
        ParamGauge.SetGaugeParam( _BarWasteland, mstUnit.wasteland );
        ParamGauge.SetGaugeParam( _BarDesert,    mstUnit.desert );
        ParamGauge.SetGaugeParam( _BarWater,     mstUnit.water );
        ParamGauge.SetGaugeParam( _BarBush,      mstUnit.bush );
        ParamGauge.SetGaugeParam( _BarAir,       mstUnit.air );
    }
    
    /// <summary>
    /// This overload reads only terrain values from the weapon data, so the three resist bars are
    /// passed 0.
    /// </summary>
    public void SetGaugeParameter( MstWeapon.Param mstWeapon )
    {
        ParamGauge.SetGaugeParam( _BarMeleeResist, 0 );
        ParamGauge.SetGaugeParam( _BarRangeResist, 0 );
        ParamGauge.SetGaugeParam( _BarAreaResist,  0 );

        ParamGauge.SetGaugeParam( _BarPlain,     mstWeapon.plain );
        ParamGauge.SetGaugeParam( _BarWasteland, mstWeapon.wasteland );
        ParamGauge.SetGaugeParam( _BarDesert,    mstWeapon.desert );
        ParamGauge.SetGaugeParam( _BarWater,     mstWeapon.water );
        ParamGauge.SetGaugeParam( _BarBush,      mstWeapon.bush );
        ParamGauge.SetGaugeParam( _BarAir,       mstWeapon.air );
    }
	
	public void SetGaugeParameter( MstAvatar.Param mstAvatar )
    {
        ParamGauge.SetGaugeParam( _BarMeleeResist, mstAvatar.meleeResist );
        ParamGauge.SetGaugeParam( _BarRangeResist, mstAvatar.rangeResist );
        ParamGauge.SetGaugeParam( _BarAreaResist,  mstAvatar.areaResist );

        ParamGauge.SetGaugeParam( _BarPlain,     mstAvatar.plain );
        ParamGauge.SetGaugeParam( _BarWasteland, mstAvatar.wasteland );
        ParamGauge.SetGaugeParam( _BarDesert,    mstAvatar.desert );
        ParamGauge.SetGaugeParam( _BarWater,     mstAvatar.water );
        ParamGauge.SetGaugeParam( _BarBush,      mstAvatar.bush );
        ParamGauge.SetGaugeParam( _BarAir,       mstAvatar.air );
    }
    
    /// <summary>
    /// Uses values that UnitManager computes for this unit instead of raw master data.
    /// </summary>
    public void SetGaugeParameter( Unit unit )
    {
        ParamGauge.SetGaugeParam( _BarMeleeResist, UnitManager.GetMeleeResist(unit) );
        ParamGauge.SetGaugeParam( _BarRangeResist, UnitManager.GetRangeResist(unit) );
        ParamGauge.SetGaugeParam( _BarAreaResist,  UnitManager.GetAreaResist(unit) );

        ParamGauge.SetGaugeParam( _BarPlain,     UnitManager.GetPlain(unit) );
        ParamGauge.SetGaugeParam( _BarWasteland, UnitManager.GetWasteland(unit) );
        ParamGauge.SetGaugeParam( _BarDesert,    UnitManager.GetDesert(unit) );
        ParamGauge.SetGaugeParam( _BarWater,     UnitManager.GetWater(unit) );
        ParamGauge.SetGaugeParam( _BarBush,      UnitManager.GetBush(unit) );
        ParamGauge.SetGaugeParam( _BarAir,       UnitManager.GetAir(unit) );
    }
    
    /// <summary>
    /// Reads the controller's current resist fields. Each terrain bar shows the cost of its navmesh
    /// layer.
    /// </summary>
    public void SetGaugeParameter( UnitController uc )
    {
        ParamGauge.SetGaugeParam( _BarMeleeResist, uc.meleeResist );
        ParamGauge.SetGaugeParam( _BarRangeResist, uc.rangeResist );
        ParamGauge.SetGaugeParam( _BarAreaResist,  uc.areaResist );

        ParamGauge.SetGaugeParam( _BarPlain,     uc.GetNavmeshLayerCost( LayerSettings.NAVMESH_PLAIN ) );
        ParamGauge.SetGaugeParam( _BarWasteland, uc.GetNavmeshLayerCost( LayerSettings.NAVMESH_WASTELAND ) );
        ParamGauge.SetGaugeParam( _BarDesert,    uc.GetNavmeshLayerCost( LayerSettings.NAVMESH_DESERT ) );
        ParamGauge.SetGaugeParam( _BarWater,     uc.GetNavmeshLayerCost( LayerSettings.NAVMESH_WATER ) );
        ParamGauge.SetGaugeParam( _BarBush,      uc.GetNavmeshLayerCost( LayerSettings.NAVMESH_BUSH ) );
        ParamGauge.SetGaugeParam( _BarAir,       uc.GetNavmeshLayerCost( LayerSettings.NAVMESH_AIR ) );
    }
}
