using System.Collections.Generic;

namespace Com.BribeRa.VideoChat.SocketServer.Core
{
    internal class EventQueue
    {
        public event OnQueueMadeEmptyDelegate OnQueueMadeEmpty;
        public event OnQueueMadeNotEmptyDelegate OnQueueMadeNotEmpty;

        private Queue<object> Queue;
        private object Lock;
        private int Count;

        public EventQueue()
        {
            this.Lock = new object();
            this.Queue = new Queue<object>();
        }

        public void Enqueue(object item)
        {
            lock (Lock)
            {
                this.Count = this.Queue.Count;
                this.Queue.Enqueue(item);
            }
            if (this.OnQueueMadeNotEmpty != null && this.Count == 0 && this.Queue.Count > 0)
            {
                this.OnQueueMadeNotEmpty();
            }
        }

        public object Dequeue()
        {
            object item;
            lock (Lock)
            {
                this.Count = this.Queue.Count;
                item = this.Queue.Dequeue();
            }
            if (OnQueueMadeEmpty != null && this.Count > 0 && this.Queue.Count == 0)
            {
                this.OnQueueMadeEmpty();
            }
            return item;
        }

        public bool Empty
        {
            get
            {
                return this.Queue.Count == 0;
            }
        }

        public void Clear()
        {
            this.Queue.Clear();
            if (OnQueueMadeEmpty != null)
            {
                this.OnQueueMadeEmpty();
            }
        }
    }
}
