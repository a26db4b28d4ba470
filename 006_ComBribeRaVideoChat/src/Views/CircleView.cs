/*
 * A BoxView with a CircleRadius bindable property whose constructor sets its own gray 40 by 40
 * defaults.
 */
using Xamarin.Forms;

namespace Com.BribeRa.VideoChat.Views
{
    public class CircleView : BoxView
    {
        public static readonly BindableProperty CircleRadiusProperty = BindableProperty.Create(nameof(CircleRadius), typeof(double), typeof(CircleView), 90.0);

        public double CircleRadius
        {
            get { return (double)GetValue(CircleRadiusProperty); }
            set { SetValue(CircleRadiusProperty, value); }
        }

        public CircleView()
            : base()
        {
            WidthRequest = 40;
            HeightRequest = 40;
            // 20 is half of the 40-unit width and height, and it replaces the property's
            // registered default of 90.
            CircleRadius = 20;
            BackgroundColor = Color.Gray;
        }
    }
}
