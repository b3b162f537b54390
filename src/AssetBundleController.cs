/*
 * Downloads Unity asset bundles and hands their main assets to callbacks, through one persistent
 * controller object. Init fetches a version bundle whose per-file CRC table then sets the URL and
 * cache key for each later load. Until that table arrives, or when a name has no CRC, loads finish
 * with null. Loads are keyed by file name without directory or extension: concurrent requests for
 * one name wait for the first, and results can be kept in a dictionary. Network failures back off
 * with a shared delay that grows one second per failure up to RETRY_INTERVAL.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;

using UnityEngine;


public class AssetBundleController : UnityEngine.MonoBehaviour
{
	public delegate IEnumerator OnLoadDelegate(UnityEngine.Object o);
	public delegate void OnProgressDelegate(float progress);

	/// <summary>
	/// Upper bound of error_interval, so no backoff wait is longer than this.
	/// </summary>
	const int	RETRY_INTERVAL = 15;	// seconds

	public static string serverName { get; set; }
	public static string dirPostfix{ get; set; }

	static AssetBundleVersion versions;

	static AssetBundleController m_Instance = null;
	public static bool isReady{ get; private set; }
	/// <summary>
	/// The getter always returns false and the setter discards its value, so Init always downloads
	/// the version table and LoadAsset always takes the bundle path.
	/// </summary>
	public static bool UseResources{ get { return false; } set { } }


	public static AssetBundleController instance
	{
		get { return m_Instance; }
	}
	public int downloadCount{ get; private set; }
	public static long assetCode { get; private set; }

	/// <summary>
	/// Names of loads in flight; another request for the same name polls once per frame until the
	/// first one removes it.
	/// </summary>
	HashSet<string>					loadingAssets = new HashSet<string>();
	/// <summary>
	/// Finished results by name. Init and each level load clear it; that drops the references
	/// without unloading the objects.
	/// </summary>
	Dictionary<string, UnityEngine.Object>	loadedAssets = new Dictionary<string, UnityEngine.Object>();

	/// <summary>
	/// Retry delay shared by every coroutine of this instance; repeated failures wait 1, 2, 3 and
	/// so on, then 15 seconds each.
	/// </summary>
	int	error_interval = 1;	// seconds

	/// <summary>
	/// Reads the app's own managed assembly from inside the package and derives assetCode from its
	/// MD5 hash.
	/// </summary>
	IEnumerator DoIndex()
	{
		using( UnityEngine.WWW www = new UnityEngine.WWW( "jar:file://" + Application.dataPath + "!/assets/bin/Data/Managed/Assembly-CSharp.dll") )
		{
			yield return www;

			MD5 md5 = new MD5CryptoServiceProvider();
			byte[] hash = md5.ComputeHash(www.bytes);
			// Puts the first four hash bytes, with the top bit of the first cleared, into bits 24
			// to 54. For example, bytes FF 01 02 03 give 0x007F010203000000, so the low 24 bits
			// are always zero.
			assetCode = ((long)(hash[0] & 0x7f) << 48) + ((long)hash[1] << 40) + ((long)hash[2] << 32) + ((long)hash[3] << 24);
		}
	}


	void Awake()
	{
		// The first instance claims the singleton and starts hashing; any later copy is renamed
		// with a "_destroy" suffix and destroyed.
		if (GetInstanceBeforeStart() == this) {
			StartCoroutine (DoIndex ());
		} else {
			gameObject.name = gameObject.name + "_destroy";
			UnityEngine.Object.Destroy(gameObject);	
		}
	}

	public static AssetBundleController GetInstance()
	{
		return m_Instance;
	}

	public AssetBundleController GetInstanceBeforeStart()
	{
		if( m_Instance == null )
		{
			m_Instance = this;
			DontDestroyOnLoad( gameObject );
		}
		return m_Instance;
	}

	/// <summary>
	/// Callers treat these errors as final and report them without retrying.
	/// </summary>
	static bool IncompatibleDataError(string error)
	{
		if( 0 <= error.IndexOf( "Rebuild the AssetBundle to fix this error." ) // 3.5
		 || 0 <= error.IndexOf( "CRC Mismatch." ) )	// 4.2
		{
			return true;
		}
		return false;
	}

	void OnDisable()
	{
		loadingAssets.Clear();
	}

	/// <summary>
	/// Resets the table and cache before downloading again; the outcome arrives only through the
	/// callbacks.
	/// </summary>
	public void Init( string serverUrl, string _dirPostfix, long versionId, Action onSuccess, Action onError, Action onVersionError, OnProgressDelegate onProgress )
	{
		serverName = serverUrl;
		dirPostfix = _dirPostfix;
		isReady = false;
		versions = null;

		loadedAssets.Clear();

		Debug.Log("DownloadVersions: " + serverName);
		if (!UseResources)
		    StartCoroutine( DownloadVersions( "versions", versionId, onSuccess, onError, onVersionError, onProgress ) );
		else
		{
			isReady = true;
			if (onSuccess != null)
				onSuccess();
		}
	}

	IEnumerator DownloadVersions( string versionsPath, long versionId, Action onSuccess, Action onError, Action onVersionError, OnProgressDelegate onProgress )
	{
		AssetBundleVersion ver = null;

		// Here versionId, rather than a CRC, becomes the d query value.
		string path = GetAssetBundlePath(versionsPath, versionId);
		using( UnityEngine.WWW www = new UnityEngine.WWW( path ) )
		{
			using (new SleepLock())
			{
				while(!www.isDone)
				{
					if (onProgress != null)
						onProgress(www.progress);
					yield return 0;
				}
				yield return www;
			}

			if (string.IsNullOrEmpty(www.error))
            {
                Debug.Log("DownloadVersions: " + www.url);
                try
				{
					UnityEngine.AssetBundle bundle = www.assetBundle;
					ver = bundle.mainAsset as AssetBundleVersion;
					// Unload(false) frees the bundle but keeps the version object already taken
					// from it.
					bundle.Unload(false);
				}
				catch( Exception e )
				{
					Debug.LogException(e);
				}
				if( ver == null )
				{
					if (onVersionError != null)
						onVersionError();
				}
				else
				{
					ver.Sort();
				}
			}
			else
			{
				Debug.Log(www.url + ": " + www.error);
            	// Incompatible data calls onVersionError at once. Other errors wait the backoff
            	// delay and call onError; this coroutine does not retry by itself.
            	if( IncompatibleDataError(www.error) )
				{
					if (onVersionError != null)
						onVersionError();
				}	
				else
				{
					yield return StartCoroutine(JsonRpc.WaitForSecondsRealtime( error_interval ));
					error_interval = Mathf.Min(error_interval + 1, RETRY_INTERVAL);

					if (onError != null)
						onError();
				}
			}
		}

		// After any failure versions stays null, so later loads keep finishing with null.
		if( ver == null )
			yield break;
			
		// Loads use LoadFromCacheOrDownload, so the table is published only once Unity's cache is
		// usable.
		while (!Caching.enabled || !Caching.ready)
			yield return 0;

		versions = ver;
		Resources.UnloadUnusedAssets();
		if (onSuccess != null)
			onSuccess();
		// Set after onSuccess returns, so the callback still sees isReady as false.
		isReady = true;
	}


	public string[] PreloadAssetList()
	{
		if( versions == null )
			return new string[0];
		string[] paths = versions.paths;
		return Array.FindAll(paths, it => it.StartsWith("Preload"));
	}

	public uint FileCRC(string path)
	{
		if( versions == null )
			return 0;
		// Returns 0 before any table is loaded, the same value _LoadAsset treats as an unknown
		// file.
		return versions.GetCRC(Path.GetFileNameWithoutExtension(path));
	}

	/// <summary>
	/// downloadCount goes up here, and the coroutine lowers it on each of its exit paths, so it
	/// counts loads not yet finished.
	/// </summary>
	public Coroutine LoadAsset( string path, bool cacheable, OnLoadDelegate onComplete, OnProgressDelegate onProgress = null )
	{
		downloadCount++;
		if (UseResources)
			return StartCoroutine( LoadAssetFromResources(path, cacheable, onComplete, onProgress) );
		return StartCoroutine( _LoadAsset(path, cacheable, onComplete, onProgress) );
	}

	// The same load as LoadAsset, run by the caller's own coroutine.
	public IEnumerator LoadAssetAsync( string path, bool cacheable, OnLoadDelegate onComplete, OnProgressDelegate onProgress = null )
	{
		downloadCount++;
		if (UseResources)
			return LoadAssetFromResources(path, cacheable, onComplete, onProgress);
		return _LoadAsset(path, cacheable, onComplete, onProgress);
	}

	/// <summary>
	/// An exception thrown by the callback is logged and gives null, so the loader still reaches
	/// its downloadCount decrement.
	/// </summary>
	IEnumerator CallOnComplete(OnLoadDelegate onComplete, UnityEngine.Object asset)
	{
		IEnumerator e = null;
		if (onComplete != null)
		{
			try
			{
				e = onComplete(asset);
			}
			catch( Exception exc )
			{
				Debug.LogException(exc);
			}
		}
		return e;
	}

	void CallOnProgress(OnProgressDelegate onProgress, float progress)
	{
		if( onProgress != null )
		{
			try
			{
				onProgress(progress);
			}
			catch( Exception e )
			{
				Debug.LogException(e);
			}
		}
	}

	IEnumerator LoadAssetFromResources( string path, bool cacheable, OnLoadDelegate onComplete, OnProgressDelegate onProgress )
	{
		string filename = Path.GetFileNameWithoutExtension(path);
		while (loadingAssets.Contains(filename))
		    yield return 0;

		UnityEngine.Object obj;
		if (cacheable && loadedAssets.TryGetValue(filename, out obj))
		{
			yield return 0;
			CallOnProgress(onProgress, 1);
			IEnumerator e;
			if ((e = CallOnComplete(onComplete, obj)) != null)
				yield return StartCoroutine(new SafeEnumerator(e));
			downloadCount--;
			yield break;
		}

		loadingAssets.Add(filename);
		UnityEngine.Object asset = null;
		ResourceRequest request = Resources.LoadAsync (path);
		yield return request;
        asset = request.asset;
		loadingAssets.Remove(filename);

		IEnumerator e2;
		if (asset == null)
		{
			CallOnProgress(onProgress, 1);
			if( (e2 = CallOnComplete(onComplete, null)) != null )
				yield return StartCoroutine(new SafeEnumerator(e2));
		}
		else
		{
			CallOnProgress(onProgress, 1);
			if ( (e2 = CallOnComplete(onComplete, asset)) != null)
				yield return StartCoroutine(new SafeEnumerator(e2));
			// This path caches only assets that are not GameObjects.
			if (cacheable && !(asset is GameObject))
				loadedAssets.Add(filename, asset);
		}
		downloadCount--;
	}

	IEnumerator _LoadAsset( string path, bool cacheable, OnLoadDelegate onComplete, OnProgressDelegate onProgress)
	{
		using ((new SleepLock()))
		{
			// With no version table yet, the load waits one frame and finishes with null.
			if (versions == null)
			{
				yield return 0;
				CallOnProgress(onProgress, 1);
				IEnumerator e;
				if( (e = CallOnComplete(onComplete, null)) != null )
					yield return StartCoroutine(new SafeEnumerator(e));
				downloadCount--;
				yield break;
			}

			string filename = Path.GetFileNameWithoutExtension(path);
			while (loadingAssets.Contains(filename))
				yield return 0;

			UnityEngine.Object obj;
			if (cacheable && loadedAssets.TryGetValue(filename, out obj))
			{
				yield return 0;
				CallOnProgress(onProgress, 1);
				IEnumerator e;
				if ((e = CallOnComplete(onComplete, obj)) != null)
					yield return StartCoroutine(new SafeEnumerator(e));
				downloadCount--;
				yield break;
			}

			uint crc = versions.GetCRC(filename);
			Debug.Log ("filename :" + filename + " / crc :" + crc);
			// A name missing from the table makes no request and finishes with null.
			if (crc == 0)
			{
				yield return 0;
				CallOnProgress(onProgress, 1);
				IEnumerator e;
				if( (e = CallOnComplete(onComplete, null)) != null )
					yield return StartCoroutine(new SafeEnumerator(e));
				downloadCount--;
				yield break;
			}

			path = GetAssetBundlePath(filename, crc);
			// Each new load starts the backoff from one second again.
			error_interval = 1;
			loadingAssets.Add(filename);
			while (true)
			{
				Debug.Log ("start :");
				Debug.Log("LoadFromCacheOrDownload: " + path + " (" + crc + ")");
				// The CRC passed in lets Unity check the bundle; version 0 is fixed, so the CRC in
				// the URL query separates builds.
				using( UnityEngine.WWW www = UnityEngine.WWW.LoadFromCacheOrDownload( path, 0, crc ) )
				{
					while( !www.isDone )
					{
						CallOnProgress(onProgress, www.progress);
						yield return 0;
					}
					yield return www;

					UnityEngine.AssetBundle bundle = null;
					if( string.IsNullOrEmpty( www.error ) )
					{
						try
						{
							bundle = www.assetBundle;
						}
						catch( Exception e )
						{
							Debug.LogException(e);
						}
					}
					else
					{
						Debug.Log("LoadFromCacheOrDownload: " + www.url + ": " + www.error);
						// Only errors other than incompatible data loop back to retry.
						// Incompatible data falls through with a null bundle, and the load
						// finishes with null.
						if( !IncompatibleDataError(www.error) )
						{
							yield return StartCoroutine(JsonRpc.WaitForSecondsRealtime( error_interval ));
							error_interval = Mathf.Min(error_interval + 1, RETRY_INTERVAL);
							continue;
						}
					}

					IEnumerator e2;
					if (bundle != null)
					{
						UnityEngine.Object loaded = null;
						try
						{
							loaded = bundle.mainAsset;
						}
						catch( Exception e )
						{
							Debug.LogException(e);
						}
						GameObject go = loaded as GameObject;
						CallOnProgress(onProgress, 1);
						if ((e2 = CallOnComplete(onComplete, loaded)) != null)
							yield return StartCoroutine(new SafeEnumerator(e2));
						// Unlike the resources path, this one caches only when the main asset is a
						// GameObject.
						if (cacheable && go != null)
							loadedAssets.Add(filename, loaded);
						// Unloads only after the callback has finished and keeps the objects
						// already loaded.
						bundle.Unload(false);
					}
					else
					{
						CallOnProgress(onProgress, 1);
						if ((e2 = CallOnComplete(onComplete, null)) != null)
							yield return StartCoroutine(new SafeEnumerator(e2));
					}
					// The name is freed only after the callback, so a waiting request for it finds
					// the cached result if one was stored.
					loadingAssets.Remove(filename);
					break;
				}
			}
		}
		downloadCount--;
	}

	public void UnloadAsset( string path )
	{
		string filename = Path.GetFileNameWithoutExtension(path);
		UnityEngine.Object o;
		if (loadedAssets.TryGetValue(filename, out o))
		{
			Resources.UnloadAsset(o);
			loadedAssets.Remove(filename);
		}
	}

	public void UnloadAsset( UnityEngine.Object asset )
	{
		Resources.UnloadAsset(asset);
		// The break is needed: going on with foreach after Remove would make the enumerator throw.
		foreach (var pair in loadedAssets)
		{
			if (pair.Value == asset)
			{
				loadedAssets.Remove(pair.Key);
				break;
			}
		}
	}

	string GetAssetBundlePath(string filename, long crc)
	{
		// For example, filename "Preload_ui", crc 1234 and dirPostfix "_hd" give serverName +
		// "assetbundles/android_hd/Preload_ui.unity3d?d=1234"; serverName must end in a slash.
		return string.Format( "{0}assetbundles/android{1}/{2}.unity3d?d={3}", serverName, dirPostfix, filename, crc );
	}

	void OnLevelWasLoaded()
	{
		loadedAssets.Clear();
	}

	public void OnApplicationPause(bool paused)
	{
		if(paused)
			return;
		// On resume the backoff starts from one second again.
		error_interval = 1;
	}


    public static void DestroyManager()
	{
		if( GetInstance() != null )
		{
			Destroy( GetInstance().gameObject );
			// Clearing the field lets the next controller's Awake claim the singleton.
			m_Instance = null;
		}
	}
}
