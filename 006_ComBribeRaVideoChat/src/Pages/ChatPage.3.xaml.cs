using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading.Forms;
using BribeRa.Mobile.Pages;
using Com.BribeRa.VideoChat.Views;
using Com.BribeRa.VideoChat.Controls;
using Com.BribeRa.VideoChat.Effects;
using Com.BribeRa.VideoChat.Extensions;
using Com.BribeRa.VideoChat.ValueConverters;
using Com.BribeRa.VideoChat.TemplateSelector;

namespace Com.BribeRa.VideoChat.Pages
{
    public partial class ChatPage : ViewDidLoadAwarePage
    {
        private RowDefinition EntryRow;
        private ReverseListView ListMessages;
        private StackLayout GridEntry;
        private EntryWithKeyboardControl EntryMessage;
        private ThemeImage ImageSend;
        private Xamarin.Forms.ActivityIndicator SendIndicator;
        private StackLayout PictureIcons;
        private ThemeImage CameraImage;
        private ThemeImage PhotoImage;
        private StackLayout ImagePreviews;
        private StackLayout FullSizePreview;
        private CachedImage FullSizeImage;
        private LinkAccountDialog LinkAccountDialog;
        private GalleryView Gallery;
        private ActivityIndicatorOverlay ActivityIndicator;

        private void InitializeComponent()
        {
            this.Resources = new ResourceDictionary();
            this.Resources.Add("MessageColor", new ChatMessageBackgroundColor());
            this.Resources.Add("MessagePadding", new ChatMessagePadding());
            this.Resources.Add("messageNotMeWithImage", new DataTemplate(CreateMessageNotMeWithImageCell));
            this.Resources.Add("messageNotMeWithText", new DataTemplate(CreateMessageNotMeWithTextCell));
            this.Resources.Add("messageIsMeWithImage", new DataTemplate(CreateMessageIsMeWithImageCell));
            this.Resources.Add("messageIsMeWithText", new DataTemplate(CreateMessageIsMeWithTextCell));

            // Setup our datatemplates
            ChatDataTemplateSelector SelectorTemplate = new ChatDataTemplateSelector();
            SelectorTemplate.MessageIsMeWithImageTemplate = (DataTemplate)this.Resources["messageIsMeWithImage"];
            SelectorTemplate.MessageIsMeWithTextTemplate = (DataTemplate)this.Resources["messageIsMeWithText"];
            SelectorTemplate.MessageNotMeWithImageTemplate = (DataTemplate)this.Resources["messageNotMeWithImage"];
            SelectorTemplate.MessageNotMeWithTextTemplate = (DataTemplate)this.Resources["messageNotMeWithText"];
            this.Resources.Add("chatDataTemplateSelector", SelectorTemplate);

            // background color of current page
            this.BackgroundColor = Color.FromHex("#F4F5F7");

            // set orientation
            var TitleViewLayout = new StackLayout();
            TitleViewLayout.Orientation = StackOrientation.Horizontal;
            TitleViewLayout.VerticalOptions = LayoutOptions.Center;
            TitleViewLayout.HorizontalOptions = LayoutOptions.Start;
            TitleViewLayout.Spacing = 8;

            // Profile picture and initials
            var TitleViewProfilePicture = new ProfileImage();
            TitleViewProfilePicture.Radius = 25;
            TitleViewProfilePicture.SetBinding(ProfileImage.ProfilePictureProperty, new Binding("PageTitleProfile"));
            TitleViewProfilePicture.SetBinding(ProfileImage.InitialsTextProperty, new Binding("PageTitleInitials"));
            TitleViewLayout.Children.Add(TitleViewProfilePicture);

            // title bar which displays the users profile name
            var label = new Label() { FontSize = (Device.RuntimePlatform == Device.iOS) ? 16 : 18 };
            label.SetBinding(Label.TextProperty, new Binding("PageTitle"));
            label.FontAttributes = FontAttributes.Bold;
            label.SetBinding(Label.TextColorProperty, new Binding("PageTitleColor"));
            label.VerticalTextAlignment = TextAlignment.Center;
            label.HorizontalOptions = LayoutOptions.Start;
            TitleViewLayout.Children.Add(label);
            NavigationPage.SetTitleView(this, TitleViewLayout);

            var GridMain = new Grid();
            GridMain.Padding = new Thickness(0);

            var GridContent = new Grid();
            GridContent.HorizontalOptions = LayoutOptions.FillAndExpand;
            GridContent.VerticalOptions = LayoutOptions.FillAndExpand;
            GridContent.Padding = new Thickness(0,0,0,0);            
            GridContent.RowSpacing = 0;

            GridContent.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            EntryRow = new RowDefinition();
            EntryRow.Height = (Device.RuntimePlatform == Device.iOS) ? new GridLength(45) : new GridLength(55);
            GridContent.RowDefinitions.Add(EntryRow);

            ListMessages = new ReverseListView(ListViewCachingStrategy.RetainElement);
            ListMessages.VerticalOptions = LayoutOptions.FillAndExpand;
            ListMessages.SetBinding(ItemsView<Cell>.ItemsSourceProperty, new Binding("Messages"));
            ListMessages.ItemSelected += OnMessageSelected;
            ListMessages.HasUnevenRows = true;
            ListMessages.SeparatorVisibility = SeparatorVisibility.None;
            ListMessages.BackgroundColor = Color.Transparent;
            ListMessages.ItemTemplate =(DataTemplate)Resources["chatDataTemplateSelector"];
            Grid.SetRow(ListMessages, 0);
            GridContent.Children.Add(ListMessages);
            
            GridEntry = new StackLayout();
            GridEntry.Orientation = StackOrientation.Vertical;
            GridEntry.HorizontalOptions = LayoutOptions.FillAndExpand;
            GridEntry.VerticalOptions = LayoutOptions.EndAndExpand;
            GridEntry.BackgroundColor = Color.White;
            GridEntry.Padding = new Thickness(8, 12, 8, 8);
            Grid.SetRow(GridEntry, 1);

            var AttachButtonContainer = new StackLayout();
            AttachButtonContainer.Orientation = StackOrientation.Horizontal;
            AttachButtonContainer.HorizontalOptions = LayoutOptions.FillAndExpand;
            AttachButtonContainer.VerticalOptions = LayoutOptions.StartAndExpand;

            var ImageAttach = new ThemeImage();
            ImageAttach.Source = "ic_attach_file_black_24dp";         
            var GestureAttach = new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1
            };
            GestureAttach.Tapped+=OnAttachmentTapped;
            ImageAttach.GestureRecognizers.Add(GestureAttach);
            AttachButtonContainer.Children.Add(ImageAttach);

