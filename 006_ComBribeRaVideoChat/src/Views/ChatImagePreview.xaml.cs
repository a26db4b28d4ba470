/*
 * Previews an attached image and lets the user remove it. Setting PreviewImage pushes the source
 * into the Image child and gives non-null images a rounded transformation, while a tap on the
 * remove control raises RemoveImage for the host page to handle.
 */
using System;

using FFImageLoading.Transformations;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Com.BribeRa.VideoChat.Views
{
    /// <summary>
    /// Displays a preview of an attached image with a button to remove it.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChatImagePreview : ContentView
    {
        /// <summary>
        /// Image URL as stream or Uri.
        /// </summary>
        public static readonly BindableProperty PreviewImageProperty =
            BindableProperty.Create(nameof(PreviewImage), typeof(ImageSource), typeof(ChatImagePreview), defaultValue: null,
            propertyChanged: OnPreviewImageChanged);

        public ChatImagePreview()
        {
            InitializeComponent();

            // PreviewImage still holds its default null here, so the image starts empty.
            Image.Source = PreviewImage;
        }

        public string FileLocation { get; set; }

        public ImageSource PreviewImage
        {
            get { return (ImageSource)GetValue(PreviewImageProperty); }
            set => SetValue(PreviewImageProperty, value);
        }

        public event EventHandler RemoveImage;

        private void OnRemoveTapped(object sender, EventArgs args)
        {
            // Sends this view as sender with empty event args, leaving any removal work to
            // subscribers.
            RemoveImage?.Invoke(this, new EventArgs());
        }
        private static void OnPreviewImageChanged(object bindable, object oldValue, object newValue)
        {
            var image = (bindable as ChatImagePreview).Image;
            image.Source = (ImageSource)newValue;
            // When the source is cleared to null, the existing transformations are left in place.
            if (newValue != null)
            {
                // Clearing first keeps exactly one rounded transformation when the image changes
                // repeatedly, instead of stacking a new one on each change.
                image.Transformations.Clear();
                image.Transformations.Add(new RoundedTransformation());
            }
        }
    }
}
