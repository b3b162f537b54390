/*
 * Writes the bytes of a bundled TextAsset into the temporary cache folder under OriginalFilename.
 * A checksum is kept in a sidecar ".info" file next to it, and SaveFile rewrites the file only
 * when it is missing or the stored checksum differs. Every file operation swallows its exceptions.
 */
using UnityEngine;
using System.IO;

public class PreloadAsset : MonoBehaviour
{
	public string OriginalFilename;
	public TextAsset Data;

    // Cache系
    private uint GetCacheCRC( string filePath )
    {
    	// Returns 0 when the sidecar is missing, unreadable or not a number. So with a passed crc
    	// of 0 and an existing file, the file is never rewritten.
    	uint crc=0;
        try
        {
            string s;
            using( StreamReader sr = new StreamReader( filePath + ".info" ) )
            {
                s=sr.ReadLine();
            }
            uint.TryParse( s, out crc );
        }
        catch( System.Exception )
        {

        }
    	return crc;
    }
    
    private void SetCacheCRC( string filePath, uint crc )
    {
        try
        {
            using( StreamWriter sw = new StreamWriter( filePath + ".info" ) )
            {
                sw.WriteLine( crc.ToString() );
            }
        }
        catch( System.Exception )
        {

        }
    }
    
    private void DelCacheCRC( string filePath )
    {
    	try
    	{
	    	File.Delete( filePath + ".info" );
    	}
        catch( System.Exception )
        {

        }
    }
    
	public void SaveFile( uint crc )
	{
		string path=Path.Combine( Application.temporaryCachePath, OriginalFilename );
		uint oldCrc=GetCacheCRC( path );
		if( !File.Exists( path ) || crc!=oldCrc )
		{
			// The old checksum is removed before writing. If the write fails, no matching checksum
			// is left behind, and the next call tries again.
			DelCacheCRC( path );
            try
            {
                using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
			    {
                    fs.Write(Data.bytes, 0, Data.bytes.Length);
                }
                SetCacheCRC( path, crc );
            }
            catch (System.Exception)
            {

            }
		}
	}
}
