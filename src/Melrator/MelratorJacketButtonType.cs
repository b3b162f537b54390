public static partial class Melrator {
	/// <summary>
	/// Button values start at 1, so the value 0 matches no named button.
	/// </summary>
	public enum MelratorJacketButtonType {
		BACK = 1,
		RELOAD = 2,
		SETTINGS = 3,
	}

}
