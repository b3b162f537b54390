/// <summary>ユニットの装甲タイプ</summary>
public enum ArmorType
{
	/// <summary>0</summary>
	None = 0,

	/// <summary>固定装甲</summary>
	Fixed		= 1,

	/// <summary>軽装甲</summary>
	Light		= 2,

	/// <summary>中装甲</summary>
	Middle		= 3,

	/// <summary>重装甲</summary>
	Heavy		= 4,
}
