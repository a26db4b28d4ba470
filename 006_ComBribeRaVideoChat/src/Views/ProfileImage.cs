/*
 * Draws a circular avatar by stacking three frames in one grid cell: a clipped picture frame, an
 * initials frame filled with the theme's primary colour, and a small white-bordered green dot
 * aligned to the end corner. All five bindable properties share one callback that reruns update.
 * Update rebuilds the whole state from the current values, so the order in which properties are
 * set does not matter. The picture and initials frames never show together; ProfilePicture having
 * text picks the picture frame.
 */
using Com.BribeRa.VideoChat.Theme;
using Xamarin.Forms;

namespace Com.BribeRa.VideoChat.Views
{
    /// <summary>
    /// A round profile picture Radius wide, or the initials when there is no picture, with a green
    /// dot while the user is online.
    /// </summary>
    public class ProfileImage : ContentView
    {
        /// <summary>
        /// Each change recomputes sources, visibility and sizes together rather than patching a
        /// single control.
        /// </summary>
        public static readonly BindableProperty ProfilePictureProperty = BindableProperty.Create(nameof(ProfilePicture),
            typeof(string), typeof(ProfileImage), null, propertyChanged: OnChanged);

        public static readonly BindableProperty InitialsTextProperty = BindableProperty.Create(nameof(InitialsText),
            typeof(string), typeof(ProfileImage), null, propertyChanged: OnChanged);

        public static readonly BindableProperty OnlineStatusProperty = BindableProperty.Create(nameof(OnlineStatus),
            typeof(bool), typeof(ProfileImage), false, propertyChanged: OnChanged);

        public static readonly BindableProperty InitialsFontSizeProperty = BindableProperty.Create(nameof(InitialsFontSize),
            typeof(double), typeof(ProfileImage), 16.0, propertyChanged: OnChanged);

        /// <summary>
        /// Used as the circle's full width and height; both corner radii are derived from it as a
        /// half and an eighth.
        /// </summary>
        public static readonly BindableProperty RadiusProperty = BindableProperty.Create(nameof(Radius),
            typeof(double), typeof(ProfileImage), 45.0, propertyChanged: OnChanged);

        public string ProfilePicture
        {
            get { return (string)GetValue(ProfilePictureProperty); }
            set { SetValue(ProfilePictureProperty, value); }
        }

        public string InitialsText
        {
            get { return (string)GetValue(InitialsTextProperty); }
            set { SetValue(InitialsTextProperty, value); }
        }

        public bool OnlineStatus
        {
            get { return (bool)GetValue(OnlineStatusProperty); }
            set { SetValue(OnlineStatusProperty, value); }
        }

        public double InitialsFontSize
        {
            get { return (double)GetValue(InitialsFontSizeProperty); }
            set { SetValue(InitialsFontSizeProperty, value); }
        }

        public double Radius
        {
            get { return (double)GetValue(RadiusProperty); }
            set { SetValue(RadiusProperty, value); }
        }

        private readonly Frame PictureFrame;
        private readonly Image Picture;
        private readonly Frame InitialsFrame;
        private readonly Label Initials;
        private readonly Frame StatusDot;

        public ProfileImage()
        {
            Picture = new Image { Aspect = Aspect.AspectFill };
            PictureFrame = new Frame
            {
                Padding = 0,
                HasShadow = false,
                IsClippedToBounds = true,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Content = Picture
            };

            Initials = new Label
            {
                TextColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            InitialsFrame = new Frame
            {
                Padding = 0,
                HasShadow = false,
                BackgroundColor = ThemeHelper.Theme.PrimaryColor,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Content = Initials
            };

            // End alignment puts the dot in the bottom-right of the grid cell, over the circle's
            // rim when the view is sized to Radius.
            StatusDot = new Frame
            {
                Padding = 0,
                HasShadow = false,
                BackgroundColor = Color.FromHex("#4CAF50"),
                BorderColor = Color.White,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.End
            };

            var grid = new Grid { Padding = 0 };
            grid.Children.Add(PictureFrame);
            // Added last so the dot draws above whichever circle is visible.
            grid.Children.Add(InitialsFrame);
            grid.Children.Add(StatusDot);
            Content = grid;
            // Called once here because OnChanged does not fire for default values. With the
            // defaults it shows an empty initials circle 45 units wide and hides the dot.
            update();
        }

        private static void OnChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((ProfileImage)bindable).update();
        }

        private void update()
        {
            var hasPicture = !string.IsNullOrWhiteSpace(ProfilePicture);
            // Only a non-blank string becomes an image source, through the string-to-ImageSource
            // conversion. A blank one clears the source and the initials circle shows instead.
            Picture.Source = hasPicture ? (ImageSource)ProfilePicture : null;
            PictureFrame.IsVisible = hasPicture;
            InitialsFrame.IsVisible = !hasPicture;
            Initials.Text = InitialsText;
            Initials.FontSize = InitialsFontSize;
            StatusDot.IsVisible = OnlineStatus;

            // With the default Radius of 45, both circles are 45 by 45 with corner radius 22.5.
            // The dot is 11.25 wide with corner radius 5.625, half its width, which keeps it
            // round.
            PictureFrame.WidthRequest = PictureFrame.HeightRequest = Radius;
            InitialsFrame.WidthRequest = InitialsFrame.HeightRequest = Radius;
            PictureFrame.CornerRadius = InitialsFrame.CornerRadius = (float)(Radius / 2);
            StatusDot.WidthRequest = StatusDot.HeightRequest = Radius / 4;
            StatusDot.CornerRadius = (float)(Radius / 8);
        }
    }
}
