using System.Buffers;
using MessagePack;
using Xunit;

public class MasterDataTests
{
	// A master table packed as MessagePack decodes through the table's own unpack delegate.
	[Fact]
	public void MessageTableDecodesThroughItsUnpackDelegate()
	{
		var buffer = new ArrayBufferWriter<byte>();
		var writer = new MessagePackWriter(buffer);
		writer.WriteArrayHeader(2);
		writer.WriteMapHeader(3);
		writer.Write("id"); writer.Write(10026);
		writer.Write("title"); writer.Write("T");
		writer.Write("message"); writer.Write("M");
		writer.WriteMapHeader(2);
		writer.Write("id"); writer.Write(7);
		writer.Write("extra"); writer.Write(1.5);
		writer.Flush();

		MstMessage.Param[] rows = MstMessage.Decode(buffer.WrittenSpan.ToArray());

		Assert.Equal(2, rows.Length);
		Assert.Equal(10026, rows[0].id);
		Assert.Equal("M", rows[0].message);
		Assert.Equal(7, rows[1].id);
		Assert.Null(rows[1].title);
	}
}
