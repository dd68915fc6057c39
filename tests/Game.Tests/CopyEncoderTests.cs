using System.IO;
using System.IO.Compression;
using Unity.IO.Compression;
using Xunit;

public class CopyEncoderTests
{
	[Fact]
	public void StoredBlocksInflateBackToTheInput()
	{
		// 70000 bytes is more than one 65531-byte block, so the second call has to carry the rest.
		var data = new byte[70000];
		for (int i = 0; i < data.Length; i++)
			data[i] = (byte)(i * 31 + i / 7);
		var input = new DeflateInput { Buffer = data, StartIndex = 0, Count = data.Length };
		var output = new OutputBuffer();
		// Room beyond the 70000 input bytes for each block's header.
		var bytes = new byte[80000];
		output.UpdateBuffer(bytes);
		var encoder = new CopyEncoder();

		// A block holds at most 65531 bytes, so the input takes two blocks, then an empty final one.
		encoder.GetBlock(input, output, false);
		// The first block takes 65531 bytes, leaving 4469.
		Assert.Equal(70000 - 65531, input.Count);
		encoder.GetBlock(input, output, false);
		Assert.Equal(0, input.Count);
		encoder.GetBlock(null, output, true);

		// Only the first BytesWritten bytes hold the stream; the rest of the buffer is unwritten.
		using (var inflater = new DeflateStream(new MemoryStream(bytes, 0, output.BytesWritten), CompressionMode.Decompress))
		using (var result = new MemoryStream())
		{
			inflater.CopyTo(result);
			Assert.Equal(data, result.ToArray());
		}
	}
}
