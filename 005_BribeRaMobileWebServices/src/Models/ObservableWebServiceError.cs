/*
 * Adds property-change notification to the error model so bindable subclasses can raise
 * PropertyChanged from their setters through SetProperty.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace BribeRa.Mobile.WebServices.Models
{
	public class ObservableWebServiceError : WebServiceError, INotifyPropertyChanged
	{
		protected bool SetProperty<T>(ref T backingStore, T value,
			[CallerMemberName] string propertyName = "",
			System.Action onChanged = null)
		{
			// Equal values return false with no callback or event, so reassigning a property to
			// its current value notifies nothing.
			if (EqualityComparer<T>.Default.Equals(backingStore, value))
			{
				return false;
			}

			backingStore = value;
			// The callback runs before PropertyChanged fires.
			onChanged?.Invoke();
			OnPropertyChanged(propertyName);
			return true;
		}
			
        #region INotifyPropertyChanged implementation
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
	}
}
