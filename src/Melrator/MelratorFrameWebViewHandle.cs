using System;

public static partial class Melrator {

	/// <summary>
	/// Button callback for a web view handle. user is a raw IntPtr that has no type here.
	/// </summary>
	public delegate void MelratorFrameWebViewButtonCallback ( MelratorFrameWebViewHandle handle, string buttonId, IntPtr user );

	// A native web view, known to the game only by its handle.
	public struct MelratorFrameWebViewHandle {
	}

}
