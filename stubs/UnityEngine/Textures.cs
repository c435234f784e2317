// Stand-in for the Unity engine's Texture, Texture2D and ProceduralTexture (not the engine's code): pixel arrays and atlas packing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextureWrapMode
	{
		Clamp
	}

	public class Texture : Object
	{
		internal int m_Width;
		internal int m_Height;

		public Texture()
		{
		}

		public int width
		{
			get { return m_Width; }
		}

		public int height
		{
			get { return m_Height; }
		}
	}

	/// <summary>Pixels are kept row after row from the bottom row up, as in the engine.</summary>
	public sealed class Texture2D : Texture
	{
		private Color32[] m_Pixels;
		private TextureWrapMode m_WrapMode;

		internal Texture2D() : this(0, 0)
		{
		}

		public Texture2D(int aWidth, int aHeight)
		{
			m_Width = aWidth;
			m_Height = aHeight;
			m_Pixels = new Color32[aWidth * aHeight];
		}

		public TextureWrapMode wrapMode
		{
			get { return m_WrapMode; }
			set { m_WrapMode = value; }
		}

		/// <summary>Replaces all pixels; the array must hold width × height colours.</summary>
		public void SetPixels32(Color32[] aColors)
		{
			if (aColors == null || aColors.Length != m_Pixels.Length)
			{
				throw new ArgumentException("SetPixels32 needs " + m_Pixels.Length + " colours for a " + m_Width + "x" + m_Height + " texture.");
			}
			m_Pixels = (Color32[])aColors.Clone();
		}

		public Color32[] GetPixels32()
		{
			return (Color32[])m_Pixels.Clone();
		}

		/// <summary>
		/// Packs the textures into this one (shelf packing, power-of-two sides up to the maximum; the
		/// textures are halved until they fit) and returns where each sits, in 0..1 of the atlas, in
		/// the order given.
		/// </summary>
		public Rect[] PackTextures(Texture2D[] aTextures, int aPadding, int aMaximumAtlasSize, bool aMakeNoLongerReadable)
		{
			int lCount = aTextures.Length;
			int[] lWidths = new int[lCount];
			int[] lHeights = new int[lCount];
			int[] lX = new int[lCount];
			int[] lY = new int[lCount];
			int lAtlasWidth = 0;
			int lAtlasHeight = 0;
			for (float lScale = 1f; ; lScale *= 0.5f)
			{
				int lWidest = 1;
				for (int i = 0; i < lCount; i++)
				{
					Texture2D lTexture = aTextures[i];
					bool lEmpty = lTexture == null || lTexture.m_Width == 0 || lTexture.m_Height == 0;
					lWidths[i] = lEmpty ? 0 : Math.Max(1, (int)(lTexture.m_Width * lScale));
					lHeights[i] = lEmpty ? 0 : Math.Max(1, (int)(lTexture.m_Height * lScale));
					lWidest = Math.Max(lWidest, lWidths[i]);
				}
				long lBestArea = long.MaxValue;
				for (int lWidth = NextPowerOfTwo(lWidest); lWidth <= aMaximumAtlasSize; lWidth *= 2)
				{
					int lHeight = NextPowerOfTwo(Shelve(lWidths, lHeights, lWidth, aPadding, null, null));
					if (lHeight <= aMaximumAtlasSize && (long)lWidth * lHeight < lBestArea)
					{
						lBestArea = (long)lWidth * lHeight;
						lAtlasWidth = lWidth;
						lAtlasHeight = lHeight;
					}
				}
				if (lBestArea != long.MaxValue || lScale < 1f / 65536f)
				{
					break;
				}
			}
			if (lAtlasWidth == 0)
			{
				lAtlasWidth = lAtlasHeight = Math.Max(1, aMaximumAtlasSize);
			}
			Shelve(lWidths, lHeights, lAtlasWidth, aPadding, lX, lY);
			Color32[] lAtlas = new Color32[lAtlasWidth * lAtlasHeight];
			Rect[] lRects = new Rect[lCount];
			for (int i = 0; i < lCount; i++)
			{
				if (lWidths[i] == 0)
				{
					continue;
				}
				Texture2D lTexture = aTextures[i];
				for (int lRow = 0; lRow < lHeights[i] && lY[i] + lRow < lAtlasHeight; lRow++)
				{
					for (int lColumn = 0; lColumn < lWidths[i] && lX[i] + lColumn < lAtlasWidth; lColumn++)
					{
						int lSourceX = lColumn * lTexture.m_Width / lWidths[i];
						int lSourceY = lRow * lTexture.m_Height / lHeights[i];
						lAtlas[(lY[i] + lRow) * lAtlasWidth + lX[i] + lColumn] = lTexture.m_Pixels[lSourceY * lTexture.m_Width + lSourceX];
					}
				}
				lRects[i] = new Rect((float)lX[i] / lAtlasWidth, (float)lY[i] / lAtlasHeight, (float)lWidths[i] / lAtlasWidth, (float)lHeights[i] / lAtlasHeight);
			}
			m_Width = lAtlasWidth;
			m_Height = lAtlasHeight;
			m_Pixels = lAtlas;
			return lRects;
		}

		/// <summary>Places the rectangles in rows, tallest first; returns the height used and fills the positions when asked.</summary>
		private static int Shelve(int[] aWidths, int[] aHeights, int aAtlasWidth, int aPadding, int[] aX, int[] aY)
		{
			List<int> lOrder = new List<int>();
			for (int i = 0; i < aWidths.Length; i++)
			{
				lOrder.Add(i);
			}
			lOrder.Sort((aLeft, aRight) => aHeights[aRight] != aHeights[aLeft] ? aHeights[aRight].CompareTo(aHeights[aLeft]) : aLeft.CompareTo(aRight));
			int lX = 0;
			int lY = 0;
			int lRowHeight = 0;
			foreach (int i in lOrder)
			{
				if (aWidths[i] == 0)
				{
					continue;
				}
				if (lX > 0 && lX + aWidths[i] > aAtlasWidth)
				{
					lY += lRowHeight + aPadding;
					lX = 0;
					lRowHeight = 0;
				}
				if (aX != null)
				{
					aX[i] = lX;
					aY[i] = lY;
				}
				lX += aWidths[i] + aPadding;
				lRowHeight = Math.Max(lRowHeight, aHeights[i]);
			}
			return lY + lRowHeight;
		}

		private static int NextPowerOfTwo(int aValue)
		{
			int lPower = 1;
			while (lPower < aValue)
			{
				lPower *= 2;
			}
			return lPower;
		}
	}

	public sealed class ProceduralTexture : Texture
	{
		private Color32[] m_Pixels;

		internal ProceduralTexture() : this(0, 0, null)
		{
		}

		/// <summary>Stand-in addition (the engine generates these from a substance): a texture of that size with those pixels (bottom row first), or blank.</summary>
		public ProceduralTexture(int aWidth, int aHeight, Color32[] aPixels = null)
		{
			m_Width = aWidth;
			m_Height = aHeight;
			m_Pixels = aPixels == null ? new Color32[aWidth * aHeight] : (Color32[])aPixels.Clone();
			if (m_Pixels.Length != aWidth * aHeight)
			{
				throw new ArgumentException("A " + aWidth + "x" + aHeight + " texture needs " + (aWidth * aHeight) + " pixels.");
			}
		}

		/// <summary>The pixels of the block, row after row from its bottom row.</summary>
		public Color32[] GetPixels32(int aX, int aY, int aBlockWidth, int aBlockHeight)
		{
			if (aX < 0 || aY < 0 || aBlockWidth < 0 || aBlockHeight < 0 || aX + aBlockWidth > m_Width || aY + aBlockHeight > m_Height)
			{
				throw new ArgumentException("The block lies outside the texture.");
			}
			Color32[] lBlock = new Color32[aBlockWidth * aBlockHeight];
			for (int lRow = 0; lRow < aBlockHeight; lRow++)
			{
				Array.Copy(m_Pixels, (aY + lRow) * m_Width + aX, lBlock, lRow * aBlockWidth, aBlockWidth);
			}
			return lBlock;
		}
	}
}
