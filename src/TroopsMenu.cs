/// <summary>編成（Troops）画面の WinMoniker.Group。0 は未設定</summary>
public enum TroopsMenu
{
	/// <summary>装備詳細</summary>
	Equipment = 19,

	/// <summary>ユニット詳細</summary>
	UnitPassive = 3,

	/// <summary>強化（ユニット・装備）</summary>
	Enhance = 8,

	/// <summary>限界突破</summary>
	LimitBreak = 11,

	/// <summary>装備強化対象選択</summary>
	EquipEnhanceSelect = 21,

	/// <summary>SPスキル強化</summary>
	SpSkill = 31,

	/// <summary>進化</summary>
	Evolution = 41,

	WorkPartyEdit = 52,
	UnitRebirth,
}
