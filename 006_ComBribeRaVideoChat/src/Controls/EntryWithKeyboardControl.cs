/*
 * A plain Entry subtype; this code adds no behavior to it.
 */
using Com.BribeRa.VideoChat.Util;
using Xamarin.Forms;

namespace Com.BribeRa.VideoChat.Controls
{
    public class EntryWithKeyboardControl : Entry
    {
        public EntryWithKeyboardControl()
        {
        }
    }
}
