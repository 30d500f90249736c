// Stand-in for the Unity engine (UnityEngine.Texture2D): real pixels and real PNG (decoding through StbImageSharp, which also reads JPG).
using System;
using System.IO;
using System.IO.Compression;
using StbImageSharp;

namespace UnityEngine
{
	/// <summary>
	/// Stores pixels as a Color array, bottom row first, and renders nothing. The format and mipmap
	/// arguments are ignored, so every texture holds RGBA and EncodeToPNG always writes an RGBA
	/// image.
	/// </summary>
	public class Texture2D : Texture
	{
		// Rows bottom to top, as Unity keeps them.
		Color[] px;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { Resize(width, height); }

		Texture2D() : this(2, 2) { }

		public bool Resize(int width, int height)
		{
			this.width = width;
			this.height = height;
			px = new Color[width * height];
			return true;
		}

		public Color[] GetPixels() { return (Color[])px.Clone(); }
		/// <summary>
		/// Copies as many colours as fit, where Unity rejects an array shorter than the texture.
		/// </summary>
		public void SetPixels(Color[] colors) { Array.Copy(colors, px, Math.Min(colors.Length, px.Length)); }

		public Color32[] GetPixels32()
		{
			var c = new Color32[px.Length];
			for (int i = 0; i < px.Length; i++) c[i] = px[i];
			return c;
		}

		public void SetPixels32(Color32[] colors)
		{
			for (int i = 0; i < px.Length && i < colors.Length; i++) px[i] = colors[i];
		}

		public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }

		// Nothing is rendered, so what is read from the screen or a render texture is black.
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
		{
			for (int y = Math.Max(destY, 0); y < Math.Min(destY + (int)source.height, height); y++)
				for (int x = Math.Max(destX, 0); x < Math.Min(destX + (int)source.width, width); x++)
					px[y * width + x] = Color.black;
		}

		// PNG or JPG bytes; the texture takes the image's size. False (texture unchanged) when they are no image.
		public bool LoadImage(byte[] data)
		{
			ImageResult img;
			try { img = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha); }
			catch (Exception) { return false; }
			Resize(img.Width, img.Height);
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
				{
					int s = ((height - 1 - y) * width + x) * 4;
					px[y * width + x] = new Color32(img.Data[s], img.Data[s + 1], img.Data[s + 2], img.Data[s + 3]);
				}
			return true;
		}

		// 8-bit RGBA PNG, unfiltered rows, zlib-compressed.
		public byte[] EncodeToPNG()
		{
			var raw = new MemoryStream();
			for (int y = height - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < width; x++)
				{
					Color32 c = px[y * width + x];
					raw.Write(new[] { c.r, c.g, c.b, c.a }, 0, 4);
				}
			}
			var z = new MemoryStream();
			using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] ihdr = new byte[13];
			Be(ihdr, 0, width);
			Be(ihdr, 4, height);
			ihdr[8] = 8;
			ihdr[9] = 6;
			Chunk(png, "IHDR", ihdr);
			Chunk(png, "IDAT", z.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] b = new byte[data.Length + 12];
			Be(b, 0, data.Length);
			for (int i = 0; i < 4; i++) b[4 + i] = (byte)type[i];
			data.CopyTo(b, 8);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < data.Length + 8; i++)
			{
				crc ^= b[i];
				for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
			}
			Be(b, data.Length + 8, (int)~crc);
			s.Write(b, 0, b.Length);
		}

		static void Be(byte[] b, int at, int v)
		{
			b[at] = (byte)(v >> 24);
			b[at + 1] = (byte)(v >> 16);
			b[at + 2] = (byte)(v >> 8);
			b[at + 3] = (byte)v;
		}
	}
}
