/// <summary>ユニット・武器・アバターの protect の値</summary>
public enum ProtectedUnitOrEquipmentStateKind
{
	OFF = 0,
	Unit_Protected = 1,
	Weapon_avatar_Protected = 1,
}
