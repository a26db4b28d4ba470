// Stand-in for FFImageLoading.Transformations (not served): the tint and rounding that the app sets, kept as values.
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
    public class TintTransformation : ITransformation
    {
        public bool EnableSolidColor { get; set; }

        public string HexColor { get; set; }
    }

    public class RoundedTransformation : ITransformation
    {
    }
}
