/*
 * Saves and restores a fixed list of ISerializeData objects to one AES-encrypted binary file
 * headed by a version number. Reading passes that version to each object's Deserialize in array
 * order, so the objects must appear in the same order when saving and loading. Writing goes to a
 * temporary file beside the target, which each object then checks with Verify; the target is
 * replaced only if every check passes.
 */
using System;
using System.IO;
using System.Security.Cryptography;
public class Serializer
{
    private byte[] key = Convert.FromBase64String("AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAA=");
    private byte[] iv = Convert.FromBase64String("AAAAAAAAAAAAAAAAAAAAAA==");

    /// <summary>
    /// Array order sets the file layout: each object reads and writes its own section right after
    /// the previous one.
    /// </summary>
    public ISerializeData[] SerializeObjects { get; set; }

    /// <summary>
    /// バイナリデータを読み込む
    /// </summary>
    /// <returns>The binary file.</returns>
    /// <param name="path">Path.</param>
    public bool DeserializeFromBinaryFile(string path)
    {
        try
        {
            // A missing file is not an error: nothing is read and the method returns true.
            if (File.Exists(path))
            {
                using (AesManaged aesManaged = new AesManaged())
                {
                    aesManaged.Padding = PaddingMode.ISO10126;
                    using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                    using (ICryptoTransform decryptor = aesManaged.CreateDecryptor(key, iv))
                    using (CryptoStream cs = new CryptoStream(fs, decryptor, CryptoStreamMode.Read))
                    using (var reader = new BinaryReader(cs))
                    {
                        int version = reader.ReadInt32();
                        if (SerializeObjects != null)
                        {
                            for (int i = 0; i < SerializeObjects.Length; i++)
                            {
                                SerializeObjects[i].Deserialize(reader, version);
                            }
                        }
                    }
                }
            }
        }
        catch
        {
            // Any read or decryption failure returns false; objects read before the failure keep
            // what they already loaded.
            return false;
        }
        return true;
    }

    /// <summary>
    /// バイナリデータを書き込む
    /// </summary>
    /// <param name="path">Path.</param>
    /// <param name="version">Version.</param>
    public void SerializeToBinaryFile(string path, int version)
    {
        string tmpPath = path + "tmp";
        bool success = false;
        // There is no try here, so a write failure throws to the caller and leaves the original
        // file in place.
        using (AesManaged aesManaged = new AesManaged())
        using (var fs = new FileStream(tmpPath, FileMode.Create, FileAccess.Write))
        using (ICryptoTransform encryptor = aesManaged.CreateEncryptor(key, iv))
        using (CryptoStream cs = new CryptoStream(fs, encryptor, CryptoStreamMode.Write))
        using (var writer = new BinaryWriter(cs))
        {
            writer.Write(version);
            for (int i = 0; i < SerializeObjects.Length; i++)
            {
                SerializeObjects[i].Serialize(writer);
            }
            fs.Flush();
            success = true;
        }
        if (success)
        {
            // ちゃんと読み込めるかをチェック
            try
            {
                using (AesManaged aesManaged = new AesManaged())
                {
                    aesManaged.Padding = PaddingMode.ISO10126;
                    using (var fs = new FileStream(tmpPath, FileMode.Open, FileAccess.Read))
                    using (ICryptoTransform decryptor = aesManaged.CreateDecryptor(key, iv))
                    using (CryptoStream cs = new CryptoStream(fs, decryptor, CryptoStreamMode.Read))
                    using (var reader = new BinaryReader(cs))
                    {
                        // A header version other than the one just written fails the check; e.g.
                        // writing 3 and reading back 2 sets success to false.
                        if (version == reader.ReadInt32())
                        {
                            for (int i = 0; i < SerializeObjects.Length; i++)
                            {
                                // One failing Verify is enough to keep the existing file.
                                if (!SerializeObjects[i].Verify(reader, version))
                                {
                                    success = false;
                                }
                            }
                        }
                        else
                        {
                            success = false;
                        }
                    }
                }
            }
            catch
            {
                success = false;
            }
        }

        // エラーはないので置き換え
        if (success)
        {
            // File.Move throws when the destination exists, so the old file is deleted first.
            File.Delete(path);
            File.Move(tmpPath, path);
        }
    }
}
