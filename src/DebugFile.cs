using UnityEngine;

/// <summary>
/// Debug file.
/// </summary>
public class DebugFile {
	/// <summary>
	/// Discards the message; calls produce no output.
	/// </summary>
	public static void Log(string str){
	}
}
