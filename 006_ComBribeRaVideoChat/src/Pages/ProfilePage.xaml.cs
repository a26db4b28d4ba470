/*
 * Lets the user edit their profile: the constructor binds a new ProfilePageViewModel, then hooks
 * every entry's text changes to rebuild the toolbar. A Save item appears only while the view model
 * reports changes and the username is non-blank. Saving or cropping and uploading a new profile
 * image goes through the view model and then raises ProfileUpdated.
 */
using Com.BribeRa.VideoChat.Analytics;
using Com.BribeRa.VideoChat.Resources;
using Com.BribeRa.VideoChat.ViewModels;
using DLToolkit.Forms.Controls;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Com.BribeRa.VideoChat.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfilePage : global::BribeRa.Mobile.Pages.BaseContentPage
    {
        public event EventHandler ProfileUpdated;
        ProfilePageViewModel ViewModel;
        public ProfilePage() : base(Xamarin.Forms.PlatformConfiguration.iOSSpecific.LargeTitleDisplayMode.Never)
        {
            InitializeComponent();
            AnalyticsHelper.SetScreenName(GetType().Name, GetType()?.ToString() + ".cs");
            AnalyticsHelper.JustLog("ProfilePageInitializing", null);
            // ViewModel must be assigned before the handlers are hooked, because setupToolbarItems
            // reads it on each text change.
            ViewModel = new ProfilePageViewModel();
            BindingContext = ViewModel;
            setupEntryFields();
            AnalyticsHelper.JustLog("ProfilePageInitialized", null);
        }

        void setupEntryFields()
        {
            // Each of the nine entries rebuilds the toolbar on every keystroke, so Save appears or
            // vanishes while the user types.
            Name.TextChanged += (sender, e) => setupToolbarItems();
            Username.TextChanged += (sender, e) => setupToolbarItems();
            Phone.TextChanged += (sender, e) => setupToolbarItems();
            Website.TextChanged += (sender, e) => setupToolbarItems();
            Company.TextChanged += (sender, e) => setupToolbarItems();
            Role.TextChanged += (sender, e) => setupToolbarItems();
            Facebook.TextChanged += (sender, e) => setupToolbarItems();
            Twitter.TextChanged += (sender, e) => setupToolbarItems();
            LinkedIn.TextChanged += (sender, e) => setupToolbarItems();
        }
        bool validate()
        {
            // Username is the only required field; null, empty or whitespace-only text fails
            // validation.
            return !string.IsNullOrWhiteSpace(Username.Text);
        }

        void setupToolbarItems()
        {
            // Clearing first keeps at most one Save item; each rebuild either re-adds it or leaves
            // the toolbar empty.
            ToolbarItems.Clear();
            if (ViewModel.IsDirty && validate())
                ToolbarItems.Add(new ToolbarItem(AppResources.Save, "ic_save_white_24dp", UpdateProfile, ToolbarItemOrder.Primary, 0));
        }

        void OnProfileImageTapped(object sender, EventArgs args)
        {
            // Taps are ignored while an upload is in progress, so a second crop page is not
            // opened.
            if (ViewModel.ImageUploading)
                return;

            var imageCropPage = new ImageCropPage();
            // Subscribed before pushing, so the cropped path is uploaded as soon as the crop page
            // reports it.
            imageCropPage.CroppedImagePath += async (sender2, e) =>
            {
                await ViewModel.UploadFile(e.Path);
                ProfileUpdated?.Invoke(this, null);
            };
            Navigation.PushAsync(imageCropPage);

        }

        async void UpdateProfile()
        {
            if (await ViewModel.UpdateProfile())
            {
                // The toolbar refresh and the event both run only when ProfileUpdated has a
                // subscriber.
                if (ProfileUpdated != null)
                {
                    setupToolbarItems();
                    ProfileUpdated(this, null);
                }
            }
        }

        void OnChangePasswordClicked(object sender, EventArgs args)
        {
            var passwordPage = new ChangePasswordPage();
            Navigation.PushAsync(passwordPage);
        }
    }
}
