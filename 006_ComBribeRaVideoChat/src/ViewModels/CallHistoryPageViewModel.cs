/*
 * Shows the user's call history as pages read from the local database, after refreshing that
 * database from the web service. LoadHistory resets paging, fetches the full list remotely, stores
 * it through Database, and then shows the first page by calling GetMoreHistory. LoadMoreCommand
 * reads later pages using the shared Offset and Limit until a short page sets LimitReached. Calls
 * can be deleted one at a time or all together through the web service. An entry can also start a
 * new direct video chat with the other party.
 */
using Com.BribeRa.VideoChat.Models;
using Com.BribeRa.VideoChat.Models.Core;
using Com.BribeRa.VideoChat.SocketServer.Events;
using Com.BribeRa.VideoChat.Constants;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Com.BribeRa.VideoChat.ViewModels
{
    public class CallHistoryPageViewModel : VideoChatWebServiceViewModel
    {
        private ObservableRangeCollection<CallHistory> history = new ObservableRangeCollection<CallHistory>();
        public ObservableRangeCollection<CallHistory> History
        {
            get => history;
            set
            {
                history = value;
                OnPropertyChanged();
            }
        }

        public ICommand LoadMoreCommand { get; set; }

        private bool limitReached = false;
        /// <summary>
        /// Raised on every assignment to LimitReached, including the reset to false at the start of
        /// LoadHistory, not only when the value changes.
        /// </summary>
        public event EventHandler LimitReachedSet;
        public bool LimitReached
        {
            get => limitReached;
            set
            {
                limitReached = value;
                LimitReachedSet?.Invoke(this, new EventArgs());
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Row position of the next page to read from the local database; it advances by Limit only
        /// after a full page.
        /// </summary>
        protected int Offset = 0;
        /// <summary>
        /// Page size is 50 rows on phones and 100 on every other idiom.
        /// </summary>
        protected int Limit = Device.Idiom.Equals(TargetIdiom.Phone) ? 50 : 100;




        public CallHistoryPageViewModel()
        {
            // IsLoading stays true from construction until LoadHistory finishes.
            IsLoading = true;
            LoadMoreCommand = new Command(() =>
            {
                GetMoreHistory();
            });
        }

        public async Task LoadHistory(bool showloading = true)
        {
            IsLoading = showloading;

            // Paging restarts from zero and the list is emptied before the remote fetch, so a
            // reload never appends to rows already shown.
            Offset = 0;
            LimitReached = false;
            History.Clear();

            var response = await GetList<CallHistory>(WebServices.GetCallHistory, "LoadHistory");
            if (response.IsError)
            {
                VideoChatApp.Error(response.Message);
            }
            else
            {
                // The downloaded rows are written to the local database, and the first visible
                // page is then read back from there rather than taken from the response.
                Database.SaveCallHistory(response.Items);
                GetMoreHistory();
            }

            IsLoading = false;
        }
        public virtual void GetMoreHistory()
        {
            var callhistory = Database.RetrieveCallHistory(Limit, Offset);
            History.AddRange(callhistory, System.Collections.Specialized.NotifyCollectionChangedAction.Reset);
            // A full page means more rows may remain, and a shorter page ends paging. With Limit
            // 50 and 120 stored rows, the reads return 50 (Offset becomes 50), 50 (Offset 100),
            // then 20, which sets LimitReached. With exactly 100 rows, the third read returns 0
            // and only then sets it.
            if (callhistory.Count == Limit)
            {
                Offset += Limit;
            }
            else
            {
                LimitReached = true;
            }
        }

        public async Task DeleteCall(CallHistory history)
        {
            IsLoading = true;
            var response = await Delete<WebServiceError>(string.Format(WebServices.DeleteCallHistory, history.Id), "DeleteCall");
            if (response.IsError)
            {
                VideoChatApp.Error(response.Message);
            }
            else
            {
                // The row leaves the visible list only after the server reports no error for the
                // delete.
                this.History.Remove(history);
            }
            IsLoading = false;
        }

        public async Task DeleteAllCalls()
        {
            IsLoading = true;

            var response = await Delete<WebServiceError>(WebServices.DeleteAllCallHistory, "DeleteAllCalls");
            if (response.IsError)
            {
                VideoChatApp.Error(response.Message);
                IsLoading = false;
            }
            else
            {
                // LoadHistory clears and reloads the list and resets IsLoading itself, so
                // IsLoading is cleared here only on error.
                await LoadHistory();
            }
        }

        public async Task CreateDirectVideoChat(CallHistory history)
        {
            int calleeId = 0;
            string calleeName = "";
            // The other party is the callee when the current user placed the call, and the caller
            // otherwise.
            if (history.IsCaller)
            {
                calleeId = history.CalleeId;
                calleeName = history.CalleeName;
            }
            else 
            {
                calleeId = history.CallerId;
                calleeName = history.CallerName;
            }

            // Each direct call gets a new room named with a random GUID.
            string roomName = Guid.NewGuid().ToString();

            var parameters = new[]
            {
                new System.Collections.Generic.KeyValuePair<string, string>("ownerId", VideoChatApp.VcUser.Id.ToString()),
                new System.Collections.Generic.KeyValuePair<string, string>("name", roomName),
                new System.Collections.Generic.KeyValuePair<string, string>("type", history.CallType)
            };

            var response = await Post<VideoChatRoom>(WebServices.PostRoom, parameters, "CreateDirectVideoChat");
            if (response.IsError)
            {
                VideoChatApp.Error(response.Message);
            }
            else
            {
                // The socket event carries the callee id and the created room, and the local video
                // chat starts only after the room was created without error.
                VideoChatApp.SocketServer.Emit("send", new DirectCallEvent(calleeId, response).ToJObject());
                ((VideoChatApp)Application.Current).StartVideoChatNew(response, true, calleeName);
            }
        }
    }
}
