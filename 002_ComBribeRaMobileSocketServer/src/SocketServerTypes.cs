/*
 * Shared message and event types of the socket server client. AbstractSocketMessage carries the
 * common JSON fields and builds outgoing objects: ToJObject writes the common fields, then lets
 * each subclass add its own through AppendToJObject. ToModel reads any message type back from JSON
 * text by the JsonProperty names. EventQueue is a locked FIFO of objects that raises events when
 * it changes between empty and non-empty, and the EventArgs classes carry the payloads of the
 * handler delegates.
 */
namespace Com.BribeRa.Mobile.SocketServer
{
    using System;
    using System.Collections.Generic;
    using Com.BribeRa.Mobile.SocketServer;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public static class EmitType
    {
        public const string Send = "send";

        public const string Receive = "receive";
    }

    public delegate void OnQueueMadeEmptyDelegate();

    public delegate void OnQueueMadeNotEmptyDelegate();

    public delegate void ServerHandler();

    public delegate void ServerReconnectingHandler(object sender, ReconnectEventArgs args);

    public delegate void ServerReconnectedHandler(object sender, ReconnectEventArgs args);

    public delegate void ServerErrorHandler(object sender, ServerErrorEventArgs args);

    public delegate void EventReceivedHandler(object sender, EventReceivedEventArgs args);

    public abstract class AbstractSocketMessage
    {
        /// <summary>
        /// Filled from incoming JSON; ToJObject never writes it back, and IsError only tests it for
        /// null.
        /// </summary>
        [JsonProperty("error")]
        public Error Error { get; set; }
        [JsonProperty("token")]
        public string Token { get; set; }
        [JsonProperty("application")]
        public string Application { get; set; }
        [JsonProperty("event")]
        public string EventType { get; set; }
        [JsonProperty("device")]
        public DeviceDetails DeviceDetails { get; set; }

        public bool IsError
        {
            get
            {
                return Error != null;
            }
        }

        public JObject ToJObject()
        {
            JObject obj = new JObject();
            // Token, application and event are always added, even when null; device is added only
            // when set.
            obj.Add("token", Token);
            obj.Add("application", Application);
            obj.Add("event", EventType);

            if (DeviceDetails != null)
            {
                obj.Add("device", DeviceDetails.ToJObject());
            }

            // Subclass fields come after the common ones; JObject.Add throws if a subclass adds a
            // key that is already present, such as token.
            AppendToJObject(obj);
            return obj;
        }

        public abstract void AppendToJObject(JObject obj);

        /// <summary>
        /// Static and generic, so any message type can be built from received JSON by matching keys
        /// to the JsonProperty names.
        /// </summary>
        public static T ToModel<T>(String content)
        {
            return JsonConvert.DeserializeObject<T>(content);
        }
    }

    public class Error
    {
        [JsonProperty("code")]
        public string Code { get; set; }
        [JsonProperty("message")]
        public string Message { get; set; }
    }

    public class DeviceDetails
    {
        [JsonProperty("application")]
        public string Application { get; set; }
        [JsonProperty("version")]
        public int Version { get; set; }
        [JsonProperty("type")]
        public string Type { get; set; }
        [JsonProperty("os")]
        public string Os { get; set; }
        [JsonProperty("id")]
        public string Id { get; set; }

        public JObject ToJObject()
        {
            JObject obj = new JObject();
            obj.Add("application", Application);
            obj.Add("version", Version);
            obj.Add("type", Type);
            obj.Add("os", Os);

            // Id is optional on the wire and is left out when null, while version is always
            // written, as 0 if unset.
            if (Id != null)
            {
                obj.Add("id", Id);
            }

            return obj;
        }
    }

    class EventQueue
    {
        private Queue<Object> Queue;
        private object Lock;
        /// <summary>
        /// Scratch copy of the queue size before the latest change, used only to detect a
        /// transition; it is not a live count.
        /// </summary>
        private int Count;

        public EventQueue()
        {
            this.Lock = new Object();

            this.Queue = new Queue<Object>();
        }

        public event OnQueueMadeEmptyDelegate OnQueueMadeEmpty;

        public event OnQueueMadeNotEmptyDelegate OnQueueMadeNotEmpty;

        public bool Empty
        {
            get
            {
                return this.Queue.Count == 0;
            }
        }

        public void Enqueue(Object item)
        {
            bool madeNotEmpty;
            lock (this.Lock)
            {
                // Example: an enqueue on an empty queue gives a size of 0 before and 1 after, so
                // OnQueueMadeNotEmpty fires; an enqueue onto 3 items raises nothing.
                this.Count = this.Queue.Count;
                this.Queue.Enqueue(item);
                madeNotEmpty = this.Count == 0 && this.Queue.Count > 0;
            }

            // Handlers run after the lock is released, so other threads are not held up while they
            // run.
            if (this.OnQueueMadeNotEmpty != null && madeNotEmpty)
            {
                this.OnQueueMadeNotEmpty.Invoke();
            }
        }

        public Object Dequeue()
        {
            Object item;
            bool madeEmpty;
            lock (this.Lock)
            {
                this.Count = this.Queue.Count;
                // Queue.Dequeue throws InvalidOperationException on an empty queue; the lock is
                // still released and no event fires.
                item = this.Queue.Dequeue();
                madeEmpty = this.Count > 0 && this.Queue.Count == 0;
            }

            if (this.OnQueueMadeEmpty != null && madeEmpty)
            {
                this.OnQueueMadeEmpty.Invoke();
            }

            return item;
        }

        public void Clear()
        {
            lock (this.Lock)
            {
                this.Queue.Clear();
            }

            // Fires on every Clear, even when the queue was already empty.
            if (this.OnQueueMadeEmpty != null)
            {
                this.OnQueueMadeEmpty.Invoke();
            }
        }
    }

    public class EventReceivedEventArgs : EventArgs
    {
        public EventReceivedEventArgs(IEventResponse response)
        {
            this.Response = response;
        }
        public IEventResponse Response
        {
            get;
            set;
        }
    }

    public class ReconnectEventArgs : EventArgs
    {
        public ReconnectEventArgs(int attempt)
        {
            this.Attempt = attempt;
        }
        
        public int Attempt
        {
            get;
            set;
        }
    }

    public class ServerErrorEventArgs : EventArgs
    {
        public ServerErrorEventArgs(Object error)
        {
            this.Error = error;
        }

        public Object Error
        {
            get;
            set;
        }
    }
}
