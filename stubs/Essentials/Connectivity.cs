// Stand-in for Xamarin.Essentials.Connectivity: Internet while any network interface of this machine, loopback included, is up.
using System.Linq;
using System.Net.NetworkInformation;

namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        None,
        Internet
    }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess => NetworkInterface.GetAllNetworkInterfaces().Any(n => n.OperationalStatus == OperationalStatus.Up) ? NetworkAccess.Internet : NetworkAccess.None;
    }
}
