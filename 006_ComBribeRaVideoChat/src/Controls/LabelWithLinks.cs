/*
 * A plain Label subtype with no added behavior in this code.
 */
using Xamarin.Forms;

namespace Com.BribeRa.VideoChat.Controls
{
    public class LabelWithLinks : Label
    {
        public LabelWithLinks()
        {
        }
    }
}
