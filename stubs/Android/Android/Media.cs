// Stand-in for android.media: the codec colour formats the code names, with the platform's values.
namespace Android.Media
{
    public enum MediaCodecCapabilities
    {
        Format24bitrgb888 = 11,
        Format24bitbgr888 = 12,
        Format32bitbgra8888 = 15,
        Format32bitargb8888 = 16,
        Formatyuv420planar = 19,
        Formatyuv420semiplanar = 21
    }
}
