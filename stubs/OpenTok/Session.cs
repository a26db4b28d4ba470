// Stand-in for the video SDK behind the app's IOpenTokService: connects to the session the server names, publishes streams and tells of the others' streams, carrying no media. Its medium on this machine: a folder per session under the temp dir (opentok-sessions/<session id>), one empty file per published stream, polled.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace OpenTok
{
    public class Session
    {
        private readonly HashSet<string> published = new HashSet<string>();
        private HashSet<string> seen = new HashSet<string>();
        private Timer poller;

        public Session(string id)
        {
            Id = id;
        }

        /// <summary>The other publishers' stream names, as they come and go.</summary>
        public event EventHandler<string> StreamReceived;

        public event EventHandler<string> StreamDropped;

        public string Id { get; }

        public string Folder => Path.Combine(Path.GetTempPath(), "opentok-sessions", Id);

        /// <summary>Joins the session with the token the server gave; false without a session or token.</summary>
        public bool Connect(string token)
        {
            if (string.IsNullOrWhiteSpace(Id) || string.IsNullOrWhiteSpace(token) || Id.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                return false;
            }
            Directory.CreateDirectory(Folder);
            poller = new Timer(_ => Poll(), null, 0, 200);
            return true;
        }

        public void Publish(string streamName)
        {
            lock (published)
            {
                published.Add(streamName);
                Directory.CreateDirectory(Folder);
                File.WriteAllText(Path.Combine(Folder, streamName), "");
            }
        }

        public void Unpublish(string streamName)
        {
            lock (published)
            {
                published.Remove(streamName);
                File.Delete(Path.Combine(Folder, streamName));
            }
        }

        /// <summary>Stops listening and takes this side's streams out of the session.</summary>
        public void Disconnect()
        {
            poller?.Dispose();
            poller = null;
            lock (published)
            {
                foreach (var streamName in published.ToList())
                {
                    Unpublish(streamName);
                }
                // The last one out takes the session's folder away.
                try
                {
                    Directory.Delete(Folder);
                }
                catch (IOException)
                {
                }
            }
        }

        private void Poll()
        {
            lock (published)
            {
                if (poller == null || !Directory.Exists(Folder))
                {
                    return;
                }
                var now = new HashSet<string>(Directory.GetFiles(Folder).Select(Path.GetFileName).Where(name => !published.Contains(name)));
                foreach (var streamName in now.Except(seen))
                {
                    StreamReceived?.Invoke(this, streamName);
                }
                foreach (var streamName in seen.Except(now))
                {
                    StreamDropped?.Invoke(this, streamName);
                }
                seen = now;
            }
        }
    }
}
