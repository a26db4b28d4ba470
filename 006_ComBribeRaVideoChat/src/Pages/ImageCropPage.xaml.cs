/*
 * Lets the user pick or take a photo, crop and rotate it in a crop view, and save the result as a
 * JPEG next to the source file. On the first appearance an action sheet offers the gallery or the
 * camera. Cancelling the sheet closes the page, while backing out of the picker or camera offers
 * the sheet again. Once an image loads, the covering overlay fades out. Saving writes the cropped
 * file, passes its path to the event's subscribers, deletes the source file and closes the page.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Com.BribeRa.VideoChat.Analytics;
using Com.BribeRa.VideoChat.Helpers;
using Com.BribeRa.VideoChat.Resources;
using Plugin.Media;
using Plugin.Media.Abstractions;
using BribeRa.Mobile.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Com.BribeRa.VideoChat.Pages
{
    public class CroppedImageEventArgs : EventArgs
    {
        public string Path { get; set; }
    }

    [XamlCompilation( XamlCompilationOptions.Compile )]
    public partial class ImageCropPage : BaseContentPage
    {
        /// <summary>
        /// Raised once per successful save with the new file's path; with no subscriber, the save
        /// button does nothing, not even closing the page.
        /// </summary>
        public event EventHandler<CroppedImageEventArgs> CroppedImagePath;

        /// <summary>
        /// Path of the photo loaded into the crop view; saving builds the output name from it and
        /// deletes this file afterwards.
        /// </summary>
        string Path;
        /// <summary>
        /// Set after the first appearance so the photo source sheet is offered only once.
        /// </summary>
        bool init = false;

        public ImageCropPage() : base( Xamarin.Forms.PlatformConfiguration.iOSSpecific.LargeTitleDisplayMode.Never )
        {
            InitializeComponent();

            AnalyticsHelper.SetScreenName(GetType().Name, GetType()?.ToString() + ".cs");
            AnalyticsHelper.JustLog("ImageCropPageInitializing");
            initCropView();
            AnalyticsHelper.JustLog("ImageCropPageInitialized");
           
            CropView.FrameView =
                    new FFImageLoading.Forms.CachedImage()
                    {
                        Source = "crop_preview_overlay.png",
                        BitmapOptimizations = true
                    };
        }

        private void initCropView()
        {
            CropView.ZoomSpeed = 4;
            CropView.PanSpeed = 2;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (!init)
            {
                showImageOptions();
                init = true;
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        private async Task showImageOptions()
        {
            // Cancel, dismissing the sheet or any other choice reaches the last branch and closes
            // the page.
            string action = await DisplayActionSheet(null, AppResources.Cancel, null, AppResources.ChooseProfilePicture, AppResources.TakeProfilePicture);

            if (string.Equals(AppResources.ChooseProfilePicture, action))
                await ChooseImage();
            else if (string.Equals(AppResources.TakeProfilePicture, action))
                await TakeImage();
            else
                await Navigation.PopAsync();
        }
        
        private async Task ChooseImage()
        {
            IMedia media = CrossMedia.Current;

            if (await media.Initialize() && media.IsPickPhotoSupported)
            {
                MediaFile source = await media.PickPhotoAsync();

                // A null result means the user backed out of the picker, so the source choice is
                // offered again.
                if (source != null)
                {
                    Path = source.Path;
                    Title = AppResources.CropImageTitle;
                    CropView.Source = Path;
                    await removePageHider();
                }
                else
                    await showImageOptions();
            }
        }

        private async Task TakeImage()
        {
            IMedia media = CrossMedia.Current;

            if (await media.Initialize() && media.IsTakePhotoSupported)
            {
                // Camera output is stored at medium size with JPEG quality 92, and it is saved to
                // the album only when the user setting allows it.
                MediaFile source = await media.TakePhotoAsync(new StoreCameraMediaOptions
                {
                    AllowCropping = true,
                    SaveToAlbum = Settings.SavePicturesToCameraRoll,
                    Directory = "BribeRa",
                    PhotoSize = PhotoSize.Medium,
                    CompressionQuality = 92
                });

                if (source != null)
                {
                    Path = source.Path;
                    Title = AppResources.CropImageTitle;
                    CropView.Source = source.Path;
                    await removePageHider();
                }
                else
                    await showImageOptions();
            }
        }

        private async Task removePageHider()
        {
            // The overlay fades out over 250 ms and is then hidden so it no longer takes part in
            // layout.
            await PageHider.FadeTo(0, 250);
            PageHider.IsVisible = false;
        }

        public async void OnSaveButtonClicked(object sender, EventArgs args)
        {
            if (CroppedImagePath != null)
            {
                string newPath;
                
                try
                {
                    using Stream stream = await CropView.GetImageAsJpegAsync(90, 512, 512);
                    // For example, a source /photos/img.jpg yields /photos/img_cropped.jpg in the
                    // same folder.
                    newPath = buildNewPath(Path);

                    using (MemoryStream Ms = new MemoryStream())
                    {
                        // The whole rendered stream is buffered in memory before the target file
                        // is created or overwritten.
                        stream.CopyTo(Ms);

                        using (FileStream file = new FileStream(newPath, FileMode.Create))
                            Ms.WriteTo(file);
                    }
                    // Subscribers get the new path before the source file is deleted. If any step
                    // here fails, including a handler, the failure is reported and shown as an
                    // error.
                    CroppedImagePath(this, new CroppedImageEventArgs { Path = newPath });

                    //Delete the old path after caching the file
                    File.Delete(Path);
                }
                catch (Exception e)
                {
                    AnalyticsHelper.Report("CropImageFail", e);
                    VideoChatApp.Error(AppResources.CropImageTitle);
                }

                // The page closes whether the save succeeded or failed.
                await Navigation.PopAsync();
            }
        }

        private string buildNewPath(string path)
        {
            string directory = System.IO.Path.GetDirectoryName(Path);
            string fileName = System.IO.Path.GetFileNameWithoutExtension(Path);
            string ext = System.IO.Path.GetExtension(Path);
            string newPath = System.IO.Path.Combine(directory, fileName + "_cropped" + ext);

            AnalyticsHelper.Track("ProfileImageCrop", new Dictionary<string, string>()
            {
                {"OldPath", path },
                {"NewPath", newPath }
            });

            return newPath;
        }

        public void OnRotateButtonClicked(object sender, EventArgs args)
        {
            // Rotation steps by 90 degrees and wraps around: 0, 90, 180, 270, and then 270 + 90 =
            // 360 resets to 0.
            int rotation = CropView.ImageRotation + 90;

            if (rotation >= 360)
                rotation = 0;

            CropView.ImageRotation = rotation;
        }
    }
}
