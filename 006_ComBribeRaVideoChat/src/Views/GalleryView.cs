/*
 * Builds a gallery panel whose binding context is its own GalleryViewModel. The panel has a header
 * with a Done button, a list of image attachments, an empty-state icon and a loading spinner, and
 * the view model's flags drive which of these show. A black full-size preview shares the same grid
 * cell and is opened by tapping a row and closed by tapping the preview. ShowGallery resets the
 * view model, shows the view and then loads. Closing hides any open preview, hides the view,
 * resets again and raises GalleryClosed.
 */
using System;
using Com.BribeRa.VideoChat.Controls;
using Com.BribeRa.VideoChat.Models;
using Com.BribeRa.VideoChat.Resources;
using Com.BribeRa.VideoChat.TemplateSelector;
using Xamarin.Forms;

namespace Com.BribeRa.VideoChat.Views
{
    /// <summary>
    /// Shows the pictures sent in a chat room over the chat page; a tapped picture opens full
    /// size, and Done closes the gallery.
    /// </summary>
    public class GalleryView : ContentView
    {
        public event EventHandler ShowingFullPreview;
        public event EventHandler HidingFullPreview;
        public event EventHandler GalleryClosed;

        /// <summary>
        /// Stored only in the view model; nothing here reloads the list when it changes.
        /// </summary>
        public string ChatRoomId
        {
            get => ViewModel.ChatRoomId;
            set => ViewModel.ChatRoomId = value;
        }

        /// <summary>
        /// The field initializer creates it before the constructor body, which makes it the binding
        /// context.
        /// </summary>
        private readonly GalleryViewModel ViewModel = new GalleryViewModel();
        private readonly StackLayout FullPreview;
        private readonly Image FullImage;

        public GalleryView()
        {
            BindingContext = ViewModel;
            BackgroundColor = Color.White;

            var title = new Label
            {
                Text = AppResources.ViewGallery,
                FontAttributes = FontAttributes.Bold,
                FontSize = 18,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            var done = new Button { Text = AppResources.Done, BackgroundColor = Color.Transparent };
            done.Clicked += (sender, e) => closeGallery();
            var header = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(16, 8) };
            header.Children.Add(title);
            header.Children.Add(done);

            var list = new ListView
            {
                HasUnevenRows = true,
                VerticalOptions = LayoutOptions.FillAndExpand,
                ItemTemplate = new GalleryTemplateSelector { ImageAttachment = new DataTemplate(createImageCell) }
            };
            // The list binds its items and its visibility to the view model. The empty icon and
            // the spinner bind their visibility to other flags, so the view model decides which of
            // the three is shown.
            list.SetBinding(ItemsView<Cell>.ItemsSourceProperty, nameof(GalleryViewModel.Attachments));
            list.SetBinding(IsVisibleProperty, nameof(GalleryViewModel.NotEmptyList));
            list.ItemTapped += (sender, e) =>
            {
                // Clearing the selection keeps the tapped row from staying highlighted under the
                // preview.
                list.SelectedItem = null;
                // The cast expects every item in Attachments to be a MessageAttachment.
                showFullPreview((MessageAttachment)e.Item);
            };

            var empty = new ThemeImage { Source = "ic_photo_black_36dp", VerticalOptions = LayoutOptions.CenterAndExpand };
            empty.SetBinding(IsVisibleProperty, nameof(GalleryViewModel.EmptyList));

            var loading = new ActivityIndicator { IsRunning = true, VerticalOptions = LayoutOptions.CenterAndExpand };
            loading.SetBinding(IsVisibleProperty, nameof(GalleryViewModel.IsLoading));

            var gallery = new StackLayout { Spacing = 0 };
            gallery.Children.Add(header);
            gallery.Children.Add(list);
            gallery.Children.Add(empty);
            gallery.Children.Add(loading);

            FullImage = new Image { Aspect = Aspect.AspectFit, VerticalOptions = LayoutOptions.FillAndExpand };
            FullPreview = new StackLayout { BackgroundColor = Color.Black, Padding = new Thickness(8), IsVisible = false };
            FullPreview.Children.Add(FullImage);
            var tap = new TapGestureRecognizer();
            tap.Tapped += (sender, e) => hideFullPreview();
            FullPreview.GestureRecognizers.Add(tap);

            // Both layers sit in the one grid cell; FullPreview is added last, so it draws over
            // the gallery when visible.
            var grid = new Grid();
            grid.Children.Add(gallery);
            grid.Children.Add(FullPreview);
            Content = grid;
        }

        /// <summary>
        /// Being async void, it returns to the caller at the first await, and the list fills in
        /// later as the view model changes.
        /// </summary>
        public async void ShowGallery()
        {
            // Reset runs before the view is shown and before the load starts.
            ViewModel.Reset();
            IsVisible = true;
            await ViewModel.LoadAttachments();
        }

        private void closeGallery()
        {
            // If a preview is open, HidingFullPreview is raised before GalleryClosed, so listeners
            // always see the two events in that order.
            hideFullPreview();
            IsVisible = false;
            ViewModel.Reset();
            GalleryClosed?.Invoke(this, EventArgs.Empty);
        }

        private void showFullPreview(MessageAttachment attachment)
        {
            FullImage.Source = attachment.Url;
            FullPreview.IsVisible = true;
            ShowingFullPreview?.Invoke(this, EventArgs.Empty);
        }

        private void hideFullPreview()
        {
            // The guard raises HidingFullPreview only when a preview was open, which lets
            // closeGallery call this unconditionally.
            if (FullPreview.IsVisible)
            {
                FullPreview.IsVisible = false;
                // Clearing the source drops the old picture, so it does not linger in the hidden
                // image.
                FullImage.Source = null;
                HidingFullPreview?.Invoke(this, EventArgs.Empty);
            }
        }

        private Cell createImageCell()
        {
            // Each row shows an 80 by 80 thumbnail cropped with AspectFill, beside the attachment
            // name truncated at its tail.
            var image = new Image { Aspect = Aspect.AspectFill, WidthRequest = 80, HeightRequest = 80 };
            image.SetBinding(Image.SourceProperty, nameof(MessageAttachment.Url));
            var name = new Label { VerticalTextAlignment = TextAlignment.Center, LineBreakMode = LineBreakMode.TailTruncation };
            name.SetBinding(Label.TextProperty, nameof(MessageAttachment.Name));
            var row = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(16, 4), Spacing = 16 };
            row.Children.Add(image);
            row.Children.Add(name);
            return new ViewCell { View = row };
        }
    }
}
