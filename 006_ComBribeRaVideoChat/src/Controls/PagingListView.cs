/*
 * A list view that asks for more items when the last item of its source appears. An ItemAppearing
 * handler compares the appearing item with the final entry and runs LoadMoreCommand, unless
 * LimitReached is set to stop paging.
 */
using System.Collections;
using System.Windows.Input;
using Xamarin.Forms;

namespace Com.BribeRa.VideoChat.Controls
{
    public class PagingListView : ListView
    {
        public static readonly BindableProperty LoadMoreCommandProperty =
            BindableProperty.Create("LoadMoreCommand", typeof(ICommand), typeof(PagingListView), null,
                BindingMode.TwoWay, null);

        public static readonly BindableProperty LimitReachedProperty =
          BindableProperty.Create("LimitReached", typeof(bool), typeof(PagingListView), false,
              BindingMode.TwoWay, null);

        public ICommand LoadMoreCommand
        {
            get { return (ICommand)GetValue(LoadMoreCommandProperty); }
            set { SetValue(LoadMoreCommandProperty, value); }
        }

        public bool LimitReached
        {
            get { return (bool)GetValue(LimitReachedProperty); }
            set { SetValue(LimitReachedProperty, value); }
        }

        public PagingListView()
        {
            ItemAppearing += ItemAppearingHandler;
        }

        public PagingListView(ListViewCachingStrategy strategy) : base(strategy)
        {
            ItemAppearing += ItemAppearingHandler;
        }

        void ItemAppearingHandler(object sender, ItemVisibilityEventArgs e)
        {
            if (!LimitReached)
            {
                var list = ItemsSource as IList;
                // Only sources that implement IList are checked; other sources never load more.
                // The == compares object references, so an earlier occurrence of the same last
                // object also triggers a load.
                if ((list != null) && (e.Item == list[list.Count - 1]))
                {
                    // A command whose CanExecute returns false, for example while a load is
                    // running, is skipped for this appearance.
                    if ((LoadMoreCommand != null) && (LoadMoreCommand.CanExecute(null)))
                        LoadMoreCommand.Execute(null);
                }
            }
        }
    }
}
