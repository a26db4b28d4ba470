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
        public event EventHandler LinkSuccess;

        public LinkAccountDialog()
        {
            InitializeComponent();
            ViewModel = new LinkAccountDialogViewModel();
            BindingContext = ViewModel;
            MemberId.TextChanged += (object sender, TextChangedEventArgs e) =>
            {
                LinkButton.IsEnabled = !String.IsNullOrWhiteSpace(MemberId.Text) && !String.IsNullOrWhiteSpace(MemberPassword.Text);
            };
            MemberPassword.TextChanged += (object sender, TextChangedEventArgs e) =>
            {
                LinkButton.IsEnabled = !String.IsNullOrWhiteSpace(MemberId.Text) && !String.IsNullOrWhiteSpace(MemberPassword.Text);
            };
            MemberPassword.Completed += (sender, e) =>
            {
                if (LinkButton.IsEnabled) OnLinkAccount(this, new EventArgs());
            };
        }

        void OnCloseDialogClicked(object sender, EventArgs args)
        {
            IsVisible = false;
            MemberId.Text = MemberPassword.Text = "";
            LinkSuccess = null;
        }

        async void OnLinkAccount(object sender, EventArgs args)
        {
            AnalyticsHelper.Track("LinkAccount");
            var result = await ViewModel.LinkAccount();
            if (result)
            {
                MemberId.Text = MemberPassword.Text = "";
                LinkSuccess?.Invoke(this, new EventArgs());
                LinkSuccess = null;
                IsVisible = false;
            }
        }
    }
}
