using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using BribeRa.Mobile.Pages;
using Xamarin.Forms;

namespace Com.BribeRa.VideoChat.Pages
{
    public partial class ChatPage : ViewDidLoadAwarePage
    {
        private DataTemplate CreateOwnImageMessageTemplate()
        {
            return new DataTemplate(() =>
            {
                var image = new CachedImage
                {
                    DownsampleToViewSize = true,
                    LoadingPlaceholder = ImageSource.FromFile("ic_placeholder_gray_48dp"),
                    Aspect = Aspect.AspectFill,
                    HeightRequest = GetImageSize(),
                    WidthRequest = GetImageSize()
                };
                image.SetBinding(CachedImage.SourceProperty, "FileUrl");
                image.Transformations.Add(new RoundedTransformation());

                var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
                tap.Tapped += OnImagePreviewTapped;
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                image.GestureRecognizers.Add(tap);

                var imageLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Orientation = StackOrientation.Vertical,
                    Padding = new Thickness(0)
                };
                imageLayout.Children.Add(image);

                var timestampLabel = new Label
                {
                    FontSize = 14,
                    HorizontalTextAlignment = TextAlignment.End
                };
                timestampLabel.SetBinding(Label.TextProperty, "Timestamp");

                var timestampLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Padding = new Thickness(0, 0, 0, 8)
                };
                timestampLayout.SetBinding(VisualElement.IsVisibleProperty, "ShowTimestamp");
                timestampLayout.Children.Add(timestampLabel);

                var messageLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Orientation = StackOrientation.Vertical,
                    Padding = new Thickness(0)
                };
                messageLayout.Children.Add(imageLayout);
                messageLayout.Children.Add(timestampLayout);

                var rowLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.EndAndExpand
                };
                rowLayout.SetBinding(Layout.PaddingProperty,
                    new Binding("IsMe", converter: FindResource("MessagePadding") as IValueConverter));
                rowLayout.SetBinding(VisualElement.IsVisibleProperty, "IsMe");
                rowLayout.Children.Add(messageLayout);

                return new ViewCell { View = rowLayout };
            });
        }

        private static double GetImageSize()
        {
            switch (Device.Idiom)
            {
                case TargetIdiom.Phone:
                    return 150;
                case TargetIdiom.Tablet:
                    return 200;
                default:
                    return -1;
            }
        }

        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            var applicationResources = Application.Current?.Resources;
            if (applicationResources != null && applicationResources.TryGetValue(key, out value))
            {
                return value;
            }

            return null;
        }
    }
}
