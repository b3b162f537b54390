/*
 * Encrypts and decrypts payloads with AES-128 in CBC mode, and decodes server responses using a
 * key taken from the session fields and an IV from a response header. Outgoing packets go into a
 * linked-list queue that a single Messaging coroutine drains in order, with retries and growing
 * delays. Only one drain coroutine runs at a time: the m_Messageing counter guards this, and
 * MessageQueueing is the only place that starts it. Single-file downloads run separately and share
 * the error_interval field, which OnApplicationPause resets.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
public partial class JsonRpc:MonoBehaviour
{
	/// <summary>
	/// The caller owns aes and sm. The settings below are written onto aes before the encryptor is
	/// created, so any earlier configuration on aes is replaced.
	/// </summary>
	public static CryptoStream CreateWriteCryptoStream( byte[] key, byte[] iv, RijndaelManaged aes, System.IO.Stream sm )
    {
		// key and iv must each be 16 bytes to match these 128-bit sizes, or
		// CreateEncryptor/CreateDecryptor throws.
		aes.BlockSize = 128;
		aes.FeedbackSize = 128;
		aes.KeySize = 128;
		aes.Mode = CipherMode.CBC;
		aes.Padding = PaddingMode.PKCS7;
		return new CryptoStream( sm, aes.CreateEncryptor( key, iv ), CryptoStreamMode.Write );
    }
   	/// <summary>
   	/// This mirrors CreateWriteCryptoStream, so data written there can be read back here with the
   	/// same key and iv.
   	/// </summary>
   	public static CryptoStream CreateReadCryptoStream( byte[] key, byte[] iv, RijndaelManaged aes, System.IO.Stream sm )
    {
        aes.BlockSize = 128;
        aes.FeedbackSize = 128;
        aes.KeySize = 128;
        aes.Mode = CipherMode.CBC;
        aes.Padding = PaddingMode.PKCS7;
        return new CryptoStream( sm, aes.CreateDecryptor( key, iv ), CryptoStreamMode.Read );
    }

	/// <summary>
	/// The string is encoded as UTF-8 and the result is PKCS7-padded ciphertext. Any input, even an
	/// empty one, gives a multiple of 16 bytes, and an empty string gives exactly 16.
	/// </summary>
	public static byte[] EncryptString( byte[] key, byte[] iv, string str )
    {
        byte[] ret = new byte[0];
        using ( RijndaelManaged aes = new RijndaelManaged() )
        {
            using ( System.IO.MemoryStream ms = new System.IO.MemoryStream() )
            {
				using ( CryptoStream cs = CreateWriteCryptoStream( key, iv, aes, ms ) )
                {
					byte[] before = System.Text.Encoding.UTF8.GetBytes(str);
					cs.Write(before, 0, before.Length);
                }
                // ms is read only after cs has been disposed, because disposing writes the final
                // padded block. Reading inside the inner using would drop that block.
                ret = ms.ToArray();
            }
        }
        return ret;
    }
    /// <summary>
    /// Every exception is logged and swallowed, so a wrong key, wrong IV, bad padding or bad
    /// compressed data all return an empty string instead of throwing.
    /// </summary>
    public static string DecryptString ( byte[] key, byte[] iv, byte[] data, bool compressed)
    {
        string result = string.Empty;
        try
        {
            using (RijndaelManaged aes = new RijndaelManaged())
            {
                using (System.IO.MemoryStream ms = new System.IO.MemoryStream(data, false))
                {
                    using (CryptoStream cs = CreateReadCryptoStream(key, iv, aes, ms))
                    {
                        // The buffer is as long as the ciphertext, which is always longer than the
                        // plaintext because of padding. With throwOnEndOfStream false the read
                        // stops at the end of the stream, so zero bytes stay after the plaintext.
                        // For example, 32 bytes of ciphertext holding 20 bytes of plaintext leave
                        // 12 zeros.
                        byte[] after = new byte[data.Length];
                        cs.ReadAtLeast(after, after.Length, false);
                        // When compressed is set, the zero-padded buffer goes to
                        // DeflateStream.UncompressBuffer as it is.
                        result = System.Text.Encoding.UTF8.GetString(compressed ? Ionic.Zlib.DeflateStream.UncompressBuffer(after) : after);
                    }
                }
            }
        }
        catch ( System.Exception ex )
        {
            Debug.LogException(ex);
            result = string.Empty;
        }
        return result;
    }
	/// <summary>
	/// This is the byte form of EncryptString, with the same padding and the same rule of reading
	/// after disposal.
	/// </summary>
	public static byte[] EncryptBytes( byte[] key, byte[] iv, byte[] data )
    {
        byte[] ret = new byte[0];
        using ( RijndaelManaged aes = new RijndaelManaged() )
        {
            using ( System.IO.MemoryStream ms = new System.IO.MemoryStream() )
            {
				using ( CryptoStream cs = CreateWriteCryptoStream( key, iv, aes, ms ) )
                {
					byte[] before = data;
					cs.Write(before, 0, before.Length);
                }
                ret = ms.ToArray();
            }
        }
        return ret;
    }
    /// <summary>
    /// This version has no exception handling. When uncompressed, the returned array has length
    /// data.Length, with zero bytes after the plaintext.
    /// </summary>
    public static byte[] DecryptBytesRaw( byte[] key, byte[] iv, byte[] data, bool compressed )
    {
        using ( RijndaelManaged aes = new RijndaelManaged() )
        {
            using ( System.IO.MemoryStream ms = new System.IO.MemoryStream( data, false ) )
            {
                using ( CryptoStream cs = CreateReadCryptoStream( key, iv, aes, ms ) )
                {
                    byte[] after = new byte[data.Length];
                    cs.ReadAtLeast(after, after.Length, false);
                    return compressed ? Ionic.Zlib.DeflateStream.UncompressBuffer(after) : after;
                }
            }
        }
    }
    /// <summary>
    /// Failures are logged, and an empty array comes back instead of an exception.
    /// </summary>
    public static byte[] DecryptBytes( byte[] key, byte[] iv, byte[] data, bool compressed )
    {
        try
        {
            return DecryptBytesRaw( key, iv, data, compressed );
        }
        catch ( System.Exception ex )
        {
            Debug.LogException(ex);
            return new byte[0];
        }
    }
	/// <summary>
	/// Uses the same key derivation as DecodeResponseMSG, but returns text with trailing whitespace
	/// and zero bytes removed.
	/// </summary>
	public string DecodeResponseJson(WWW www)
	{
		MD5 md5 = new MD5CryptoServiceProvider();
        // The SESSION_ID header must be present and must decode from Base64 to 16 bytes. Otherwise
        // the indexer or FromBase64String throws here, outside the try in DecryptString.
        byte[] iv = System.Convert.FromBase64String(www.responseHeaders["SESSION_ID"]);
		byte[] data = System.Text.Encoding.UTF8.GetBytes(AuthID + SaltKey + LoggedInAt);
		// The MD5 of AuthID+SaltKey+LoggedInAt becomes 32 lowercase hex characters, and the first
		// 16 are kept. As UTF-8 these become 16 ASCII bytes, which is the 128-bit key.
		string key = BitConverter.ToString(md5.ComputeHash(data)).Replace("-", string.Empty).ToLower().Substring(0,16);
		bool compression = false;
		// Compression is on only when the header equals "applied", ignoring case.
		if ( www.responseHeaders.ContainsKey( "NP-COMPRESSION" ) && www.responseHeaders[ "NP-COMPRESSION" ].ToLower().CompareTo( "applied" ) == 0 )
		{
			compression = true;
		}
        // TrimEnd removes the zero bytes left over from the fixed-size decrypt buffer.
        return DecryptString( System.Text.Encoding.UTF8.GetBytes( key ), iv, www.bytes, compression ).TrimEnd(new char[] {' ', '\r','\n','\t','\0'});
	}
	public byte[] DecodeResponseMSG(WWW www)
	{
		MD5 md5 = new MD5CryptoServiceProvider();
        byte[] iv = System.Convert.FromBase64String(www.responseHeaders["SESSION_ID"]);
		byte[] data = System.Text.Encoding.UTF8.GetBytes(AuthID + SaltKey + LoggedInAt);
		string key = BitConverter.ToString(md5.ComputeHash(data)).Replace("-", string.Empty).ToLower().Substring(0,16);
		bool compression = false;
		if ( www.responseHeaders.ContainsKey( "NP-COMPRESSION" ) && www.responseHeaders[ "NP-COMPRESSION" ].ToLower().CompareTo( "applied" ) == 0 )
		{
			compression = true;
		}
        return DecryptBytes( System.Text.Encoding.UTF8.GetBytes( key ), iv, www.bytes, compression );
	}
    
    
    /// <summary>
    /// The queue head is processed until it succeeds or runs out of retries, and only then does the
    /// next packet start. The loop keeps going while packets remain, or while
    /// MelratorDelegates.GetInstance().TryCompleteRequest() returns true.
    /// </summary>
    IEnumerator Messaging()
    {
        // The counter goes up on entry and down on exit. While it is non-zero, MessageQueueing
        // only adds to the queue.
        ++m_Messageing;
        while( ( m_Messages.Count > 0 ) || ( MelratorDelegates.GetInstance() != null && MelratorDelegates.GetInstance().TryCompleteRequest() ) )
        {
		if(m_Messages.Count > 0){
            bool next = false;
            // The packet is read but not removed, so it stays queued during retries.
            JsonRpcPacket packet = m_Messages.First.Value;
            bool request = true;
            while ( request == true )
            {
                yield return StartCoroutine( packet.Communicate( this ) );
                request = false;
                if ( packet.GetError() == null )
                {
                    yield return StartCoroutine( packet.ProcessResponse() );
                    if ( packet.GetError() != null )
                    {
                        yield return StartCoroutine( packet.OnError( packet.GetError() ) );
                        // GetRetry must return a ref, because it is incremented here in place.
                        ++packet.GetRetry();
                        if ( packet.GetRetry() <= packet.GetRetryMax() )
                        {
                            // When processing fails, the wait doubles with each retry: retry 1
                            // waits 2 s, retry 2 waits 4 s.
                            yield return new WaitForSeconds( (float)( 1 << packet.GetRetry() ) );
                            request = true;
                        }
                        else
                        {
                            next = true;
                        }
                    }
                    else
                    {
                        packet.isDone = true;
                        next = true;
                    }
                }
                else
                {
                    yield return StartCoroutine( packet.OnError( packet.GetError() ) );
                    ++packet.GetRetry();
                    if ( packet.GetRetry() <= packet.GetRetryMax() )
                    {
                        // When communication fails, the wait is three times longer: retry 1 waits
                        // 6 s, retry 2 waits 12 s.
                        yield return new WaitForSeconds( (float)( 3 << packet.GetRetry() ) );
                        request = true;
                    }
                    else
                    {
                        next = true;
                    }
                }
            }
            
            if ( next == true )
            {
                // isDone is also set when retries are used up, so isDone does not mean success.
                packet.isDone = true;
                m_Messages.Remove(packet);
            }
            
            yield return null;
		}else{
			// This branch runs only when the queue is empty but TryCompleteRequest returned true.
			yield return StartCoroutine(MelratorDelegates.GetInstance().Yield())  ;
		}
		yield return null;
        }
        --m_Messageing;

    }

    void MessageQueueing( JsonRpcPacket packet )
    {
        // Exceptions from TickTack are swallowed so that queueing always continues.
        try{
        if(MelratorDelegates.GetInstance()!=null){
            MelratorDelegates.GetInstance().TickTack();
        }
        }catch{}

        packet.isDone = false;
        m_Messages.AddLast(packet);
        // A drain coroutine is started only when none is running, so packets are sent one at a
        // time in the order they were added.
        if ( m_Messageing < 1 )
        {
            StartCoroutine( Messaging() );
        }
    }

    /// <summary>
    /// This empties the queue but does not stop a running Messaging coroutine, which still holds
    /// its current packet.
    /// </summary>
    public void ClearMessageQueueing()
    {
        m_Messages.Clear();
    }
    
    public void DownloadSignleFile( string url, OnDownloadSignleFile onSuccess, OnErrorCallback onError = null )
    {
        StartCoroutine( DoDownloadSignleFile( url, onSuccess, onError ) );
    }
    
    /// <summary>
    /// Retries without limit on 408, 502, 503, 504 and 509. Any other error calls onError once and
    /// stops.
    /// </summary>
    IEnumerator DoDownloadSignleFile( string url, OnDownloadSignleFile onSuccess, OnErrorCallback onError )
    {
        Debug.Log( url );
        
        // The shared back-off is reset for each new download.
        error_interval = 1;
        
        while( true )
        {
            using( WWW www = new WWW( url ) )
            {
                float t = Time.realtimeSinceStartup;
                
                yield return www;
                
                t = Time.realtimeSinceStartup - t;
                
                if( outputJson == true )
                {
                    Debug.Log( "responseHeaders:" + DumpDictionary( www.responseHeaders ) );
                }
                
                if( string.IsNullOrEmpty( www.error ) == false )
                {
                    string status;
                    // Non-HTTP URLs are always given "404", so they are never retried.
                    if(url.StartsWith("http://")||url.StartsWith("https://")){
                        status = GetStatusCode( www );
                    }else{
                        status="404";
                    }
                    
                    if( ( status == "408" ) || ( status == "502" ) ||
                        ( status == "503" ) || ( status == "504" ) || ( status == "509" ) )
                    {
                        yield return StartCoroutine( WaitForSecondsRealtime( error_interval ) );
                        
                        Debug.Log( "Retry: " + www.url );
                        
                        // The wait grows by one second per retry until it reaches RETRY_INTERVAL:
                        // 1, 2, 3 and so on.
                        error_interval = Mathf.Min( error_interval + 1, RETRY_INTERVAL );
                    }
                    else
                    {
                        Debug.Log( "NetError: " + www.error+"("+url+")" );
                                
                        if( onError != null )
                        {
                            onError.Invoke( status );
                        }
                        
                        break;
                    }
                }
                else
                {
                    Debug.Log( "Recv(" + t + "): " + www.size + " bytes" );
                    
                    if( onSuccess != null )
                    {
                        onSuccess.Invoke( www );
                    }
                    
                    // The callback runs inside the using block, so www is disposed after onSuccess
                    // returns.
                    break;
                }
            }
        }
    }
    
    /// <summary>
    /// When the app resumes, the download back-off is reset so the next retry waits only 1 second.
    /// </summary>
    public void OnApplicationPause( bool paused )
    {
        if( paused == true ) return;
        
        error_interval = 1;
    }

}
