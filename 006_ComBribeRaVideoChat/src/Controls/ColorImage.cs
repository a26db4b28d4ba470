/*
 * A cached image that tints itself one solid colour taken from a bindable property. Each change to
 * that colour rebuilds the transformation list as a single tint made from the new value.
 */
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using FFImageLoading.Work;
using Com.BribeRa.VideoChat.Util;
using Xamarin.Forms;

namespace Com.BribeRa.VideoChat.Controls
{
    public class ColorImage : CachedImage
    {
        /// <summary>
        /// Defaults to black. The change callback runs only when the value actually differs, so an
        /// image left at the default gets no tint.
        /// </summary>
        public static readonly BindableProperty ImageColorProperty = BindableProperty.Create(nameof(ImageColor),
            typeof(Color), typeof(ColorImage), Color.Black, BindingMode.TwoWay, null, OnImageColorChanged);


        public Color ImageColor
        {
            get { return (Color)GetValue(ImageColorProperty); }
            set { SetValue(ImageColorProperty, value); }
        }

        public ColorImage() : base()
        {
            DownsampleToViewSize = true;
            BitmapOptimizations = true;
        }

        void setTransformation()
        {
            // Clearing first keeps exactly one tint in the list and also drops any transformations
            // added elsewhere.
            Transformations.Clear();
            Transformations.Add(new TintTransformation
            {
                EnableSolidColor = true,
                HexColor = ColorUtil.ColorToHex(ImageColor)
            });
        }

        private static void OnImageColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as ColorImage).setTransformation();
        }
    }
}
