/*
 * Posts the member id and password as form pairs to the link-account service. On success it marks
 * the user as associated both on the current user object and in stored settings. IsLoading is
 * raised for the length of the request.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Com.BribeRa.VideoChat.Constants;
using Com.BribeRa.VideoChat.Helpers;
using Com.BribeRa.VideoChat.Models;
using Com.BribeRa.VideoChat.ViewModels;

namespace Com.BribeRa.VideoChat.Views
{
    /// <summary>
    /// Links the user's member account, which calls need.
    /// </summary>
    public class LinkAccountDialogViewModel : VideoChatWebServiceViewModel
    {
        public string MemberId { get; set; }

        public string MemberPassword { get; set; }

        /// <returns>true once the account is linked.</returns>
        public async Task<bool> LinkAccount()
        {
            IsLoading = true;
            var args = new[]
            {
                new KeyValuePair<string, string>(WebServices.PostLinkAccountMemberId, MemberId),
                new KeyValuePair<string, string>(WebServices.PostLinkAccountPassword, MemberPassword)
            };
            var response = await Post<AccountLink>(WebServices.PostLinkAccount, args, nameof(LinkAccount));
            // Cleared before the response is examined, so it is already false on every path that
            // returns.
            IsLoading = false;

            // There are three outcomes. An error is shown and gives false, a timeout gives false
            // with no message, and any other response sets both flags and gives true.
            if (response.IsError)
            {
                VideoChatApp.Error(response.Message);
            }
            else if (!response.Timeout)
            {
                VcUser.Associate = true;
                Settings.Associate = true;
                return true;
            }
            return false;
        }
    }
}
