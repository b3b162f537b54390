/// <summary>プロフィールのセリフの種類</summary>
public enum ProfileWordsType
{
	/// <summary>
	/// Implicit values: Comment is 0 and Death is 4.
	/// </summary>
	Comment,
	Entry,
	Skill,
	Help,
	Death,
}
