public static partial class Melrator {
	/// <summary>
	/// Layers take implicit values: Background is 0, Foreground is 1 and Top is 2.
	/// </summary>
	public enum MelratorMovieLayer {
		Background,
		Foreground,
		Top,
	}

}
