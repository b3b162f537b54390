public static partial class Melrator {
	/// <summary>
	/// Layouts take implicit values: AspectFit is 0, AspectFill is 1 and ScaleToFill is 2.
	/// </summary>
	public enum MelratorMovieLayout {
		AspectFit,
		AspectFill,
		ScaleToFill,
	}

}
