/*
 * A thread-safe FIFO of received items that raises an event when an enqueue turns an empty queue
 * non-empty, and another when a dequeue or a clear leaves it empty. A consumer subscribes to the
 * not-empty event to start draining.
 */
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
            bool madeNotEmpty;
            lock (Lock)
            {
                // The size is taken before the change, so enqueueing onto 0 items raises the event
                // and enqueueing onto 1 item does not.
                this.Count = this.Queue.Count;
                this.Queue.Enqueue(item);
                madeNotEmpty = this.Count == 0 && this.Queue.Count > 0;
            }
            // Handlers run after the lock is released, so other threads are not held up while they
            // run.
            if (this.OnQueueMadeNotEmpty != null && madeNotEmpty)
            {
                this.OnQueueMadeNotEmpty();
            }
        }

        public object Dequeue()
        {
            object item;
            bool madeEmpty;
            lock (Lock)
            {
                this.Count = this.Queue.Count;
                // Throws InvalidOperationException when the queue is empty.
                item = this.Queue.Dequeue();
                madeEmpty = this.Count > 0 && this.Queue.Count == 0;
            }
            if (OnQueueMadeEmpty != null && madeEmpty)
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
            lock (Lock)
            {
                this.Queue.Clear();
            }
            // Raised on every clear, even when the queue was already empty.
            if (OnQueueMadeEmpty != null)
            {
                this.OnQueueMadeEmpty();
            }
        }
    }
}
