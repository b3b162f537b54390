/*
 * Wraps a toggle that stands for one avatar part. Initialize stores the part and labels the
 * checkbox with its name and id. UpdateState enables the toggle only when the given unit's armour
 * allows that part, and unchecks it if it has just become disabled. OnChecked reports each change
 * to the unit preview controller.
 */
using UnityEngine;

public class AvatarCheckbox : MonoBehaviour {
  public MstAvatar.Param avatar { get; private set; }

  UIToggle toggle;

  /// <summary>
  /// Must run before value or OnChecked are used, because both rely on the cached toggle. The check
  /// argument only seeds the starting state through startsActive; it does not set value.
  /// </summary>
  public void Initialize (MstAvatar.Param mst, bool check) {
    avatar = mst;
    GetComponentInChildren<UILabel>().text = mst.name + "\n(" + mst.id + ")";

    toggle = GetComponent<UIToggle>();
    toggle.startsActive = check;
  }

  public bool value {
    get { return toggle.value; }
    set { toggle.value = value; }
  }

  public bool isEnabled {
    get { return GetComponent<UIToggle>().enabled; }
    set { GetComponent<UIToggle>().enabled = value; }
  }

  public void OnChecked () {
    UnitPreviewController.instance.OnAvatarCheckboxValueChange(avatar, toggle.value);
  }

  public void UpdateState (MstUnit.Param mstUnit) {
    switch (avatar.avatarType) {
    case AvatarType.Head:
      // A part can be chosen only when the unit's matching armour value is at least Light; a
      // whole-body part needs both upper and lower.
      isEnabled = (int)ArmorType.Light <= (int)mstUnit.headArmor;
      break;
    case AvatarType.Upper:
      isEnabled = (int)ArmorType.Light <= (int)mstUnit.upperArmor;
      break;
    case AvatarType.Downer:
      isEnabled = (int)ArmorType.Light <= (int)mstUnit.downerArmor;
      break;
    case AvatarType.Whole:
      isEnabled = (int)ArmorType.Light <= (int)mstUnit.upperArmor && (int)ArmorType.Light <= (int)mstUnit.downerArmor;
      break;
    }

    // A checked part that the new unit can no longer wear is cleared, so a disabled part never
    // stays selected.
    if (value && !isEnabled) {
      value = false;
    }
  }
}
