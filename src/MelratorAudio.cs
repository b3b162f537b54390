/*
 * Audio API whose methods here return Melrator.MELRATOR_ERROR_NOT_SUPPORT, zero, null or nothing,
 * so no handle is ever produced by Create. MelratorAudioID wraps an integer handle, and its
 * finalizer passes the handle to MelratorAudio.Destroy, so release is tied to garbage collection.
 */
using UnityEngine;

public class MelratorAudioID
{
	public int ID;
	public MelratorAudioID(int id)
	{
		ID = id;
	}
	/// <summary>
	/// A finalizer runs on the garbage collector's thread, not Unity's main thread, and at a time
	/// the program does not control.
	/// </summary>
	~MelratorAudioID()
	{
		MelratorAudio.Destroy(this);
	}
};

public static class MelratorAudio
{
	public static int SetMasterVolume(float volume)
	{
		return Melrator.MELRATOR_ERROR_NOT_SUPPORT;
	}
	public static int PlayFile(string path)
	{
		return Melrator.MELRATOR_ERROR_NOT_SUPPORT;
	}
	public static MelratorAudioID Create(string path)
	{
		return null;
	}
	public static int Play(MelratorAudioID id, bool loopFlag)
	{
		return Melrator.MELRATOR_ERROR_NOT_SUPPORT;
	}
	public static void Destroy(MelratorAudioID id)
	{
	}
	public static void DestroyAll()
	{
	}
	public static int Pause(MelratorAudioID id)
	{
		return Melrator.MELRATOR_ERROR_NOT_SUPPORT;
	}
	public static int SetPosition(MelratorAudioID id, float offsetBySecond)
	{
		return Melrator.MELRATOR_ERROR_NOT_SUPPORT;
	}
	public static float GetPosition(MelratorAudioID id)
	{
		return 0.0f;
	}
	public static float GetLength(MelratorAudioID id)
	{
		return 0.0f;
	}
	public static int SetVolume(MelratorAudioID id, float volume)
	{
		return Melrator.MELRATOR_ERROR_NOT_SUPPORT;
	}
}
