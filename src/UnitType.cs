/// <summary>ユニットの種類。値はマスターの整数</summary>
public enum UnitType
{
	/// <summary>通常ユニット（type == 0）</summary>
	Unit = 0,
	Summon,
	Material,
	Fairy,
	Npc,

	/// <summary>
	/// Normal, Player and ALL all equal Unit (0), so a value cannot tell them apart.
	/// </summary>
	Normal = Unit,
	Player = Unit,
	ALL = Unit,
}
