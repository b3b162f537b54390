/*
 * Persists a GameInfo snapshot as an AES-encrypted file in the temporary cache folder, and derives
 * a lowercase MD5 hex code from its JSON. SaveState and LoadState wrap the private workers: they
 * build the key's third component as "c" plus the continue id and record the outcome in
 * lastSaveSuccess. Both workers derive the same key and IV. They must write and read the same
 * field order: random int, marker int, start time string, JSON string, marker int. DeleteState and
 * SaveTest only touch the file system.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;
using LitJson;

public static class GameStateSave
{
    /// <summary>
    /// Rebuilt on each access. The same file serves saving, loading and deletion, and SaveTest
    /// writes beside it with "_check" appended.
    /// </summary>
    private static string savePath
    {
        get { return Application.temporaryCachePath + "/game.bin"; }
    }
    /// <summary>
    /// LoadState only ever sets this to true, SaveTest only ever sets it to false, and SaveState
    /// sets it to its actual outcome.
    /// </summary>
    public static bool lastSaveSuccess { get; set; }

    public static void DeleteState()
    {
        // A missing file counts as already deleted. Delete failures are logged and swallowed, not
        // rethrown.
        if (File.Exists(GameStateSave.savePath) == false)
        {
            return;
        }

        try
        {
            File.Delete(GameStateSave.savePath);
        }
        catch (System.Exception ex)
        {
            Debug.LogException(ex);
        }
    }

    /// <summary>
    /// Serializes info with its own WriteObject, wraps the JSON in fixed prefix and suffix text,
    /// and hashes the UTF-8 bytes with MD5. For example, bytes AB 01 print as "AB-01" and become
    /// "ab01", so the result is 32 lowercase hex characters. Any exception, such as a null info,
    /// yields an empty string.
    /// </summary>
    public static string StageCode(GameInfo info)
    {
        try
        {
            System.Text.StringBuilder stbuf = new StringBuilder();
            LitJson.JsonWriter writer = new JsonWriter(stbuf);

            /* pack. */
            info.WriteObject(writer);

            /* generate MD5 hash code. */
            var md5 = new MD5CryptoServiceProvider();
            var bytes = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(string.Concat(
                "STAGE_SALT_PREFIX",
                stbuf.ToString(),
                "STAGE_SALT_SUFFIX")));
            return BitConverter.ToString(bytes).Replace( "-", string.Empty ).ToLower();
        }
        catch
        {
        }

        return string.Empty;
    }
    /// <summary>
    /// Returns null on any failure: missing file, wrong key, marker mismatch or malformed JSON.
    /// </summary>
    private static GameInfo DoLoadState(string aid, string melratorUid, string maintenanceId)
    {
        var sha256 = new SHA256Managed(); 
        var md5 = new MD5CryptoServiceProvider();
        // The key is the 32-byte SHA-256 of the comma-joined ids, which makes it an AES-256 key.
        // It must be built exactly as in DoSaveState, or the marker check below fails.
        var key = sha256.ComputeHash(System.Text.Encoding.UTF8.GetBytes(string.Concat(
            "SAVE_KEY_PREFIX,",
            aid, ",",
            melratorUid, ",",
            maintenanceId,
            ",SAVE_KEY_SUFFIX")));
        // The IV is the 16-byte MD5 of a fixed seed. That matches the AES block size, and the IV
        // is identical for every save.
        var iv = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes("SAVE_IV_SEED"));

        GameInfo info = null;
        Int32 FootMark = 305419896;
        try
        {
            using (var aes = new AesManaged())
            {
                // Zero padding must match the writer. Padding bytes after the footer are never
                // read, because reading stops at the footer.
                aes.Padding = PaddingMode.Zeros;

                using (var inFile = new FileStream(savePath, FileMode.Open, FileAccess.Read))
                using (var decryptor = aes.CreateDecryptor(key, iv))
                using (var crypto = new CryptoStream(inFile, decryptor, CryptoStreamMode.Read)) //CryptoStream Read
                using (var binForIn = new BinaryReader(crypto))
                {
                    // The random prefix is read only to advance the stream.
                    binForIn.ReadInt32(); //Rand
                    // A wrong key decrypts to arbitrary bytes, so this comparison is what rejects
                    // a foreign or damaged file.
                    if (FootMark != binForIn.ReadInt32()) // HeadMark
                    {
                        throw new System.Exception();
                    }
                    // Read only to move past the start time. The value is not returned.
                    string startDate = binForIn.ReadString(); // startDate付き
                    info = JsonMapper.ToObject<GameInfo>(binForIn.ReadString());
                    // A matching footer shows that both length-prefixed strings were read in full.
                    if (FootMark != binForIn.ReadInt32()) // FootMark
                    {
                        throw new System.Exception();
                    }
                }
            }
        }
        catch (System.Exception)
        {
            info = null;
        }
        return info;
    }

    /// <summary>
    /// Returns true only if every step completed without exception, including disposal of the
    /// CryptoStream, which writes the final encrypted block. On failure hash stays empty.
    /// </summary>
    private static bool DoSaveState(string aid, string melratorUid, string maintenanceId, string start_at, GameInfo info, out string hash)
    {
        hash = string.Empty;

        // BinaryWriter.Write(string) throws on null, so null is turned into an empty string first.
        if (string.IsNullOrEmpty(start_at)) start_at = string.Empty;

        var sha256 = new SHA256Managed(); 
        var md5 = new MD5CryptoServiceProvider();
        var key = sha256.ComputeHash(System.Text.Encoding.UTF8.GetBytes(string.Concat(
            "SAVE_KEY_PREFIX,",
            aid, ",",
            melratorUid, ",",
            maintenanceId,
            ",SAVE_KEY_SUFFIX")));
        var iv = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes("SAVE_IV_SEED"));
        
        bool done = false;
        // With int arguments the upper bound is exclusive, so the value lies between 0 and
        // int.MaxValue - 1.
        int Rand = UnityEngine.Random.RandomRange(0, int.MaxValue); 
        Int32 FootMark = 305419896;
        try
        {
            using (AesManaged aes = new AesManaged())
            {
                aes.Padding = PaddingMode.Zeros;

                // FileMode.Create truncates an existing save as soon as the file opens. A failure
                // after this point leaves a file that DoLoadState rejects.
                using (FileStream outFile = new FileStream(savePath, FileMode.Create, FileAccess.Write))
                using (ICryptoTransform encryptor = aes.CreateEncryptor(key, iv))
                using (var crypto = new CryptoStream(outFile, encryptor, CryptoStreamMode.Write)) //CryptoStream Write
                using (BinaryWriter binForOut = new BinaryWriter(crypto))
                {
                    binForOut.Write(Rand);    // 暗号解読防止
                    binForOut.Write(FootMark); // ヘッダゴミ箱. ローダがこれで、復号できているか判別する
                    // Strings are written with a length prefix, which is how ReadString in
                    // DoLoadState finds each boundary.
                    binForOut.Write(start_at);

                    System.Text.StringBuilder stbuf = new StringBuilder();
                    LitJson.JsonWriter writer = new JsonWriter(stbuf);
                    info.WriteObject( writer );

                    binForOut.Write(stbuf.ToString());
                    binForOut.Write(FootMark); // フッターゴミ箱. このゴミ箱が無い時は、セーブ失敗。

                    // This flushes only the file stream. The last encrypted block reaches the file
                    // when the using chain disposes the CryptoStream.
                    outFile.Flush();

                    // The hash comes from info, not from the file bytes, so it equals
                    // StageCode(info) for the same state.
                    hash = GameStateSave.StageCode( info );

                    done = true;
                }
            }
        }
        catch
        {
            done = false;
        }
        return done;
    }

    /// <summary>
    /// The key's third component is "c" + continueId, e.g. "12" becomes "c12", so a save loads only
    /// with the same aid, melratorUid and continueId. A missing file returns null but marks
    /// success. A failed decrypt returns null and leaves lastSaveSuccess unchanged.
    /// </summary>
    public static GameInfo LoadState(string aid, string melratorUid, string maintenanceId, string continueId)
    {
        if (File.Exists(savePath) == false)
        {
            //ファイルが無い=エラーではない=last_saveはtrue
            lastSaveSuccess = true;
            return null;
        }
        GameInfo info = DoLoadState(aid, melratorUid, "c" + continueId);
        if (info != null)
        {
            lastSaveSuccess = true;
        }
        return info;
    }

    /// <summary>
    /// Overwrites lastSaveSuccess with the result, so a failed save replaces any earlier true.
    /// </summary>
    public static void SaveState(string aid, string melratorUid, string maintenanceId, string continueId, string start_at, GameInfo info, out string hash)
    {
        bool saved = DoSaveState(aid, melratorUid, "c" + continueId, start_at, info, out hash);
        lastSaveSuccess = saved;
    }

    /// <summary>
    /// Saves test.1MBの書き込みを試して、保存領域に書き込めるかを確認する。
    /// </summary>
    public static void SaveTest()
    {
        try
        {
            // Writes 1 MiB of zero bytes to a sibling file. Failure to write or to delete it
            // clears lastSaveSuccess, while success leaves the flag untouched.
            using (FileStream outFile = new FileStream(savePath + "_check", FileMode.Create, FileAccess.Write))
            {
                byte[] buf = new byte[1024 * 1024];
                outFile.Write(buf, 0, buf.Length);
                outFile.Flush();
            }
        }
        catch
        {
            lastSaveSuccess = false;
        }
        try
        {
            File.Delete(savePath + "_check");
        }
        catch
        {
            lastSaveSuccess = false;
        }
    }
}
