/*
 * Requests a password reset for the entered address, shows either the server's error or a
 * confirmation message, and returns whether the request succeeded, with IsLoading set for the
 * duration of the call.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Com.BribeRa.VideoChat.Models;
using Com.BribeRa.VideoChat.Models.Core;
using Com.BribeRa.VideoChat.Resources;
using Com.BribeRa.VideoChat.Constants;

namespace Com.BribeRa.VideoChat.ViewModels
{
    public class ResetPasswordPageViewModel : VideoChatWebServiceViewModel
    {
        public string Email { get; set; }

        public ResetPasswordPageViewModel()
        {
        }

        public async Task<bool> SendPassword()
        {
            IsLoading = true;

            var pairs = new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("username", Email)
            };

            var error = await Post<WebServiceError>(WebServices.PostResetPassword, pairs, nameof(SendPassword));

            if (error.IsError)
            {
                VideoChatApp.Error(error.Message);
            }
            else
            {
                VideoChatApp.Message(AppResources.PasswordSent);
            }

            IsLoading = false;

            // Returns true only when the response carries no error, matching which message was
            // shown.
            return !error.IsError;
        }
    }
}
