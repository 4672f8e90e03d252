// Stand-in for Unity's Texture and Texture2D: a size; LoadImage reads only the size of a PNG or JPEG (pixels are not kept).
namespace UnityEngine
{
    /// <summary>
    /// Texture2D keeps only a width and height, and its constructor ignores the format and mip
    /// chain, unlike Unity, which creates the texture in that format.
    /// </summary>
    public enum TextureFormat
    {
        ARGB32 = 5,
        DXT5Crunched = 29,
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            Resize(width, height);
        }

        private void Resize(int w, int h)
        {
            width = w;
            height = h;
        }

        /// <summary>
        /// SetPixel and Apply do nothing in this stub, unlike Unity, where SetPixel writes a pixel
        /// and Apply uploads the changed pixels to the GPU.
        /// </summary>
        public void SetPixel(int x, int y, Color color)
        {
        }

        public void Apply()
        {
        }

        public bool LoadImage(byte[] data)
        {
            if (data == null)
            {
                return false;
            }
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                Resize(ReadBigEndian(data, 16, 4), ReadBigEndian(data, 20, 4));
                return true;
            }
            if (data.Length >= 4 && data[0] == 0xFF && data[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < data.Length && data[i] == 0xFF)
                {
                    byte marker = data[i + 1];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        Resize(ReadBigEndian(data, i + 7, 2), ReadBigEndian(data, i + 5, 2));
                        return true;
                    }
                    i += 2 + ReadBigEndian(data, i + 2, 2);
                }
            }
            Resize(8, 8);
            return false;
        }

        private static int ReadBigEndian(byte[] data, int offset, int count)
        {
            int value = 0;
            for (int i = 0; i < count; i++)
            {
                value = (value << 8) | data[offset + i];
            }
            return value;
        }
    }
}
