/*
 * An entry that, on iOS, shrinks its font size so the text fits the field's width.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace Com.BribeRa.VideoChat.Controls
{
    public class EntryWithFontAdjust : Xamarin.Forms.Entry
    {
        public EntryWithFontAdjust()
        {
            this.On<iOS>().SetAdjustsFontSizeToFitWidth(true);
        }
    }
}
