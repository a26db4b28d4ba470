using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Com.BribeRa.VideoChat.Models.Core
{
    /// <summary>
    /// Base of the bindable models and view models: raises PropertyChanged for the named property.
    /// </summary>
    public class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
