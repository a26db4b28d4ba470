using FFImageLoading.Transformations;
using BribeRa.Mobile.Pages;
using Xamarin.Forms;

namespace Com.BribeRa.VideoChat.Pages
{
    public partial class ChatPage : ViewDidLoadAwarePage
    {
        ViewCell LoadDataTemplate()
        {
            ViewCell cell = new ViewCell();

            var messagePaddingRes = (IValueConverter)Resources["MessagePadding"];

            StackLayout topSl = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            topSl.SetBinding(StackLayout.PaddingProperty, new Binding
            {
                Path = "IsMe",
                Converter = messagePaddingRes
            });
            StackLayout vrtSl = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0),
                Orientation = StackOrientation.Vertical
            };
            StackLayout secondSl = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0),
            };
            secondSl.SetBinding(StackLayout.IsVisibleProperty, new Binding
            {
                Path = "ShowProfileName"
            });
            Label userName = new Label();
            userName.SetBinding(Label.TextProperty, new Binding("SenderName"));
            userName.FontSize = 14;
            userName.HorizontalTextAlignment = TextAlignment.Start;
            secondSl.Children.Add(userName);
            vrtSl.Children.Add(secondSl);

            StackLayout attachedImgSl = new StackLayout
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(0)
            };
            var attachedImg = new FFImageLoading.Forms.CachedImage
            {
                DownsampleToViewSize = true,
                LoadingPlaceholder =
                    (FFImageLoading.Forms.ImageSource)new FFImageLoading.Forms.ImageSourceConverter()
                        .ConvertFromInvariantString("ic_placeholder_gray_48dp")
            };

            attachedImg.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, new Binding("FileUrl"));
            attachedImg.Aspect = Aspect.AspectFill;
            attachedImg.HeightRequest = Device.OnIdiom(150d, 200d);
            attachedImg.WidthRequest = Device.OnIdiom(150d, 200d);
            attachedImg.Transformations.Add(new RoundedTransformation());

            var tap = new TapGestureRecognizer();
            tap.Tapped += OnImagePreviewTapped;
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding
            {
                Path = "."
            });
            tap.NumberOfTapsRequired = 1;
            attachedImg.GestureRecognizers.Add(tap);

            attachedImgSl.Children.Add(attachedImg);
            vrtSl.Children.Add(attachedImgSl);
            StackLayout timeSl = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0, 0, 0, 8)
            };
            timeSl.SetBinding(StackLayout.IsVisibleProperty, new Binding("ShowTimestamp"));
            Label time = new Label();
            time.SetBinding(Label.TextProperty, new Binding("Timestamp"));
            time.FontSize = 14;
            time.HorizontalTextAlignment = TextAlignment.Start;
            timeSl.Children.Add(time);

            vrtSl.Children.Add(timeSl);
            topSl.Children.Add(vrtSl);
            cell.View = topSl;
            return cell;
        }
    }
}
