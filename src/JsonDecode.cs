/*
 * Decodes JSON text or a MessagePack byte array into Type on a worker thread that the constructor
 * starts. The caller polls Finished, then reads GetResult or GetError.
 */
using System;
using UnityEngine;
using System.Threading;
using LitJson;
using MsgPack;

///
///	非同期デコーダー
///
public class JsonDecode< Type > where Type : class
{
	private string m_Json;
	private byte[] m_MsgPk;
	private volatile bool m_Finished;
	/// <summary>
	/// volatile is only allowed on a reference type, which the class constraint on Type guarantees.
	/// </summary>
	private volatile Type m_Result;
	private volatile string m_Error;
	


	/// <summary>
	/// 初期化。
	/// </summary>
	/// <param name="json">Json文字列。またはMessagePacker。</param>
	public JsonDecode( System.Object json )
	{
		this.m_Json = json as string;
		this.m_MsgPk = json as byte[];
		this.m_Result =  null;
		this.m_Error =  null;
		this.m_Finished =  false;

		Thread thread = new Thread( threadFunc );
		thread.Start();
	}



	/// <summary>
	/// 解析。
	/// </summary>
	private void threadFunc()
	{
		try
		{
			// A byte array selects MessagePack. Any other input is treated as a JSON string.
			if( this.m_MsgPk != null )
			{
				this.m_Result = new ObjectPacker().Unpack<Type>(this.m_MsgPk);
			}
			else
			{
				this.m_Result = JsonMapper.ToObject< Type >( this.m_Json );
			}

			// Finished is written after the result or error, so once a poller sees true the other
			// field is already visible.
			this.m_Finished = true;
		}
		catch( Exception ex )
		{
			this.m_Error = ex.ToString();
			this.m_Finished = true;
		}
	}



	/// <summary>
	/// 解析が終了したかを取得する。
	/// </summary>
	/// <returns>
	/// 終了していればtrue。
	/// </returns>
	public bool Finished()
	{
		return this.m_Finished;
	}



	/// <summary>
	/// Jsonから変換したオブジェクトを取得する。
	/// </summary>
	/// <returns>
	/// Typeで指定したクラス。
	/// </returns>
	public Type GetResult()
	{
		return this.m_Result;
	}



	/// <summary>
	/// 解析時のエラーを取得する。
	/// </summary>
	/// <returns>
	/// エラー文字列。エラーが無ければnull。
	/// </returns>
	public string GetError()
	{
		return this.m_Error;
	}
}
