/*
 * Carries the untyped error object from a socket error callback to handlers.
 */
using System;
namespace Com.BribeRa.VideoChat.SocketServer.Core
{
    public class ServerErrorEventArgs : EventArgs
    {
        public Object Error { get; set; }

        public ServerErrorEventArgs(Object error)
        {
            Error = error;
        }
    }
}