            EntryMessage = new EntryWithKeyboardControl();
            EntryMessage.HorizontalOptions = LayoutOptions.FillAndExpand;

            //placeholder text for chat entry field
            const string message = "ChatPlaceholder";
            EntryMessage.Placeholder = (string)((IMarkupExtension)new TranslateExtension { Text = message }).ProvideValue(null);
            EntryMessage.Effects.Add(new EntryStyleEffect());
            AttachButtonContainer.Children.Add(EntryMessage);

            ImageSend = new ThemeImage();
            ImageSend.Source = "ic_send_black_24dp";
            ImageSend.Opacity = 0.2;
            ImageSend.HorizontalOptions = LayoutOptions.End;
            var GestureSend = new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1
            };
            GestureSend.Tapped += OnSendTapped;
            ImageSend.GestureRecognizers.Add(GestureSend);
            AttachButtonContainer.Children.Add(ImageSend);

            SendIndicator = new Xamarin.Forms.ActivityIndicator();
            SendIndicator.HorizontalOptions = LayoutOptions.End;
            SendIndicator.Color = (Color)Application.Current .Resources["PrimaryColor"];
            SendIndicator.IsRunning = true;
            SendIndicator.IsVisible = false;
            AttachButtonContainer.Children.Add(SendIndicator);

            GridEntry.Children.Add(AttachButtonContainer);

