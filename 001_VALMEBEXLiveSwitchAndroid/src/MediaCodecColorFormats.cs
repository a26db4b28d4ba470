/*
 * Named constants that map pixel format names to Android MediaCodec color format values, so codec
 * setup can refer to formats by name rather than by raw capability values.
 */
using Android.Media;

namespace VALMEBEX.LiveSwitch.Android
{
    public class MediaCodecColorFormats
    {
        public const MediaCodecCapabilities I420 = MediaCodecCapabilities.Formatyuv420planar;

        public const MediaCodecCapabilities Nv21 = MediaCodecCapabilities.Formatyuv420semiplanar;

        public const MediaCodecCapabilities Rgb = MediaCodecCapabilities.Format24bitrgb888;

        public const MediaCodecCapabilities Bgr = MediaCodecCapabilities.Format24bitbgr888;

        public const MediaCodecCapabilities Argb = MediaCodecCapabilities.Format32bitargb8888;

        public const MediaCodecCapabilities Bgra = MediaCodecCapabilities.Format32bitbgra8888;
    }
}
