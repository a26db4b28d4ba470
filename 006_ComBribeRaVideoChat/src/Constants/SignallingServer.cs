/*
 * Endpoint, on-demand endpoint, domain name and domain key for the signalling connection. Url and
 * WebsyncOnDemandUrl hold the same value.
 */
namespace Com.BribeRa.VideoChat.Constants
{
  public static class SignallingServer
  {
    public const string Url = "https://v4.websync.fm/websync.ashx";

    public const string WebsyncOnDemandUrl = "https://v4.websync.fm/websync.ashx";

    public const string DomainName = "chat.example";

    public const string DomainKey = "<websync-domain-key>";
  }
}
