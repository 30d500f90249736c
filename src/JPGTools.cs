/*
 * Resizes a texture on the CPU by reading all its pixels into an array and filling a new one,
 * using the same pixel-centre mapping for both sampling modes.
 */
using UnityEngine;

public static class JPGTools
{
	/// <summary>
	/// A new width x height copy of the texture, sampled bilinearly (or nearest pixel when bilinear
	/// is false). The caller applies it.
	/// </summary>
	public static Texture2D TextureResize(Texture2D source, int width, int height, bool bilinear)
	{
		Texture2D result = new Texture2D(width, height, TextureFormat.ARGB32, false);
		Color[] src = source.GetPixels();
		int sw = source.width, sh = source.height;
		Color[] dst = new Color[width * height];
		for (int y = 0; y < height; y++)
		{
			for (int x = 0; x < width; x++)
			{
				// Maps a target pixel centre to source coordinates: shrinking 4 wide to 2, x 0
				// gives 0.5, so source pixels 0 and 1 blend equally.
				float fx = (x + 0.5f) * sw / width - 0.5f;
				float fy = (y + 0.5f) * sh / height - 0.5f;
				if (!bilinear)
				{
					dst[y * width + x] = src[Mathf.Clamp(Mathf.RoundToInt(fy), 0, sh - 1) * sw + Mathf.Clamp(Mathf.RoundToInt(fx), 0, sw - 1)];
					continue;
				}
				// Clamping keeps edge samples in range.
				int x0 = Mathf.Clamp(Mathf.FloorToInt(fx), 0, sw - 1), x1 = Mathf.Min(x0 + 1, sw - 1);
				int y0 = Mathf.Clamp(Mathf.FloorToInt(fy), 0, sh - 1), y1 = Mathf.Min(y0 + 1, sh - 1);
				float tx = Mathf.Clamp01(fx - x0), ty = Mathf.Clamp01(fy - y0);
				Color bottom = Color.Lerp(src[y0 * sw + x0], src[y0 * sw + x1], tx);
				Color top = Color.Lerp(src[y1 * sw + x0], src[y1 * sw + x1], tx);
				dst[y * width + x] = Color.Lerp(bottom, top, ty);
			}
		}
		result.SetPixels(dst);
		return result;
	}
}
