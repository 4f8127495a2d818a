/*
 * Builds solid or bordered Texture2D images pixel by pixel, and creates 12 by 12 white, clear and
 * black textures on first access, caching them in static fields.
 */
namespace VELNELIA.VALDEZO
{

	public static class UImage
	{
		private static UnityEngine.Texture2D m_White = null;
		private static UnityEngine.Texture2D m_Clear;
		private static UnityEngine.Texture2D m_Black;

		// 白色格子
		public static UnityEngine.Texture2D white
		{
			get
			{
				// UnityEngine.Object's == also treats a destroyed texture as null, so a destroyed
				// cached texture is rebuilt.
				if (m_White == null)
				{
					m_White = UImage.Color(12, 12, UnityEngine.Color.white);
				}

				return m_White;
			}
		}

		// 透明格子
		public static UnityEngine.Texture2D clear
		{
			get
			{
				if (m_Clear == null)
				{
					m_Clear = UImage.Color(12, 12, new UnityEngine.Color(0f, 0f, 0f, 0f));
				}

				return m_Clear;
			}
		}

		// 黑色格子
		public static UnityEngine.Texture2D black
		{
			get
			{
				if (m_Black == null)
				{
					m_Black = UImage.Color(12, 12, UnityEngine.Color.black);
				}

				return m_Black;
			}
		}

		public static UnityEngine.Texture2D Color(int width, int height, UnityEngine.Color color)
		{
			UnityEngine.Texture2D tex = new UnityEngine.Texture2D(width, height);

			for (int i = 0; i < tex.width; i++)
			{
				for (int j = 0; j < tex.height; j++)
				{
					tex.SetPixel(i, j, color);
				}
			}

			// Apply uploads the SetPixel changes; without it the texture keeps its initial
			// contents.
			tex.Apply();

			return tex;
		}

		public static UnityEngine.Texture2D Outline(int width, int height, UnityEngine.Color lineColor, UnityEngine.Color color, int lineSize)
		{
			UnityEngine.Texture2D tex = new UnityEngine.Texture2D(width, height);

			for (int i = 0; i < tex.width; i++)
			{
				for (int j = 0; j < tex.height; j++)
				{
					// A pixel is border when within lineSize of any edge; e.g. width 10, lineSize
					// 2 gives border columns 0, 1, 8, 9 (i > 7).
					if (i < lineSize || i > width - lineSize - 1 || j < lineSize || j > height - lineSize - 1)
					{
						tex.SetPixel(i, j, lineColor);
					}
					else
					{
						tex.SetPixel(i, j, color);
					}
				}
			}

			tex.Apply();

			return tex;
		}
	}
}
