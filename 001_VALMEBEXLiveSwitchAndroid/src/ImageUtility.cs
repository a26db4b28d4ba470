/*
 * Converts between Android ARGB_8888 bitmaps and RGBA VideoBuffers by copying pixels through a
 * Java ByteBuffer; ARGB_8888 stores its bytes in R, G, B, A order, which is why both directions
 * use the RGBA format.
 */
using Android.Graphics;
using Java.Nio;

namespace VALMEBEX.LiveSwitch.Android
{
    public class ImageUtility
    {
        private static IDataBufferPool _DataBufferPool = DataBufferPool.GetTracer(typeof(ImageUtility));

        public static VideoBuffer BitmapToBuffer(Bitmap bitmap)
        {
            if (bitmap.GetConfig().Equals(Bitmap.Config.Argb8888))
            {
                int width = bitmap.Width;
                int height = bitmap.Height;
                // RowBytes can include row padding, so the copy is RowBytes * height, and the
                // pooled buffer is sized to the whole ByteBuffer after Rewind; the caller owns the
                // returned buffer.
                ByteBuffer byteBuffer = ByteBuffer.Allocate(bitmap.RowBytes * height);
                bitmap.CopyPixelsToBuffer(byteBuffer);
                byteBuffer.Rewind();
                var argbBytes = _DataBufferPool.Take(byteBuffer.Remaining());
                byteBuffer.Get(argbBytes.Data, argbBytes.Index, argbBytes.Length);
                return new VideoBuffer(width, height, argbBytes, VideoFormat.Rgba);
            }
            throw new System.Exception("Bitmap config must be ARGB_8888.");
        }

        /// <remarks> 
        /// The buffer must be RGBA. 
        /// </remarks> 
        public static Bitmap BufferToBitmap(VideoBuffer videoBuffer)
        {
            if (videoBuffer.Format.Name != VideoFormat.RgbaName)
            {
                throw new System.Exception("Video buffer format must be RGBA.");
            }
            var width = videoBuffer.Width;
            var height = videoBuffer.Height;
            var data = videoBuffer.DataBuffer;
            var array = data.Data;
            var index = data.Index;
            var length = data.Length;
            // Four bytes per pixel, so a 320x240 buffer needs 307200 bytes; Rewind lets
            // CopyPixelsFromBuffer read from the start.
            ByteBuffer byteBuffer = ByteBuffer.Allocate(4 * width * height);
            byteBuffer.Put(array, index, length);
            byteBuffer.Rewind();
            var bitmap = Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888);
            bitmap.CopyPixelsFromBuffer(byteBuffer);
            return bitmap;
        }
    }
}
