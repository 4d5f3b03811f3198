// Stand-in for the Unity engine: Texture2D (real RGBA pixels, bottom row first; PNG/JPEG through StbImageSharp/StbImageWriteSharp).
using System;
using System.IO;

namespace UnityEngine
{
	public class Texture2D : Texture
	{
		private Color32[] pixels;
		private TextureFormat texFormat;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
		{
		}

		/// <summary>
		/// The mipmap flag is ignored here, so no mip levels are made, unlike Unity.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			texFormat = format;
			Allocate(width, height);
		}

		public TextureFormat format
		{
			get { return texFormat; }
		}

		private void Allocate(int w, int h)
		{
			texWidth = w;
			texHeight = h;
			pixels = new Color32[w * h];
			Color32 blank = Store(new Color32(0, 0, 0, 0));
			for (int i = 0; i < pixels.Length; i++)
			{
				pixels[i] = blank;
			}
		}

		// What the texture's format keeps of a colour: RGB24 has no alpha, RGBA4444 keeps 4 bits a channel.
		private Color32 Store(Color32 c)
		{
			if (texFormat == TextureFormat.RGB24)
			{
				c.a = 255;
			}
			else if (texFormat == TextureFormat.RGBA4444)
			{
				c = new Color32((byte)((c.r >> 4) * 17), (byte)((c.g >> 4) * 17), (byte)((c.b >> 4) * 17), (byte)((c.a >> 4) * 17));
			}
			return c;
		}

		private static byte ToByte(float v)
		{
			return (byte)Math.Round((v < 0f ? 0f : (v > 1f ? 1f : v)) * 255f);
		}

		private static Color32 ToColor32(Color c)
		{
			return new Color32(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a));
		}

		private static Color ToColor(Color32 c)
		{
			return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
		}

		private Color32 At(int x, int y)
		{
			x = x < 0 ? 0 : (x >= texWidth ? texWidth - 1 : x);
			y = y < 0 ? 0 : (y >= texHeight ? texHeight - 1 : y);
			return pixels[y * texWidth + x];
		}

		public Color[] GetPixels()
		{
			return GetPixels(0, 0, texWidth, texHeight);
		}

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > texWidth || y + blockHeight > texHeight)
			{
				throw new ArgumentException("Texture rectangle is out of bounds");
			}
			Color[] result = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
			{
				for (int i = 0; i < blockWidth; i++)
				{
					result[j * blockWidth + i] = ToColor(pixels[(y + j) * texWidth + x + i]);
				}
			}
			return result;
		}

		public Color32[] GetPixels32()
		{
			return (Color32[])pixels.Clone();
		}

		public void SetPixels(Color[] colors)
		{
			if (colors == null || colors.Length < pixels.Length)
			{
				throw new ArgumentException("SetPixels: array size is wrong");
			}
			for (int i = 0; i < pixels.Length; i++)
			{
				pixels[i] = Store(ToColor32(colors[i]));
			}
		}

		public void SetPixels32(Color32[] colors)
		{
			if (colors == null || colors.Length < pixels.Length)
			{
				throw new ArgumentException("SetPixels32: array size is wrong");
			}
			for (int i = 0; i < pixels.Length; i++)
			{
				pixels[i] = Store(colors[i]);
			}
		}

		// Bilinear sample at normalized (u, v), texel centres at (i + 0.5) / size, edges clamped.
		public Color GetPixelBilinear(float u, float v)
		{
			// Unity samples by the texture's wrap mode, Repeat by default, so u = 1.2 there reads
			// near u = 0.2; this stub always clamps to the edge texel.
			float fx = u * texWidth - 0.5f;
			float fy = v * texHeight - 0.5f;
			int x0 = (int)Math.Floor(fx);
			int y0 = (int)Math.Floor(fy);
			float tx = fx - x0;
			float ty = fy - y0;
			Color c00 = ToColor(At(x0, y0));
			Color c10 = ToColor(At(x0 + 1, y0));
			Color c01 = ToColor(At(x0, y0 + 1));
			Color c11 = ToColor(At(x0 + 1, y0 + 1));
			return new Color(
				Lerp2(c00.r, c10.r, c01.r, c11.r, tx, ty),
				Lerp2(c00.g, c10.g, c01.g, c11.g, tx, ty),
				Lerp2(c00.b, c10.b, c01.b, c11.b, tx, ty),
				Lerp2(c00.a, c10.a, c01.a, c11.a, tx, ty));
		}

		private static float Lerp2(float a, float b, float c, float d, float tx, float ty)
		{
			float bottom = a + (b - a) * tx;
			float top = c + (d - c) * tx;
			return bottom + (top - bottom) * ty;
		}

		// Nothing to upload: there is no GPU copy, and the pixels stay readable.
		public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false)
		{
		}

		// Replaces size, format and pixels with the decoded PNG (ARGB32) or JPEG (RGB24).
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length == 0)
			{
				return false;
			}
			StbImageSharp.ImageResult image;
			try
			{
				image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
			}
			catch (Exception)
			{
				return false;
			}
			bool isPng = data.Length > 4 && data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G';
			texFormat = isPng ? TextureFormat.ARGB32 : TextureFormat.RGB24;
			Allocate(image.Width, image.Height);
			byte[] src = image.Data;
			for (int row = 0; row < texHeight; row++)
			{
				// stb gives the top row first; Unity keeps the bottom row first.
				int srcRow = texHeight - 1 - row;
				for (int x = 0; x < texWidth; x++)
				{
					int s = (srcRow * texWidth + x) * 4;
					pixels[row * texWidth + x] = Store(new Color32(src[s], src[s + 1], src[s + 2], src[s + 3]));
				}
			}
			return true;
		}

		// The pixels top row first, as the encoders want them.
		private byte[] TopDownBytes(int components)
		{
			byte[] data = new byte[texWidth * texHeight * components];
			for (int row = 0; row < texHeight; row++)
			{
				int srcRow = texHeight - 1 - row;
				for (int x = 0; x < texWidth; x++)
				{
					Color32 c = pixels[srcRow * texWidth + x];
					int d = (row * texWidth + x) * components;
					data[d] = c.r;
					data[d + 1] = c.g;
					data[d + 2] = c.b;
					if (components == 4)
					{
						data[d + 3] = c.a;
					}
				}
			}
			return data;
		}

		public byte[] EncodeToJPG(int quality = 75)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				new StbImageWriteSharp.ImageWriter().WriteJpg(TopDownBytes(3), texWidth, texHeight, StbImageWriteSharp.ColorComponents.RedGreenBlue, stream, quality);
				return stream.ToArray();
			}
		}

		public byte[] EncodeToPNG()
		{
			using (MemoryStream stream = new MemoryStream())
			{
				new StbImageWriteSharp.ImageWriter().WritePng(TopDownBytes(4), texWidth, texHeight, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
				return stream.ToArray();
			}
		}
	}
}
