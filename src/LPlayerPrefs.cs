/*
 * Stores int, float and string values in memory in m_Vals and writes them to a binary file in the
 * temporary cache folder. Every public call first loads the file if m_Vals is null. Set and Delete
 * calls change only memory until Save writes the whole dictionary back. The file holds SIGN, the
 * entry count, then a key, a type code and a value for each entry, and SIGN again. Reading checks
 * both signatures and rejects duplicate keys.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;

public static class LPlayerPrefs
{
	// 署名
	private const int SIGN = 0x12345678;

	// データ
	private class Data
	{
		public enum DTYPE
		{
			INT,
			FLOAT,
			STRING
		}
		/// <summary>
		/// Selects which of i, f or s holds the value; a getter returns the value only when its
		/// type matches.
		/// </summary>
		public DTYPE type;

		public int i;
		public float f;
		public string s;
	}
	/// <summary>
	/// Null means not yet loaded, or the last load could not open the file; any call then tries
	/// Load again.
	/// </summary>
	private static Dictionary<string, Data> m_Vals = null;

	/// <summary>
	/// パスの取得
	/// </summary>
	private static string savePath
	{
		get
		{
			return Application.temporaryCachePath + "/local.bin";
		}
	}

	/// <summary>
	/// ロードの状態
	/// </summary>
	private enum LOADSTATE
	{
		SUCCESS,
		FILEERROR,
		DATAERROR
	}

	/// <summary>
	/// ロード
	/// </summary>
	/// <param name="path">読み込むファイルのパス</param>
	/// <param name="result">読み込んだデータ</param>
	/// <returns>読み込んだ状態</returns>
	private static LOADSTATE DoLoad( string path, out Dictionary<string, Data> result )
	{
		result = null;

		if( !File.Exists( path ) ){
			// A missing file counts as DATAERROR, so Load treats it like bad data and starts from
			// an empty store.
			return LOADSTATE.DATAERROR;
		}

		// 戻すデータ
		LOADSTATE ret = LOADSTATE.FILEERROR;
		Dictionary<string, Data> vals = new Dictionary<string, Data>();

		// セーブデータ読み込み
		try{
			using(FileStream fs = new FileStream( path, FileMode.Open, FileAccess.Read )){
				using(BinaryReader reader = new BinaryReader(fs)){
					// From here on, any failure means the file opened but its contents were wrong;
					// a throw before this point returns FILEERROR.
					ret = LOADSTATE.DATAERROR;
					int sign;
					sign = reader.ReadInt32( );
					if( sign != SIGN ){
						throw new Exception();
					}

					int num = reader.ReadInt32( );
					for( int i = 0; i < num; i++ ){
						string key = reader.ReadString( );
						if( vals.ContainsKey( key ) ){
							throw new Exception();
						}
						Data data = new Data();
						data.type = (Data.DTYPE)reader.ReadInt32( );
						// The width of each value depends on this type code, so Save must write
						// the code before the value.
						switch( data.type ){
						case Data.DTYPE.INT:
							data.i = reader.ReadInt32( );
							break;
						case Data.DTYPE.FLOAT:
							data.f = reader.ReadSingle( );
							break;
						case Data.DTYPE.STRING:
							data.s = reader.ReadString( );
							break;
						}
						vals.Add( key, data );
					}
	
					// The trailing signature catches a cut-short file or a wrong count; reading
					// past the end throws and yields DATAERROR.
					sign = reader.ReadInt32( );
					if( sign != SIGN ){
						throw new Exception();
					}
	
					result = vals;

					return LOADSTATE.SUCCESS;
				}
			}
		}catch{
			return ret;
		}
	}

	/// <summary>
	/// ロード
	/// </summary>
	private static void Load( ){
		Dictionary<string, Data> vals;
		// FILEERROR leaves m_Vals null so the next call retries; DATAERROR, including a missing
		// file, gives an empty store that the next Save overwrites.
		if( DoLoad(savePath, out vals) == LOADSTATE.FILEERROR ){
			return;
		}

		if( vals == null ){
			m_Vals = new Dictionary<string, Data>();
		}else{
			m_Vals = vals;
		}
	}

	/// <summary>
	/// セーブへの書き込み
	/// </summary>
	public static void Save( ){
		if( m_Vals == null ){
			Load( );
		}

		// Load leaves m_Vals null when the file could not be opened; nothing is written then, so
		// the file on disk is not replaced by an empty store.
		if( m_Vals == null ){
			return;
		}

		try{
			// セーブ
			using(FileStream fs = new FileStream( savePath, FileMode.Create, FileAccess.Write )){
				using(BinaryWriter writer = new BinaryWriter(fs)){
					writer.Write( SIGN );
					writer.Write( m_Vals.Count );
					foreach( KeyValuePair<string, Data> v in m_Vals ){
						writer.Write( v.Key );
						writer.Write( (int)v.Value.type );
						switch( v.Value.type ){
						case Data.DTYPE.INT:
							writer.Write( v.Value.i );
							break;
						case Data.DTYPE.FLOAT:
							writer.Write( v.Value.f );
							break;
						case Data.DTYPE.STRING:
							writer.Write( v.Value.s );
							break;
						}
					}
					writer.Write( SIGN );
					fs.Flush( );
				}
			}
		}catch{
		}
	}

	/// <summary>
	/// すべて削除
	/// </summary>
	public static void DeleteAll( ){
		// Clearing m_Vals makes the next call reload; with the file gone, that load starts empty.
		m_Vals = null;
		File.Delete( savePath );
	}

	/// <summary>
	/// キー名の削除
	/// </summary>
	/// <param name="key">キー名</param>
	public static void DeleteKey( string key ){
		if( m_Vals == null ){
			Load( );
		}

		if( m_Vals != null ){
			m_Vals.Remove( key );
		}
	}

	/// <summary>
	/// キーの取得
	/// </summary>
	/// <param name="key">キー名</param>
	/// <param name="defaultValue">デフォルトの設定</param>
	/// <returns>キーの取得</returns>
	public static int GetInt( string key, int defaultValue = 0 )
	{
		if( m_Vals == null ){
			Load( );
		}

		Data data;
		// A key stored as another type also returns defaultValue; e.g. after SetFloat("k", 1.5f),
		// GetInt("k") gives 0.
		if( m_Vals != null && m_Vals.TryGetValue( key, out data ) && data.type == Data.DTYPE.INT ){
			return data.i;
		}

		return defaultValue;
	}

	/// <summary>
	/// キーの取得
	/// </summary>
	/// <param name="key">キー名</param>
	/// <param name="defaultValue">デフォルトの設定</param>
	/// <returns>キーの取得</returns>
	public static float GetFloat( string key, float defaultValue = 0.0f )
	{
		if( m_Vals == null ){
			Load( );
		}

		Data data;
		if( m_Vals != null && m_Vals.TryGetValue( key, out data ) && data.type == Data.DTYPE.FLOAT ){
			return data.f;
		}

		return defaultValue;
	}

	/// <summary>
	/// キーの取得
	/// </summary>
	/// <param name="key">キー名</param>
	/// <param name="defaultValue">デフォルトの設定</param>
	/// <returns>キーの取得</returns>
	public static string GetString( string key, string defaultValue = "" )
	{
		if( m_Vals == null ){
			Load( );
		}

		Data data;
		if( m_Vals != null && m_Vals.TryGetValue( key, out data ) && data.type == Data.DTYPE.STRING ){
			return data.s;
		}

		return defaultValue;
	}

	/// <summary>
	/// キーがあるかどうか
	/// </summary>
	/// <param name="key">キー名</param>
	/// <returns>キーがあるかどうか</returns>
	public static bool HasKey(string key)
	{
		if( m_Vals == null ){
			Load( );
		}

		return ( m_Vals != null && m_Vals.ContainsKey( key ) );
	}

	/// <summary>
	/// キーの設定
	/// </summary>
	/// <param name="key">キー名</param>
	/// <param name="value">設定する値</param>
	public static void SetInt( string key, int value )
	{
		if( m_Vals == null ){
			Load( );
		}

		if( m_Vals != null ){
			Data data;
			if( !m_Vals.TryGetValue( key, out data ) ){
				data = new Data();
				m_Vals.Add( key, data );
			}
			// The existing entry is reused and its type overwritten, so a key holds one type at a
			// time and the unused fields are reset.
			data.type = Data.DTYPE.INT;
			data.i = value;
			data.f = 0;
			data.s = EmptyString;
		}
	}

	/// <summary>
	/// キーの設定
	/// </summary>
	/// <param name="key">キー名</param>
	/// <param name="value">設定する値</param>
	public static void SetFloat( string key, float value )
	{
		if( m_Vals == null ){
			Load( );
		}

		if( m_Vals != null ){
			Data data;
			if( !m_Vals.TryGetValue( key, out data ) ){
				data = new Data();
				m_Vals.Add( key, data );
			}
			data.type = Data.DTYPE.FLOAT;
			data.i = 0;
			data.f = value;
			data.s = EmptyString;
		}
	}

	static string EmptyString = string.Empty;
	/// <summary>
	/// キーの設定
	/// </summary>
	/// <param name="key">キー名</param>
	/// <param name="value">設定する値</param>
	public static void SetString( string key, string value )
	{
		if( m_Vals == null ){
			Load( );
		}

		if( m_Vals != null ){
			Data data;
			if( !m_Vals.TryGetValue( key, out data ) ){
				data = new Data();
				m_Vals.Add( key, data );
			}
			data.type = Data.DTYPE.STRING;
			data.i = 0;
			data.f = 0;
			// Null is stored as the empty string, so GetString never returns null for a key set
			// this way.
			data.s = !string.IsNullOrEmpty( value ) ? value : EmptyString;
		}
	}

}
