/*
 * Compile-time host with port, user name and password for the media relay server.
 */
namespace Com.BribeRa.VideoChat.Constants
{
  public static class RelayServer
  {

    public const string Address = "turn.relay.example:3478";

    public const string Username = "relayuser";

    public const string Password = "<relay-password>";
  }
}
