/*
 * Drives the panel under the fitting room: on start it hides the per-slot equipment icons and
 * rewinds the effect icon tweens. SetImpossible toggles a marker on each of the four slots:
 * weapon, upper, downer and head. EffectUpdate first hides every slot effect, then turns on the
 * aura for each slot whose equipped item UnitManager reports as event equipment, so it can be
 * called again on each selection change.
 */
using UnityEngine;

public class UnitFittingRoomUnderPanel : MonoBehaviour {
    [SerializeField]
    private GameObject _ImpossibleWeapon;
    [SerializeField]
    private GameObject _ImpossibleUpper;
    [SerializeField]
    private GameObject _ImpossibleDowner;
    [SerializeField]
    private GameObject _ImpossibleHead;

    public GameObject[] _IconWeapon;
    public GameObject[] _IconUpper;
    public GameObject[] _IconDowner;
    public GameObject[] _IconHead;
    public GameObject[] _IconEffect;
    public GameObject[] _IconLight;

    [SerializeField]
    private ObjectList _WeaponEffect;
    [SerializeField]
    private ObjectList _UpperEffect;
    [SerializeField]
    private ObjectList _DownerEffect;
    [SerializeField]
    private ObjectList _HeadEffect;

    public void Start()
    {
        IconInit();
    }

    public void IconInit()
    {
        // Every entry in these arrays must be assigned, since each one is dereferenced.
        foreach (var obj in _IconWeapon) obj.SetActive(false);
        foreach (var obj in _IconUpper) obj.SetActive(false);
        foreach (var obj in _IconDowner) obj.SetActive(false);
        foreach (var obj in _IconHead) obj.SetActive(false);

        // Effect icons are not deactivated here; only their tweens are reset.
        foreach(var obj in _IconEffect )
        {
            // Objects without a TweenScale or TweenAlpha are skipped, so effect icons may carry
            // either tween, both or neither.
            var TW_Scale = obj.GetComponent<TweenScale>();
            if (TW_Scale != null) TW_Scale.ResetToBeginning();
            var TW_Alpha = obj.GetComponent<TweenAlpha>();
            if (TW_Alpha != null) TW_Alpha.ResetToBeginning();
        }
    }

    /// <summary>
    /// 選択不能アイコン表示
    /// </summary>
    public void SetImpossible(bool weapon, bool upper, bool downer, bool head )
    {
        // Each flag maps straight to its slot's marker, with true showing it.
        _ImpossibleWeapon.SetActive(weapon);
        _ImpossibleUpper.SetActive(upper);
        _ImpossibleDowner.SetActive(downer);
        _ImpossibleHead.SetActive(head);
    }


    /// <summary>
    /// 選択装備のフィッティングルームに表示するエフェクトの更新
    /// </summary>
    public void EffectUpdate(int weaponMstID, int[] clothsMstID )
    {
        // Clearing all four lists first means a slot that gets no item in this call stays hidden.
        _WeaponEffect.SetActiveALL(false);
        _UpperEffect.SetActiveALL(false);
        _DownerEffect.SetActiveALL(false);
        _HeadEffect.SetActiveALL(false);
        // The same child name is looked up in every ObjectList, so each list needs an object of
        // this name.
        string name = "TerrainProper_Aura";


        //  イベント装備に設定されてたらtrueにする
        bool mapEventAbility = UnitManager.IsEventAbilityCheck(EventAbilityType.Weapon, weaponMstID);
        _WeaponEffect.GetGameObject(name).SetActive(mapEventAbility);

        foreach (var id in clothsMstID)
        {
            MstAvatar.Param param = MstAvatar.instance.Search(id);

            //  イベント装備に設定されてたらtrueにする
            mapEventAbility = UnitManager.IsEventAbilityCheck(EventAbilityType.Avatar, id);
            // Later ids overwrite earlier ones for the same slot. For example, a flagged Whole
            // item followed by an unflagged Upper item leaves downer on and upper off.
            switch (param.avatarType)
            {
                case AvatarType.Head:
                    _HeadEffect.GetGameObject(name).SetActive(mapEventAbility);
                    break;
                case AvatarType.Upper:
                    _UpperEffect.GetGameObject(name).SetActive(mapEventAbility);
                    break;
                case AvatarType.Downer:
                    _DownerEffect.GetGameObject(name).SetActive(mapEventAbility);
                    break;
                case AvatarType.Whole:
                    _UpperEffect.GetGameObject(name).SetActive(mapEventAbility);
                    _DownerEffect.GetGameObject(name).SetActive(mapEventAbility);
                    break;

                // Other avatar types have no slot effect and are ignored.
                default:
                    break;
            }
        }
        return;
    }

}
