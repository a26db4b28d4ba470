// Stand-in for android.widget: the image view keeps the bitmap it is given and its scale type; the relative layout is a plain view group.
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;

namespace Android.Widget
{
    public class ImageView : View
    {
        private ScaleType scaleType = ScaleType.FitCenter;

        public ImageView(Context context) : base(context) { }

        public Drawable Drawable { get; private set; }

        public ScaleType GetScaleType()
        {
            return scaleType;
        }

        public void SetScaleType(ScaleType scaleType)
        {
            this.scaleType = scaleType;
        }

        public void SetImageBitmap(Bitmap bitmap)
        {
            // No new layout or redraw is requested here, unlike Android's ImageView.
            Drawable = new BitmapDrawable(bitmap);
        }

        public sealed class ScaleType : Java.Lang.Object
        {
            public static readonly ScaleType FitCenter = new ScaleType("FIT_CENTER");
            public static readonly ScaleType CenterCrop = new ScaleType("CENTER_CROP");
            public static readonly ScaleType FitXy = new ScaleType("FIT_XY");

            private readonly string name;

            private ScaleType(string name)
            {
                this.name = name;
            }

            public override string ToString()
            {
                return name;
            }
        }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }
    }
}
