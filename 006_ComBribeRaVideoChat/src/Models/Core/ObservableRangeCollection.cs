/*
 * Lets a caller add many items to an ObservableCollection with one change notice for the whole
 * batch instead of one notice per item. AddRange copies the input into a list and appends each
 * item straight to the inner Items list, so no per-item event fires. It then raises the Count and
 * indexer property notices, followed by a single Add or Reset collection notice.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Com.BribeRa.VideoChat.Models.Core
{
    /// <summary>
    /// Observable collection that adds many items with one change notice: Add names the new items,
    /// Reset tells the list to read the whole collection again.
    /// </summary>
    public class ObservableRangeCollection<T> : ObservableCollection<T>
    {
        public ObservableRangeCollection()
        {
        }

        public ObservableRangeCollection(IEnumerable<T> collection) : base(collection)
        {
        }

        /// <summary>
        /// A Reset notice carries no items or index. Any other notificationMode value sends an Add
        /// notice listing the added items and their start index.
        /// </summary>
        public void AddRange(IEnumerable<T> collection, NotifyCollectionChangedAction notificationMode = NotifyCollectionChangedAction.Add)
        {
            // Throws if a CollectionChanged handler tries to change the collection while a notice
            // is still being raised.
            CheckReentrancy();
            // The start index is read before anything is added. With 3 items already present and 2
            // added, the Add notice reports the new items at index 3.
            var startIndex = Count;
            // Copying the input first means it is enumerated only once, and the same list is both
            // appended and reported.
            var added = new List<T>(collection);
            foreach (var item in added)
            {
                Items.Add(item);
            }
            // Empty input adds nothing and returns before raising any notice.
            if (added.Count == 0)
            {
                return;
            }

            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            if (notificationMode == NotifyCollectionChangedAction.Reset)
            {
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
            else
            {
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, added, startIndex));
            }
        }
    }
}