            PictureIcons = new StackLayout();
            PictureIcons.Orientation = StackOrientation.Horizontal;
            PictureIcons.Spacing = 0;
            PictureIcons.Padding = new Thickness(0);
            PictureIcons.HorizontalOptions = LayoutOptions.Start;
            PictureIcons.VerticalOptions = LayoutOptions.StartAndExpand;
            PictureIcons.IsVisible = false;

            var CameraImageContainer = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(0),
                Spacing = 16
            };

            CameraImage = new ThemeImage()
            {
                Source = "ic_photo_camera_black_36dp",
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(CameraImage, 0);

            var gestureOpenCamera = new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1
            };
            gestureOpenCamera.Tapped += OnTakePhotoTapped;
            CameraImage.GestureRecognizers.Add(gestureOpenCamera);
            CameraImageContainer.Children.Add(CameraImage);

            PhotoImage = new ThemeImage()
            {
                Source= "ic_photo_black_36dp",
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(PhotoImage, 1);
            var gestureiInsertPhoto = new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1
            };
            gestureiInsertPhoto.Tapped += OnInsertPhotoTapped;
            PhotoImage.GestureRecognizers.Add (gestureiInsertPhoto);
            CameraImageContainer.Children.Add(PhotoImage);

            PictureIcons.Children.Add(CameraImageContainer);

            var ScrollViewImages = new ScrollView();
            ScrollViewImages.Orientation = ScrollOrientation.Horizontal;            
            ScrollViewImages.HorizontalOptions = LayoutOptions.StartAndExpand;
            ScrollViewImages.VerticalOptions = LayoutOptions.FillAndExpand;
            ImagePreviews = new StackLayout();
            ImagePreviews.VerticalOptions = LayoutOptions.FillAndExpand;
            ImagePreviews.Orientation = StackOrientation.Horizontal;
            ImagePreviews.Padding = new Thickness(8);
            ImagePreviews.Spacing = 8;
            ScrollViewImages.Content = ImagePreviews;
            PictureIcons.Children.Add(ScrollViewImages);

            GridEntry.Children.Add(PictureIcons);
            GridContent.Children.Add(GridEntry);

            //divider line
            var boxView = new BoxView();
            boxView.HorizontalOptions = LayoutOptions.FillAndExpand;
            boxView.VerticalOptions = LayoutOptions.Start;
            boxView.HeightRequest = 1;
            boxView.Color = new Color (0, 0, 0, 1);
            boxView.Opacity = 0.1;
            Grid.SetRow(boxView, 1);
            GridContent.Children.Add(boxView);
            GridMain.Children.Add(GridContent);

            FullSizePreview = new StackLayout();
            FullSizePreview.BackgroundColor = Color.Black;
            FullSizePreview.HorizontalOptions = LayoutOptions.FillAndExpand;
            FullSizePreview.VerticalOptions = LayoutOptions.FillAndExpand;
            FullSizePreview.Padding = new Thickness(8);
            FullSizePreview.IsVisible = false;
            FullSizePreview.Opacity = 0;

            var GestureFullSize = new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1
            };
            GestureFullSize.Tapped += OnFullSizePreviewTapped;
            FullSizePreview.GestureRecognizers.Add(GestureFullSize);

            FullSizeImage = new CachedImage();
            FullSizeImage.DownsampleToViewSize = true;
            FullSizeImage.BitmapOptimizations = false;
            FullSizeImage.HorizontalOptions = LayoutOptions.FillAndExpand;
            FullSizeImage.VerticalOptions = LayoutOptions.FillAndExpand;
            FullSizeImage.Aspect = Aspect.AspectFit;

            FullSizePreview.Children.Add(FullSizeImage);
            GridMain.Children.Add(FullSizePreview);

            LinkAccountDialog = new LinkAccountDialog();
            LinkAccountDialog.IsVisible = false;
            GridMain.Children.Add(LinkAccountDialog);

            Gallery = new GalleryView();
            Gallery.IsVisible = false;
            GridMain.Children.Add(Gallery);

            ActivityIndicator = new ActivityIndicatorOverlay();
            ActivityIndicator.StyleId = "ActivityIndicator";
            ActivityIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLoading"));
            GridMain.Children.Add(ActivityIndicator);

            this.Content = GridMain;
        }
    }
}
