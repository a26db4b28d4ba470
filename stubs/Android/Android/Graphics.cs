// Stand-in for android.graphics: bitmaps holding real ARGB_8888 pixels (R, G, B, A bytes in memory), colours, image formats, drawables; a bitmap factory that reads a PNG's size and leaves its pixels blank.
using System.Buffers.Binary;
using Java.Nio;

namespace Android.Graphics
{
    public struct Color
    {
        private readonly int argb;

        public Color(int argb)
        {
            this.argb = argb;
        }

        public static Color Transparent
        {
            get { return new Color(0); }
        }
    }

    public enum ImageFormatType
    {
        Nv21 = 17
    }

    public static class ImageFormat
    {
        public static int GetBitsPerPixel(ImageFormatType format)
        {
            return format == ImageFormatType.Nv21 ? 12 : -1;
        }
    }

    public class Bitmap : Java.Lang.Object
    {
        private readonly Config config;
        private readonly byte[] pixels;

        private Bitmap(int width, int height, Config config)
        {
            Width = width;
            Height = height;
            this.config = config;
            pixels = new byte[4 * width * height];
        }

        public int Width { get; private set; }
        public int Height { get; private set; }
        public int RowBytes { get { return 4 * Width; } }

        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            return new Bitmap(width, height, config);
        }

        public Config GetConfig()
        {
            return config;
        }

        public void CopyPixelsToBuffer(ByteBuffer dst)
        {
            dst.Put(pixels, 0, pixels.Length);
        }

        public void CopyPixelsFromBuffer(ByteBuffer src)
        {
            src.Get(pixels, 0, pixels.Length);
        }

        /// <summary>
        /// The colour at (x, y) as 0xAARRGGBB.
        /// </summary>
        public int GetPixel(int x, int y)
        {
            var i = 4 * (y * Width + x);
            return pixels[i + 3] << 24 | pixels[i] << 16 | pixels[i + 1] << 8 | pixels[i + 2];
        }

        public sealed class Config : Java.Lang.Object
        {
            public static readonly Config Argb8888 = new Config();
        }
    }

    public static class BitmapFactory
    {
        private static readonly byte[] pngSignature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };

        /// <summary>
        /// A PNG gives a blank bitmap of its width and height (from its header); pixels are not decoded. Other data gives null, as data that can't be decoded does.
        /// </summary>
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            var header = new System.ReadOnlySpan<byte>(data, offset, length);
            if (length < 24 || !System.MemoryExtensions.SequenceEqual(header.Slice(0, 8), pngSignature))
            {
                return null;
            }
            var width = BinaryPrimitives.ReadInt32BigEndian(header.Slice(16, 4));
            var height = BinaryPrimitives.ReadInt32BigEndian(header.Slice(20, 4));
            return Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888);
        }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public Bitmap Bitmap { get; private set; }
    }
}
