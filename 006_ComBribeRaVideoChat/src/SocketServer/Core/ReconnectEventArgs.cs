/*
 * Carries the reconnect attempt number reported by the socket to reconnect handlers.
 */
using System;
namespace Com.BribeRa.VideoChat.SocketServer.Core
{
    public class ReconnectEventArgs : EventArgs
    {
        public int Attempt { get; set; }

        public ReconnectEventArgs(int attempt)
        {
            Attempt = attempt;
        }
    }
}
