/*
 * Contract for data that writes itself to a binary stream, reads itself back for a given version,
 * and checks what it wrote.
 */
using System.IO;

/// <summary>
/// Serializer でバイナリファイルに保存されるデータ
/// </summary>
public interface ISerializeData
{
	void Serialize(BinaryWriter writer);
	void Deserialize(BinaryReader reader, int version);

	/// <summary>書き込んだ内容を読み戻して確認する</summary>
	bool Verify(BinaryReader reader, int version);
}
