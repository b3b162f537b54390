public static partial class Melrator {
	/// <summary>
	/// Jacket styles are numbered explicitly from 0 to 2, and BAR_2 is value 2.
	/// </summary>
	public enum MelratorJacketType {
		BAR = 0,
		ICON = 1,
		BAR_2 = 2,
	}

}
