/*
 * Lets shared Xamarin.Forms code attach the platform effect registered under the id
 * "BribeRa.EntryStyleEffect".
 */
using Xamarin.Forms;

namespace Com.BribeRa.VideoChat.Effects
{
    public class EntryStyleEffect : RoutingEffect
    {
        public EntryStyleEffect() : base("BribeRa.EntryStyleEffect")
        { }
    }
}
