using Com.BribeRa.VideoChat.Controls;
using BribeRa.Mobile.Pages;
using Xamarin.Forms;

namespace Com.BribeRa.VideoChat.Pages
{
    public partial class ChatPage : ViewDidLoadAwarePage
    {
        private ViewCell LoadOwnMessageTemplate()
        {
            var messageLabel = new LabelWithLinks
            {
                TextColor = Color.White,
                FontSize = 16,
                HorizontalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            messageLabel.SetBinding(Label.TextProperty, "Text");

            var messageContent = new StackLayout
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(0, 1, 0, 1)
            };
            messageContent.Children.Add(messageLabel);

            var messageFrame = new Frame
            {
                VerticalOptions = LayoutOptions.EndAndExpand,
                HasShadow = false,
                OutlineColor = Color.Transparent,
                Padding = new Thickness(8),
                Margin = new Thickness(0),
                Content = messageContent
            };
            messageFrame.SetBinding(VisualElement.BackgroundColorProperty,
                new Binding("IsMe", converter: (IValueConverter)FindStaticResource("MessageColor")));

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

            var bubbleLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(0)
            };
            bubbleLayout.Children.Add(messageFrame);
            bubbleLayout.Children.Add(timestampLayout);

            var rowLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            rowLayout.SetBinding(Layout.PaddingProperty,
                new Binding("IsMe", converter: (IValueConverter)FindStaticResource("MessagePadding")));
            rowLayout.SetBinding(VisualElement.IsVisibleProperty, "IsMe");
            rowLayout.Children.Add(bubbleLayout);

            return new ViewCell { View = rowLayout };
        }

        private object FindStaticResource(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
            {
                return value;
            }
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }
            return null;
        }
    }
}
