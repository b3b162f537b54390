/// <summary>登録時の性別（値は GenderType と同じ）</summary>
public enum UnitGenderType
{
	Male = 1,
	Femle = 2,
}
