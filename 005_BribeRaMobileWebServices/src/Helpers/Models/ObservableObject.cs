using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace BribeRa.Mobile.Helpers.Models
{
    /// <summary>
    /// Base of the bindable view models: raises PropertyChanged for the named property.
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
