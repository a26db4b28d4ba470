/*
 * A cached image that adds one solid tint the first time its Source property changes, using a
 * different tint colour on iOS than on other platforms.
 */
using System;

using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Xamarin.Forms;

namespace Com.BribeRa.VideoChat.Controls
{
    public class ThemeImage : CachedImage
    {
        /// <summary>
        /// Set on the first Source change and never reset.
        /// </summary>
        private bool TransformationSet;

        public ThemeImage() : base()
        {
            BitmapOptimizations = true;
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // The flag makes this run once per instance, so later source changes keep the single
            // tint instead of stacking another.
            if (Equals(propertyName, SourceProperty.PropertyName) && !TransformationSet)
            {
                TransformationSet = true;
                if ("iOS".Equals(Device.RuntimePlatform))
                {
                    Transformations.Add(new TintTransformation
                    {
                        EnableSolidColor = true,
                        HexColor = "#8C000000"
                    });
                }
                else
                {
                    Transformations.Add(new TintTransformation
                    {
                        EnableSolidColor = true,
                        HexColor = "#737373"
                    });
                }
            }
        }
    }
}
