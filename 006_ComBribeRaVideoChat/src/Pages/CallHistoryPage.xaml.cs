/*
 * Shows the call history, reloading it through the view model each time the page appears and on
 * pull-to-refresh, and lets the user delete one call, delete all calls, or tap an entry to start a
 * direct video chat. The view model is built in the constructor and serves as the binding context.
 * A tap first checks video permission; users who are not associated then see the link-account
 * dialog, and the chat starts only after a successful link.
 */
using System;
using Com.BribeRa.VideoChat.Controls;
using Com.BribeRa.VideoChat.Models;
using Com.BribeRa.VideoChat.Resources;
using Com.BribeRa.VideoChat.ViewModels;
using BribeRa.Mobile.Pages;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace Com.BribeRa.VideoChat.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CallHistoryPage : BaseContentPage
    {
        CallHistoryPageViewModel ViewModel { get; set; }

        public CallHistoryPage() : base(LargeTitleDisplayMode.Never)
        {
            InitializeComponent();

            // View Model
            ViewModel = new CallHistoryPageViewModel();
            // Keeps ListHistory.LimitReached in step with the view model each time it raises
            // LimitReachedSet.
            ViewModel.LimitReachedSet += (sender, e) =>
            {
                ListHistory.LimitReached = ViewModel.LimitReached;
            };

            BindingContext = ViewModel;

            if ("iOS".Equals(Device.RuntimePlatform))
            {
                this.Icon = (FileImageSource)"ic_history_black_24dp";
            }

            setupListRefresh();
            setupToolbarItems();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Not awaited, so the page shows before loading ends; pull-to-refresh passes false
            // instead.
            ViewModel.LoadHistory(true);
        }

        private void setupListRefresh()
        {
            ListHistory.IsRefreshing = false;
            ListHistory.Refreshing += async (sender, e) =>
            {
                await ViewModel.LoadHistory(false);
                // Clears the spinner only once the reload has finished.
                ListHistory.IsRefreshing = false;
            };
        }

        void OnCallDelete(object sender, EventArgs args)
        {
            // The menu item's CommandParameter must hold the row's CallHistory, or this cast
            // throws.
            CallHistory item = (CallHistory)((MenuItem)sender).CommandParameter;

            ViewModel.DeleteCall(item);
        }

        async void OnItemTapped(object sender, ItemTappedEventArgs args)
        {
            Action action = () =>
            {
                // The as-cast yields null for an item that is not a CallHistory, and that null is
                // passed on unchanged.
                CallHistory item = args.Item as CallHistory;
                ViewModel.CreateDirectVideoChat(item);
            };

            if (VideoChatApp.VcUser.Associate)
            {
                await Permissions.PermissionUtil.CheckVideoPermission(() => action.Invoke());
            }
            else
            {
                await Permissions.PermissionUtil.CheckVideoPermission(() =>
                {
                    LinkAccountDialog.IsVisible = true;
                    // The chat starts only when the dialog reports a successful link.
                    LinkAccountDialog.LinkSuccess += (linkSender, e) => action.Invoke();
                });
            }
        }

        void OnItemSelected(object sender, EventArgs args)
        {
            // Clears the selection so no row stays highlighted after a tap.
            ListHistory.SelectedItem = null;
        }

        private void setupToolbarItems()
        {
            // Android shows Delete All as a secondary toolbar item; other platforms get a more
            // icon that opens an action sheet.
            if ("Android".Equals(Device.RuntimePlatform))
            {
                ToolbarItems.Add(new ToolbarItem(AppResources.DeleteAll, "", deleteAll, ToolbarItemOrder.Secondary));
            }
            else
            {
                ToolbarItems.Add(new ToolbarItem("", "ic_more_vert_white_24dp", showIosOverflowMenu, ToolbarItemOrder.Primary));
            }
        }

        private async void showIosOverflowMenu()
        {
            string result = await DisplayActionSheet(null, AppResources.Cancel, AppResources.DeleteAll);
            // DisplayActionSheet returns the chosen button's text, so a match with the DeleteAll
            // text means that option was picked.
            if (Equals(AppResources.DeleteAll, result))
            {
                deleteAll();
            }
        }

        private async void deleteAll()
        {
            // Both entry points reach deletion only through this confirmation.
            bool confirmDelete = await DisplayAlert(AppResources.DeleteAllTitle, AppResources.DeleteAllText, AppResources.Yes, AppResources.No);
            if (confirmDelete)
            {
                ViewModel.DeleteAllCalls();
            }
        }
    }
}
