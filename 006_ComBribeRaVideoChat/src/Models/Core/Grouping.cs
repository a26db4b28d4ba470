/*
 * Provides observable lists tagged with one key, or a key and a sub key, so grouped list screens
 * can show a header per group. Each constructor stores the keys and then loads all items in one
 * AddRange call with the Add action. The keys have private setters and stay fixed after
 * construction.
 */
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Com.BribeRa.VideoChat.Models.Core
{
    public class Grouping<TKey, TItem> : ObservableRangeCollection<TItem>
    {
        public TKey Key { get; private set; }
        
        public Grouping(TKey key, IEnumerable<TItem> items)
        {
            Key = key;
            AddRange(items, NotifyCollectionChangedAction.Add);
        }
    }

    public class Grouping<TKey, TSubKey, TItem> : ObservableRangeCollection<TItem>
    {
        public TKey Key { get; private set; }
        public TSubKey SubKey { get; private set; }

        public Grouping(TKey key, TSubKey subkey, IEnumerable<TItem> items)
        {
            Key = key;
            SubKey = subkey;
            AddRange(items, NotifyCollectionChangedAction.Add);
        }
    }
}
