// Stand-in for the game's server: the pictures it hands out when none is stored, as one-colour PNG files.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Backend
{
	/// <summary>
	/// Builds a one-colour 8-bit RGB PNG: Solid clamps each side to 1–2048, takes channels of 64 to
	/// 223 from seed, zlib-packs each row with filter byte 0, and Chunk frames IHDR, IDAT and IEND
	/// with length and CRC-32.
	/// </summary>
	public static class Png
	{
		static readonly uint[] CrcTable = BuildCrcTable();

		static uint[] BuildCrcTable()
		{
			uint[] table = new uint[256];
			for (uint n = 0; n < 256; n++)
			{
				uint c = n;
				for (int k = 0; k < 8; k++)
				{
					c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
				}
				table[n] = c;
			}
			return table;
		}

		/// <summary>
		/// A width x height RGB picture of one colour; the colour follows from seed.
		/// </summary>
		public static byte[] Solid(int width, int height, int seed)
		{
			width = Math.Clamp(width, 1, 2048);
			height = Math.Clamp(height, 1, 2048);
			uint h = (uint)seed * 2654435761u;
			byte r = (byte)(64 + (h >> 24) % 160), g = (byte)(64 + (h >> 16) % 160), b = (byte)(64 + (h >> 8) % 160);

			MemoryStream raw = new MemoryStream();
			using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Optimal, true))
			{
				byte[] row = new byte[1 + width * 3];
				for (int x = 0; x < width; x++)
				{
					row[1 + x * 3] = r;
					row[2 + x * 3] = g;
					row[3 + x * 3] = b;
				}
				for (int y = 0; y < height; y++)
				{
					z.Write(row, 0, row.Length);
				}
			}

			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] header = new byte[13];
			WriteBigEndian(header, 0, (uint)width);
			WriteBigEndian(header, 4, (uint)height);
			header[8] = 8;
			header[9] = 2;
			Chunk(png, "IHDR", header);
			Chunk(png, "IDAT", raw.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] buf = new byte[12 + data.Length];
			WriteBigEndian(buf, 0, (uint)data.Length);
			Encoding.ASCII.GetBytes(type, 0, 4, buf, 4);
			Array.Copy(data, 0, buf, 8, data.Length);
			uint crc = 0xFFFFFFFFu;
			for (int i = 4; i < 8 + data.Length; i++)
			{
				crc = CrcTable[(crc ^ buf[i]) & 0xFF] ^ (crc >> 8);
			}
			WriteBigEndian(buf, 8 + data.Length, crc ^ 0xFFFFFFFFu);
			s.Write(buf, 0, buf.Length);
		}

		static void WriteBigEndian(byte[] buf, int at, uint v)
		{
			buf[at] = (byte)(v >> 24);
			buf[at + 1] = (byte)(v >> 16);
			buf[at + 2] = (byte)(v >> 8);
			buf[at + 3] = (byte)v;
		}
	}
}
