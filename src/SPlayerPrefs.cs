/*
 * Keeps int, float and string values in memory in m_Vals and saves them with AES to a file in the
 * persistent data folder. Loading reads the main file and falls back to the previous save when the
 * main one is missing or rejected. Save writes a temporary file, reads it back and compares every
 * entry with memory. Only then does it rotate the current save to the old path and move the
 * temporary file into place. Getters and setters load on first use and change only memory until
 * Save.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;
using System.Security.Cryptography;

public static class SPlayerPrefs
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
		public DTYPE type;

		public int i;
		public float f;
		public string s;
	}
	private static string EmptyString = string.Empty;
	/// <summary>
	/// Null until a load succeeds or finds no usable data; a load that could not open a file leaves
	/// it null, so the next call retries.
	/// </summary>
	private static Dictionary<string, Data> m_Vals = null;

	/// <summary>
	/// パスの取得
	/// </summary>
	private static string savePath
	{
		get
		{
			return Application.persistentDataPath + "/save.bin";
		}
	}
	/// <summary>
	/// Previous save, used by Load when the main file yields nothing.
	/// </summary>
	private static string oldSavePath{
		get
		{
			return savePath+"old";
		}
	}
	/// <summary>
	/// Staging file for Save; it becomes the main file only after it reads back identical to
	/// memory.
	/// </summary>
	private static string tmpSavePath{
		get
		{
			return savePath+"tmp";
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

		// A missing file returns DATAERROR with a null result, which Load treats as no data rather
		// than an open failure.
		if( !File.Exists( path ) ){
			return LOADSTATE.DATAERROR;
		}

		// 戻すデータ
		LOADSTATE ret = LOADSTATE.FILEERROR;
		Dictionary<string, Data> vals = new Dictionary<string, Data>();

		// セーブデータ読み込み
		try{
			using(AesManaged aesManaged = new AesManaged()){
				aesManaged.Padding = PaddingMode.ISO10126;
				using(FileStream fs = new FileStream( path, FileMode.Open, FileAccess.Read )){
				using(ICryptoTransform decryptor = aesManaged.CreateDecryptor( key, iv )){
				using(CryptoStream cs = new CryptoStream(fs, decryptor, CryptoStreamMode.Read)){
				using(BinaryReader reader = new BinaryReader(cs)){

					// From here on, any throw means bad contents, including bytes that fail to
					// decrypt.
					ret = LOADSTATE.DATAERROR;
					int tmpInt;
					// The leading int is the random value Save writes first; here it is read only
					// to skip past it.
					tmpInt = reader.ReadInt32( );
					int sign = reader.ReadInt32( );
					if( sign != SIGN ){
						throw new Exception();
					}

					int count = reader.ReadInt32( );
					for( int i = 0; i < count; i++ ){
						string key = reader.ReadString( );
						if( vals.ContainsKey( key ) ){
							throw new Exception();
						}
						Data data = new Data();
						data.type = (Data.DTYPE)reader.ReadInt32( );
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
	
					sign = reader.ReadInt32( );
					if( sign != SIGN ){
						throw new Exception();
					}
	
					result = vals;

					return LOADSTATE.SUCCESS;
				}}}}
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
		if( DoLoad(savePath, out vals) == LOADSTATE.FILEERROR ){
			return;
		}

		// The old save is tried only when the main file yielded no data; e.g. a main file with a
		// bad trailing signature gives DATAERROR and null, so the old save loads instead.
		if( vals == null && DoLoad(oldSavePath, out vals) == LOADSTATE.FILEERROR ){
			return;
		}

		// Both files missing or rejected gives an empty store.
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

		if( m_Vals == null ){
			return;
		}

		bool tmpWrite = false;
		// Written as the first int so the read-back can tell this temporary file from one left by
		// an earlier Save.
		int tmpValue = UnityEngine.Random.RandomRange (0, Int32.MaxValue);

		try{
			// 安全に取った状態にするために一旦tmpに書いて新しい方にします
			using(AesManaged aesManaged = new AesManaged()){
				aesManaged.Padding = PaddingMode.ISO10126;
				using(FileStream fs = new FileStream( tmpSavePath, FileMode.Create, FileAccess.Write )){
				using(ICryptoTransform encryptor = aesManaged.CreateEncryptor( key, iv )){
				using(CryptoStream cs = new CryptoStream(fs, encryptor, CryptoStreamMode.Write)){
				using(BinaryWriter writer = new BinaryWriter(cs)){

					writer.Write( tmpValue );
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

					// Set before the streams are disposed; if disposal, which writes the final
					// cipher block, throws, the catch clears it again.
					tmpWrite = true;
				}}}}
			}
		}catch{
			tmpWrite = false;
		}

		if( tmpWrite ){
			// 読み直して上書きしてOKな状態かを調べます
			try{
				using(AesManaged aesManaged = new AesManaged()){
					aesManaged.Padding = PaddingMode.ISO10126;
					using(FileStream fs = new FileStream( tmpSavePath, FileMode.Open, FileAccess.Read )){
					using(ICryptoTransform decryptor = aesManaged.CreateDecryptor( key, iv )){
					using(CryptoStream cs = new CryptoStream(fs, decryptor, CryptoStreamMode.Read)){
					using(BinaryReader reader = new BinaryReader(cs)){

						if( tmpValue != reader.ReadInt32() ){
							throw new Exception();
						}
						int sign;
						sign = reader.ReadInt32( );
						if( sign != SIGN ){
							throw new Exception();
						}
	
						if( m_Vals.Count != reader.ReadInt32( ) ){
							throw new Exception();
						}
						// Each key read is looked up in m_Vals, so order doesn't matter, but a
						// changed count or an unknown key, type or value rejects the temporary
						// file.
						for( int i = 0; i < m_Vals.Count; i++ ){
							string key = reader.ReadString( );
							if( !m_Vals.ContainsKey( key ) ){
								throw new Exception();
							}
							Data data = m_Vals[key];
							if( data.type != (Data.DTYPE)reader.ReadInt32( ) ){
								throw new Exception();
							}
							switch( data.type ){
							case Data.DTYPE.INT:
								if( data.i != reader.ReadInt32( ) ){
									throw new Exception();
								}
								break;
							case Data.DTYPE.FLOAT:
								if( data.f != reader.ReadSingle( ) ){
									throw new Exception();
								}
								break;
							case Data.DTYPE.STRING:
								if( data.s.CompareTo( reader.ReadString( ) ) != 0 ){
									throw new Exception();
								}
								break;
							}
						}
	
						sign = reader.ReadInt32( );
						if( sign != SIGN ){
							throw new Exception();
						}
					}}}}
				}
			}catch{
				tmpWrite = false;
			}
		}
		if( tmpWrite ){
			// 問題がないとおもわれるので入れ替えを行います
			if( File.Exists( savePath ) ){
				Dictionary<string, Data> data;
				// 最新版として問題の無いデータがあったので遠慮なく上げる
				if( DoLoad( savePath, out data ) == LOADSTATE.SUCCESS ){
					// File.Move throws when the destination exists, so the old save is deleted
					// before the current file takes its place.
					File.Delete(oldSavePath);
					File.Move(savePath, oldSavePath);
				}else{
					File.Delete(savePath);
				}
			}
			// The main path is free here, its file having been moved to the old path or deleted.
			File.Move(tmpSavePath, savePath);
		}else{
			// A failed write or read-back leaves the existing save files untouched.
			File.Delete(tmpSavePath);
		}
	}

	/// <summary>
	/// すべて削除
	/// </summary>
	public static void DeleteAll( ){
		// Removes all three files, so the next call starts from an empty store.
		m_Vals = null;
		File.Delete( savePath );
		File.Delete( oldSavePath );
		File.Delete( tmpSavePath );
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
		// The value comes back only for a key stored as INT; any other type returns defaultValue.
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
			// Existing entries are reused and retyped, so setting a number over a string key
			// replaces it.
			if( !m_Vals.TryGetValue( key, out data ) ){
				data = new Data();
				m_Vals.Add( key, data );
			}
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
			// Null and empty both store the empty string.
			data.s = !string.IsNullOrEmpty( value ) ? value : EmptyString;
		}
	}

	/// <summary>
	/// Every load and save of this store uses this key and IV; changing them leaves existing files
	/// unreadable, and Load then starts empty.
	/// </summary>
	private static byte[] key = Convert.FromBase64String("AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAA=");
	private static byte[] iv = Convert.FromBase64String("AAAAAAAAAAAAAAAAAAAAAA==");

}
