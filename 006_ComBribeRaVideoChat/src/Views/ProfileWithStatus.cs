/*
 * Wraps a ProfileImage and passes it two values: this view's ProfileImage string becomes the inner
 * ProfilePicture, and a positive WidthRequest becomes the inner Radius. Initials, status dot and
 * font size are not exposed and keep the inner defaults.
 */
using Xamarin.Forms;

namespace Com.BribeRa.VideoChat.Views
{
    /// <summary>
    /// A call member's round profile picture, as wide as the view is asked to be.
    /// </summary>
    public class ProfileWithStatus : ContentView
    {
        public static readonly BindableProperty ProfileImageProperty = BindableProperty.Create(nameof(ProfileImage),
            typeof(string), typeof(ProfileWithStatus), null, propertyChanged: OnProfileImageChanged);

        public string ProfileImage
        {
            get { return (string)GetValue(ProfileImageProperty); }
            set { SetValue(ProfileImageProperty, value); }
        }

        private readonly ProfileImage Image;

        public ProfileWithStatus()
        {
            Image = new ProfileImage();
            Content = Image;
        }

        /// <summary>
        /// Watches its own WidthRequest. A request of 60 makes a 60-wide circle, while the unset
        /// value and 0 are ignored, leaving the inner default of 45.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == nameof(WidthRequest) && WidthRequest > 0)
            {
                Image.Radius = WidthRequest;
            }
        }

        private static void OnProfileImageChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((ProfileWithStatus)bindable).Image.ProfilePicture = (string)newValue;
        }
    }
}
