using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace BribeRa.Mobile.Helpers.Collections
{
    /// <summary>
    /// Observable collection that list responses fill in one step.
    /// </summary>
    public class ObservableRangeCollection<T> : ObservableCollection<T>
    {
        public ObservableRangeCollection()
        {
        }

        public ObservableRangeCollection(IEnumerable<T> collection) : base(collection)
        {
        }
    }
}
