// Stand-in for Unity's engine (not rebuilt here): textures. Texture2D holds real pixels (PNG/JPEG decoded by StbImageSharp,
// encoded by StbImageWriteSharp);
// texture arrays and cube maps are plain holders, since nothing is drawn.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public enum TextureFormat
    {
        ARGB32 = 5,
        RGBA32 = 4,
        R16 = 9
    }

    public enum FilterMode
    {
        Point,
        Bilinear,
        Trilinear
    }

    public enum TextureWrapMode
    {
        Repeat,
        Clamp
    }

    public class Texture : Object
    {
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        // Unity's texture for an image that could not be read: a red question mark on white, 8x8 (rows from the top).
        private static readonly byte[] mErrorMark = { 0x3c, 0x66, 0x06, 0x0c, 0x18, 0x00, 0x18, 0x00 };
        private static Texture2D mWhite;

        // Rows from the bottom, as Unity gives them.
        private Color32[] mPixels;

        public Texture2D(int width, int height)
        {
            Resize(width, height, new Color32(205, 205, 205, 205));
        }

        /// <summary>
        /// The format and the mip chain are ignored, so pixels are always held as Color32 with no
        /// mip levels, while Unity stores the given format and builds the mip chain.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height)
        {
        }

        // Resources' placeholder for missing art.
        private Texture2D() : this(1, 1)
        {
        }

        public static Texture2D whiteTexture
        {
            get
            {
                if (mWhite == null)
                {
                    mWhite = new Texture2D(4, 4);
                    mWhite.Resize(4, 4, new Color32(255, 255, 255, 255));
                }
                return mWhite;
            }
        }

        /// <summary>
        /// Decodes a PNG or JPEG and takes its size; anything else leaves the 8x8 error texture and returns false.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            ImageResult lImage = null;
            try
            {
                lImage = data == null || data.Length == 0 ? null : ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                lImage = null;
            }
            if (lImage == null)
            {
                Resize(8, 8, new Color32(255, 255, 255, 255));
                for (int lRow = 0; lRow < 8; lRow++)
                {
                    for (int lColumn = 0; lColumn < 8; lColumn++)
                    {
                        if ((mErrorMark[lRow] & (0x80 >> lColumn)) != 0)
                        {
                            mPixels[(7 - lRow) * 8 + lColumn] = new Color32(255, 0, 0, 255);
                        }
                    }
                }
                return false;
            }
            Resize(lImage.Width, lImage.Height, default(Color32));
            for (int lRow = 0; lRow < height; lRow++)
            {
                for (int lColumn = 0; lColumn < width; lColumn++)
                {
                    int lSource = ((height - 1 - lRow) * width + lColumn) * 4;
                    mPixels[lRow * width + lColumn] = new Color32(lImage.Data[lSource], lImage.Data[lSource + 1], lImage.Data[lSource + 2], lImage.Data[lSource + 3]);
                }
            }
            return true;
        }

        public Color32[] GetPixels32()
        {
            return (Color32[])mPixels.Clone();
        }

        public Color[] GetPixels()
        {
            return Array.ConvertAll(mPixels, pPixel => new Color(pPixel.r / 255f, pPixel.g / 255f, pPixel.b / 255f, pPixel.a / 255f));
        }

        /// <summary>Rows from the bottom; the count must be width * height.</summary>
        public void SetPixels32(Color32[] colors)
        {
            if (colors.Length != mPixels.Length)
            {
                throw new ArgumentException("Texture2D " + width + "x" + height + ": wrong pixel count " + colors.Length);
            }
            Array.Copy(colors, mPixels, colors.Length);
        }

        /// <summary>Rows from the bottom; the count must be width * height.</summary>
        public void SetPixels(Color[] colors)
        {
            SetPixels32(Array.ConvertAll(colors, pColor => new Color32((byte)Mathf.RoundToInt(Mathf.Clamp01(pColor.r) * 255f), (byte)Mathf.RoundToInt(Mathf.Clamp01(pColor.g) * 255f),
                (byte)Mathf.RoundToInt(Mathf.Clamp01(pColor.b) * 255f), (byte)Mathf.RoundToInt(Mathf.Clamp01(pColor.a) * 255f))));
        }

        /// <summary>Unity sends the pixels to the graphics card; here they are read where they were set.</summary>
        public void Apply()
        {
        }

        public byte[] EncodeToPNG()
        {
            using (MemoryStream lStream = new MemoryStream())
            {
                new ImageWriter().WritePng(TopDownBytes(), width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, lStream);
                return lStream.ToArray();
            }
        }

        public byte[] EncodeToJPG(int quality = 75)
        {
            using (MemoryStream lStream = new MemoryStream())
            {
                new ImageWriter().WriteJpg(TopDownBytes(), width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, lStream, quality);
                return lStream.ToArray();
            }
        }

        private byte[] TopDownBytes()
        {
            byte[] lBytes = new byte[mPixels.Length * 4];
            for (int lRow = 0; lRow < height; lRow++)
            {
                for (int lColumn = 0; lColumn < width; lColumn++)
                {
                    Color32 lPixel = mPixels[(height - 1 - lRow) * width + lColumn];
                    int lTarget = (lRow * width + lColumn) * 4;
                    lBytes[lTarget] = lPixel.r;
                    lBytes[lTarget + 1] = lPixel.g;
                    lBytes[lTarget + 2] = lPixel.b;
                    lBytes[lTarget + 3] = lPixel.a;
                }
            }
            return lBytes;
        }

        private void Resize(int pWidth, int pHeight, Color32 pFill)
        {
            width = pWidth;
            height = pHeight;
            mPixels = new Color32[pWidth * pHeight];
            Array.Fill(mPixels, pFill);
        }
    }

    public sealed class Texture2DArray : Texture
    {
        public int depth { get; }

        public Texture2DArray(int width, int height, int depth, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
        }

        public void SetPixels32(Color32[] colors, int arrayElement)
        {
            // Only the pixel count and the slice are checked, and the pixels are not kept, while
            // Unity stores them in that slice.
            CheckSlice(colors.Length, arrayElement);
        }

        public void SetPixelData<T>(T[] data, int mipLevel, int element)
        {
            // Only the slice index is checked: the data, its length and the mip level are ignored,
            // while Unity stores the data in that mip level of the slice.
            CheckSlice(-1, element);
        }

        /// <summary>Uploads to the GPU: there is none.</summary>
        public void Apply()
        {
        }

        private void CheckSlice(int pPixels, int pElement)
        {
            if (pElement < 0 || pElement >= depth || (pPixels >= 0 && pPixels != width * height))
            {
                throw new ArgumentException("Texture2DArray " + width + "x" + height + "x" + depth + ": wrong pixel count or slice " + pElement);
            }
        }
    }

    public sealed class Cubemap : Texture
    {
        public Cubemap(int width, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            height = width;
        }
    }
}

namespace UnityEngine
{
    /// <summary>A texture that a camera or a video would draw into: a plain holder of its size.</summary>
    public sealed class RenderTexture : Texture
    {
        /// <summary>
        /// The depth-buffer bits are ignored, while Unity creates a depth buffer of that many bits.
        /// </summary>
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }
    }
}
