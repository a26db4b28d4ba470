using Com.BribeRa.VideoChat.Controls;
using BribeRa.Mobile.Pages;
using Xamarin.Forms;

namespace Com.BribeRa.VideoChat.Pages {
	public partial class ChatPage : ViewDidLoadAwarePage {

		DataTemplate CreateMessageTemplate() {
			return new DataTemplate(() => {
				var senderLabel = new Label {
					FontSize = 14,
					HorizontalTextAlignment = TextAlignment.Start
				};
				senderLabel.SetBinding(Label.TextProperty, "SenderName");

				var senderLayout = new StackLayout {
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Padding = new Thickness(0)
				};
				senderLayout.SetBinding(IsVisibleProperty, "ShowProfileName");
				senderLayout.Children.Add(senderLabel);

				var messageLabel = new LabelWithLinks {
					TextColor = Color.Black,
					FontSize = 16,
					HorizontalOptions = LayoutOptions.Fill,
					HorizontalTextAlignment = TextAlignment.Start
				};
				messageLabel.SetBinding(Label.TextProperty, "Text");

				var messageFrame = new Frame {
					HorizontalOptions = LayoutOptions.Fill,
					HasShadow = false,
					OutlineColor = Color.Transparent,
					Padding = new Thickness(16, 8, 16, 8),
					Content = messageLabel
				};
				messageFrame.SetBinding(BackgroundColorProperty,
					new Binding("IsMe", converter: FindConverter("MessageColor")));

				var timestampLabel = new Label {
					FontSize = 14,
					HorizontalTextAlignment = TextAlignment.Start
				};
				timestampLabel.SetBinding(Label.TextProperty, "Timestamp");

				var timestampLayout = new StackLayout {
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Padding = new Thickness(0, 0, 0, 8)
				};
				timestampLayout.SetBinding(IsVisibleProperty, "ShowTimestamp");
				timestampLayout.Children.Add(timestampLabel);

				var messageLayout = new StackLayout {
					VerticalOptions = LayoutOptions.FillAndExpand,
					Padding = new Thickness(0),
					Orientation = StackOrientation.Vertical
				};
				messageLayout.Children.Add(senderLayout);
				messageLayout.Children.Add(messageFrame);
				messageLayout.Children.Add(timestampLayout);

				var rowLayout = new StackLayout {
					Orientation = StackOrientation.Horizontal,
					HorizontalOptions = LayoutOptions.FillAndExpand
				};
				rowLayout.SetBinding(Layout.PaddingProperty,
					new Binding("IsMe", converter: FindConverter("MessagePadding")));
				rowLayout.Children.Add(messageLayout);

				return new ViewCell { View = rowLayout };
			});
		}

		IValueConverter FindConverter(string key) {
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return value as IValueConverter;
			if (Application.Current?.Resources != null
				&& Application.Current.Resources.TryGetValue(key, out value))
				return value as IValueConverter;
			return null;
		}
	}
}
