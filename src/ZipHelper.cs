using System;
using System.IO;
using System.IO.Compression;
using System.Text;

/// <summary>
/// Compression for the saved files and network blobs: UTF-8 text in a gzip stream.
/// </summary>
public static class ZipHelper
{
	public static byte[] CompressString(string text)
	{
		byte[] raw = Encoding.UTF8.GetBytes(text);
		using (MemoryStream ms = new MemoryStream())
		{
			using (GZipStream gz = new GZipStream(ms, CompressionMode.Compress))
			{
				gz.Write(raw, 0, raw.Length);
			}
			return ms.ToArray();
		}
	}

	/// <summary>
	/// Missing or damaged data gives an empty string, so the callers' content checks
	/// ("tiledata", "description"...) take their failure path.
	/// </summary>
	public static string UncompressString(byte[] data)
	{
		if (data == null || data.Length == 0)
			return string.Empty;
		try
		{
			using (GZipStream gz = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
			using (MemoryStream raw = new MemoryStream())
			{
				gz.CopyTo(raw);
				// A cut-off file inflates to a part of the text; the gzip trailer's length tells it apart.
				if (data.Length < 18 || BitConverter.ToUInt32(data, data.Length - 4) != (uint)raw.Length)
					return string.Empty;
				return Encoding.UTF8.GetString(raw.ToArray());
			}
		}
		catch (InvalidDataException)
		{
			return string.Empty;
		}
	}
}
