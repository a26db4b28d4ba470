/*
 * A list view whose PrescrollContent call only forwards to a callback assigned from outside; with
 * none assigned it does nothing.
 */
using System;
using Xamarin.Forms;

namespace Com.BribeRa.VideoChat.Controls
{
    public class ReverseListView : ListView
    {
        public Action PrescrollContentAction;

        public ReverseListView() : base()
        {

        }

        public ReverseListView(ListViewCachingStrategy strategy) : base(strategy)
        {

        }

        public void PrescrollContent()
        {
            PrescrollContentAction?.Invoke();
        }
    }
}
