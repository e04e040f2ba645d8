// Stand-in for the CLZF2 library (LZF byte compression), handing on to System.IO.Compression (zlib format, not LZF).
using System.IO;
using System.IO.Compression;

public static class CLZF2
{
	public static byte[] Compress(byte[] inputBytes)
	{
		using (MemoryStream output = new MemoryStream())
		{
			using (ZLibStream zlib = new ZLibStream(output, CompressionLevel.Optimal, true))
			{
				zlib.Write(inputBytes, 0, inputBytes.Length);
			}
			return output.ToArray();
		}
	}

	/// <summary>Throws InvalidDataException on bytes that Compress did not make.</summary>
	public static byte[] Decompress(byte[] inputBytes)
	{
		using (MemoryStream input = new MemoryStream(inputBytes))
		using (ZLibStream zlib = new ZLibStream(input, CompressionMode.Decompress))
		using (MemoryStream output = new MemoryStream())
		{
			zlib.CopyTo(output);
			return output.ToArray();
		}
	}
}
