/*
 * Wraps a list result from the service together with the inherited error fields. Items starts as
 * an empty collection, so callers can bind or add without a null check, even on an error result.
 */
namespace Com.BribeRa.VideoChat.Models.Core
{
    public class ListResponse<T> : WebServiceError
    {
        //--------------------------------------------------
        // Properties
        //--------------------------------------------------
        #region Properties

        public ObservableRangeCollection<T> Items { get; set; } = new ObservableRangeCollection<T>();

        #endregion Properties
    }
}
