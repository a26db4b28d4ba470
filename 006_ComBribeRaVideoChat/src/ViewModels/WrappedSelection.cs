using Com.BribeRa.VideoChat.Models.Core;

namespace Com.BribeRa.VideoChat.ViewModels
{
    /// <summary>
    /// An item of a list in which the user ticks items; IsSelected notifies its check box.
    /// </summary>
    public class WrappedSelection<T> : ObservableObject
    {
        private bool isSelected;

        public T Item { get; set; }

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                isSelected = value;
                OnPropertyChanged();
            }
        }
    }
}
