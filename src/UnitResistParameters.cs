/*
 * Holds nine UIFluctuationParam widgets assigned in the inspector, three for attack resistance and
 * six for terrain values, and exposes each one through a read-only property. Nothing here writes
 * values; callers fetch a widget and set it themselves.
 */
using UnityEngine;

public class UnitResistParameters : MonoBehaviour
{
	[SerializeField]
    private UIFluctuationParam _MeleeResist;
  
	public UIFluctuationParam MeleeResist{ get{ return _MeleeResist; } }
	
	[SerializeField]
    private UIFluctuationParam _RangeResist;

	public UIFluctuationParam RangeResist{ get{ return _RangeResist; } }
	
	[SerializeField]
    private UIFluctuationParam _AreaResist;

	public UIFluctuationParam AreaResist{ get{ return _AreaResist; } }
	
    [SerializeField]
    private UIFluctuationParam _Plain;

	public UIFluctuationParam Plain{ get{ return _Plain; } }

    [SerializeField]
    private UIFluctuationParam _Wasteland;

	public UIFluctuationParam Wasteland{ get{ return _Wasteland; } }

    [SerializeField]
    private UIFluctuationParam _Desert;

	public UIFluctuationParam Desert{ get{ return _Desert; } }

    [SerializeField]
    private UIFluctuationParam _Water;

	public UIFluctuationParam Water{ get{ return _Water; } }

    [SerializeField]
    private UIFluctuationParam _Bush;

	public UIFluctuationParam Bush{ get{ return _Bush; } }

    [SerializeField]
    private UIFluctuationParam _Air;

	public UIFluctuationParam Air{ get{ return _Air; } }
}
