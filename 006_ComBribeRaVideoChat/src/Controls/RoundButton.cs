/*
 * Draws a fixed-size circular button and recolours it whenever its colour or transparency property
 * changes.
 */
using Xamarin.Forms;

namespace Com.BribeRa.VideoChat.Controls
{
    /// <summary>
    /// A round image button filled with ButtonColor, or see-through with a white ring.
    /// </summary>
    public class RoundButton : Button
    {
        /// <summary>
        /// The button is 56 units square, and a CornerRadius of half that, 28, makes it a circle.
        /// </summary>
        private const int Size = 56;

        public static readonly BindableProperty ButtonColorProperty = BindableProperty.Create(nameof(ButtonColor),
            typeof(Color), typeof(RoundButton), Color.Default, propertyChanged: OnLookChanged);

        public static readonly BindableProperty IsTransparentProperty = BindableProperty.Create(nameof(IsTransparent),
            typeof(bool), typeof(RoundButton), false, propertyChanged: OnLookChanged);

        public Color ButtonColor
        {
            get { return (Color)GetValue(ButtonColorProperty); }
            set { SetValue(ButtonColorProperty, value); }
        }

        public bool IsTransparent
        {
            get { return (bool)GetValue(IsTransparentProperty); }
            set { SetValue(IsTransparentProperty, value); }
        }

        public RoundButton()
        {
            WidthRequest = Size;
            HeightRequest = Size;
            CornerRadius = Size / 2;
            Padding = new Thickness(0);
        }

        /// <summary>
        /// Both properties share this handler, and it reads both current values, so the order they
        /// are set in doesn't matter. IsTransparent true gives a clear fill with a 1-wide white
        /// ring; false fills with ButtonColor and no border. Until either property changes from its
        /// default, this never runs.
        /// </summary>
        private static void OnLookChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var button = (RoundButton)bindable;
            button.BackgroundColor = button.IsTransparent ? Color.Transparent : button.ButtonColor;
            button.BorderColor = button.IsTransparent ? Color.White : Color.Default;
            button.BorderWidth = button.IsTransparent ? 1 : 0;
        }
    }
}
