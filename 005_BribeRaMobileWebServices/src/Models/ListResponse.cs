using BribeRa.Mobile.Helpers.Collections;

namespace BribeRa.Mobile.WebServices.Models
{
	/// <summary>
	/// Response that contains one or many items.
	/// </summary>
    public class ListResponse<T> : WebServiceError 
    {
		/// <summary>
		/// The items that are in the response.
		/// </summary>
        public ObservableRangeCollection<T> Items { get; set; } = new ObservableRangeCollection<T>();
    }
}
