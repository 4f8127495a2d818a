// Stand-in for the Unity engine: Texture and Texture2D (keep their pixels, encoded bytes and size; nothing is uploaded).
using System;

namespace UnityEngine
{
    public partial class Texture : Object
    {
        internal int m_Width, m_Height;
        public virtual int width { get { return m_Width; } }
        public virtual int height { get { return m_Height; } }
    }

    public partial class Texture2D : Texture
    {
        Color[] m_Pixels;
        internal byte[] m_EncodedData;

        public Texture2D(int width, int height) { m_Width = width; m_Height = height; }

        public void SetPixel(int x, int y, Color color)
        {
            // Out-of-range coordinates are dropped here, while Unity clamps or repeats them by the
            // texture's wrap mode.
            if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return;
            if (m_Pixels == null) m_Pixels = new Color[m_Width * m_Height];
            m_Pixels[y * m_Width + x] = color;
            m_EncodedData = null;
        }
        public void Apply() { m_Pixels = m_Pixels ?? new Color[m_Width * m_Height]; }

        public bool LoadImage(byte[] data)
        {
            int w, h;
            if (!ReadImageSize(data, out w, out h))
            {
                // Unity also falls back to 8 by 8 on bad data but fills it with a placeholder
                // image; here no pixels are kept.
                m_Width = m_Height = 8;
                m_Pixels = null; m_EncodedData = null;
                return false;
            }
            m_Width = w; m_Height = h;
            m_Pixels = null;
            m_EncodedData = (byte[])data.Clone();
            return true;
        }

        internal static bool ReadImageSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null || d.Length < 24) return false;
            if (d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G' && d[12] == 'I' && d[13] == 'H' && d[14] == 'D' && d[15] == 'R')
            {
                w = BE(d, 16, 4); h = BE(d, 20, 4);
                return w > 0 && h > 0;
            }
            if (d[0] != 0xFF || d[1] != 0xD8) return false;
            int i = 2;
            while (i + 9 < d.Length)
            {
                if (d[i] != 0xFF) return false;
                byte m = d[i + 1];
                if (m == 0xFF) { i++; continue; }
                if (m == 0xD8 || m == 0x01 || (m >= 0xD0 && m <= 0xD7)) { i += 2; continue; }
                int len = BE(d, i + 2, 2);
                if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                {
                    h = BE(d, i + 5, 2); w = BE(d, i + 7, 2);
                    return w > 0 && h > 0;
                }
                if (m == 0xD9 || m == 0xDA || len < 2) return false;
                i += 2 + len;
            }
            return false;
        }

        static int BE(byte[] d, int at, int n) { int v = 0; for (int k = 0; k < n; k++) v = (v << 8) | d[at + k]; return v; }
    }
}
