// Stand-in for FFImageLoading.Work (not served): a transformation is a value that a CachedImage keeps.
namespace FFImageLoading.Work
{
    public interface ITransformation
    {
    }
}
