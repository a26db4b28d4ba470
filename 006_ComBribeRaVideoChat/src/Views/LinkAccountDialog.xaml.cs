/*
 * Shows a popup where a member ID and password are entered to link an account. The link button is
 * enabled only while both fields hold non-blank text. A successful link clears the fields, calls
 * the registered listener once, then hides the view; closing does the same without calling it.
 */
using System;
using Com.BribeRa.VideoChat.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Com.BribeRa.VideoChat.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LinkAccountDialog: ContentView
    {
        LinkAccountDialogViewModel ViewModel;
        EventHandler linkSuccess;

        /// <summary>
        /// What waits for the link: one action, so a later one takes the place of an earlier one.
        /// </summary>
        public event EventHandler LinkSuccess
        {
            add { linkSuccess = value; }
            remove { linkSuccess -= value; }
        }

        public LinkAccountDialog()
        {
            InitializeComponent();
            ViewModel = new LinkAccountDialogViewModel();
            BindingContext = ViewModel;
            MemberId.TextChanged += (object sender, TextChangedEventArgs e) =>
            {
                // Both fields are checked on each change, so typing in either one updates the
                // button.
                LinkButton.IsEnabled = !String.IsNullOrWhiteSpace(MemberId.Text) && !String.IsNullOrWhiteSpace(MemberPassword.Text);
            };
            MemberPassword.TextChanged += (object sender, TextChangedEventArgs e) =>
            {
                LinkButton.IsEnabled = !String.IsNullOrWhiteSpace(MemberId.Text) && !String.IsNullOrWhiteSpace(MemberPassword.Text);
            };
            MemberPassword.Completed += (sender, e) =>
            {
                // Pressing return in the password field links only when both fields are filled.
                if (LinkButton.IsEnabled) OnLinkAccount(this, new EventArgs());
            };
        }

        void OnCloseDialogClicked(object sender, EventArgs args)
        {
            IsVisible = false;
            MemberId.Text = MemberPassword.Text = "";
            linkSuccess = null;
        }

        async void OnLinkAccount(object sender, EventArgs args)
        {
            AnalyticsHelper.Track("LinkAccount");
            // On a false result the dialog stays open with its entries kept.
            var result = await ViewModel.LinkAccount();
            if (result)
            {
                MemberId.Text = MemberPassword.Text = "";
                linkSuccess?.Invoke(this, new EventArgs());
                // Clearing after the call means a listener runs at most once per subscription.
                linkSuccess = null;
                IsVisible = false;
            }
        }
    }
}
