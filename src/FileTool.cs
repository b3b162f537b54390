using UnityEngine;
using System.Security.Cryptography;
using System.IO;
using System.Text;
using System;

public class FileTool
{
	private static byte[] s_IntBytes	= new byte[4];
	private static byte[] s_NullBytes	= new byte[0];

	/**
	 * Append the Lost Path Separator Character.
	 */
	public static string PathTerminate(string path)
	{
		// Adds a trailing slash; a null or empty path becomes "/".
		if(String.IsNullOrEmpty(path) || path[path.Length-1] != '/')
		{
			return path + '/';
		}
		return path;
	}

	/**
	 * Determines whether the specified path is a subdirectory of the specified base path.
	 *
	 * @   basepath	base path
	 * @   path	search path
	 * @result true ... Possible	false ... Not possible
	 */
	public static bool CheckSubdirectory( string basepath, string path)
	{
		basepath = PathTerminate(basepath);
		path     = PathTerminate(path    );
		// If the lengths match, they can not be a subdirectory.
		// If the number of arguments after the Substring compare matches the same, it can not be a subdirectory.
		return (basepath.Length < path.Length) && (0 == basepath.ToLower().CompareTo(path.Substring(0, basepath.Length).ToLower()));
	}

	/**
	 * It returns true if it has the specified extension.
	 */
	public static bool CheckExtension( string ext, string path)
	{
		// If the lengths match, they only have the extension.
		// If the number of arguments after the Substring compare matches the same, has extension.
		return (ext.Length < path.Length) && (0 == ext.ToLower().CompareTo(path.Substring(path.Length - ext.Length).ToLower()));
	}

	/**
	 * Gets a string that removes the parent directory.
	 *
	 * @   basepath	base path
	 * @   path	search path
	 */
	public static string RemoveParentDirectory( string basepath, string path)
	{
		// Assumes path begins with basepath; a shorter path throws.
		return path.Substring(basepath.Length);
	}

	/**
	 * Separate into the directory at the beginning of the path and the rest of the path.
	 *
	 * @   path	source directory path
	 * @   dir	directory at the beginning
	 * @   subdir	rest of directory path
	 * @result There are/None of the rest of the path.
	 */
	public static bool SplitPath( string path, out string dir, out string subdir)
	{
		// dir keeps its trailing slash, e.g. "a/b/c" splits into "a/" and "b/c".
		int i = path.IndexOf('/');
		if(0 <= i)
		{
			subdir = path.Substring(i + 1);
			dir    = path.Substring(0, i + 1);
			return true;
		}

		subdir = path;
		dir = string.Empty;
		return false;
	}

	/**
	 * Remove the extension.
	 *
	 * @   path	Source String
	 */
	public static string RemoveExtension( string path)
	{
		// The last dot anywhere counts, so a dot in a directory name with no extension cuts the
		// directory.
		int i = path.LastIndexOf('.');
		if (0 <= i)
		{
			return path.Substring(0, i);
		}
		return path;
	}

	/**
	 * Separate to the file name without the path of the last and path.
	 *
	 * @   path	Source String
	 * @   dir	path
	 * @   filename	File name
	 * @result There are/None of the rest of the path.
	 */
	public static bool SplitFilename(string path, out string dir, out string filename)
	{
		// Splits at the last slash, e.g. "a/b/c.png" gives "a/b/" and "c.png".
		int i = path.LastIndexOf('/');
		if(0 <= i)
		{
			filename = path.Substring(i+1);
			dir      = path.Substring(0, i+1);
			return true;
		}

		filename = path;
		dir = string.Empty;
		return false;
	}

	public static void TransformMD5(MD5CryptoServiceProvider md5, byte[] data)
	{
		md5.TransformBlock(data, 0, data.Length, null, 0);
	}

	public static void TransformMD5(MD5CryptoServiceProvider md5, int data)
	{
		// Big-endian bytes, so the digest does not depend on platform byte order; the shared
		// buffer makes this not thread-safe.
		s_IntBytes[0] = (byte)(data >> 24);
		s_IntBytes[1] = (byte)(data >> 16);
		s_IntBytes[2] = (byte)(data >> 8);
		s_IntBytes[3] = (byte)(data);
		md5.TransformBlock(s_IntBytes, 0, s_IntBytes.Length, null, 0);
	}

	public static void TransformMD5File(MD5CryptoServiceProvider md5, string path)
	{
		// A missing file adds nothing to the hash rather than throwing.
		if (File.Exists(path)) {
			using(var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				byte[] readBytes = new byte[4096];
				int readSize;
				while(0 < (readSize = fs.Read(readBytes, 0, readBytes.Length)))
				{
					md5.TransformBlock(readBytes, 0, readSize, null, 0);
				}
			}
		}
	}

	public static void TransformFinalMD5(MD5CryptoServiceProvider md5)
	{
		// Must be called once after all blocks before reading md5.Hash.
		md5.TransformFinalBlock(s_NullBytes, 0, 0);
	}

	public static string BytesToHexString(byte[] bytes)
	{
		StringBuilder sb = new StringBuilder();
		for(int i=0; i<bytes.Length; ++i)
		{
			// Uppercase hex, two digits per byte.
			sb.Append(bytes[i].ToString("X2"));
		}
		return sb.ToString();
	}
}
