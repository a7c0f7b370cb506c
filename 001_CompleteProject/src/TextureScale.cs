/*
 * Maps the new pixels onto the old ones corner to corner, then resizes the texture and writes the
 * blended pixels back.
 */
using UnityEngine;

/// <summary>
/// Resizes a texture in place; Bilinear takes each new pixel from the four nearest old ones.
/// </summary>
public static class TextureScale
{
	public static void Bilinear(Texture2D texture, int newWidth, int newHeight)
	{
		Color[] old = texture.GetPixels();
		int oldWidth = texture.width;
		int oldHeight = texture.height;
		Color[] scaled = new Color[newWidth * newHeight];
		// For 4 old pixels scaled to 7, the ratio is 3/6 = 0.5, so new x 3 lands at 1.5, half way
		// between old pixels 1 and 2. A one-pixel target reads old pixel 0.
		float ratioX = newWidth > 1 ? (oldWidth - 1f) / (newWidth - 1f) : 0f;
		float ratioY = newHeight > 1 ? (oldHeight - 1f) / (newHeight - 1f) : 0f;
		for (int y = 0; y < newHeight; y++)
		{
			float fy = y * ratioY;
			int y0 = (int)fy;
			int y1 = Mathf.Min(y0 + 1, oldHeight - 1);
			for (int x = 0; x < newWidth; x++)
			{
				float fx = x * ratioX;
				int x0 = (int)fx;
				int x1 = Mathf.Min(x0 + 1, oldWidth - 1);
				Color bottom = Color.Lerp(old[y0 * oldWidth + x0], old[y0 * oldWidth + x1], fx - x0);
				Color top = Color.Lerp(old[y1 * oldWidth + x0], old[y1 * oldWidth + x1], fx - x0);
				scaled[y * newWidth + x] = Color.Lerp(bottom, top, fy - y0);
			}
		}
		texture.Resize(newWidth, newHeight);
		texture.SetPixels(scaled);
		texture.Apply();
	}
}
