/// <summary>音量の種類</summary>
public enum VolumeType
{
	/// <summary>
	/// Implicit values: BGM is 0, SE 1 and Voice 2.
	/// </summary>
	BGM,
	SE,
	Voice,
}
