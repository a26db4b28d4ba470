/*
 * Shows a page titled by the caller that loads a given web address into its web view, and logs the
 * screen to analytics when built.
 */
using Com.BribeRa.VideoChat.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Com.BribeRa.VideoChat.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrivacyPolicyPage : ContentPage
    {
        public PrivacyPolicyPage(string title, string url)
        {
            // This must run first, because it creates Webview from the XAML before the Source line
            // uses it.
            InitializeComponent();

            // The second argument is the full type name plus ".cs", giving
            // "Com.BribeRa.VideoChat.Pages.PrivacyPolicyPage.cs".
            AnalyticsHelper.SetScreenName(GetType().Name, GetType() + ".cs");
            AnalyticsHelper.Track("PrivacyPolicyPage");

            Title = title;

            // Xamarin.Forms turns the string into a web view source on assignment.
            Webview.Source = url;
        }
    }
}
