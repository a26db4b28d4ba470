/*
 * Posts the bound username, password and email to the sign-up endpoint, shows any server error and
 * reports success as a boolean, with IsLoading set for the duration of the call.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Com.BribeRa.VideoChat.Models;
using Com.BribeRa.VideoChat.Constants;


namespace Com.BribeRa.VideoChat.ViewModels
{
    public class NewUserSignUpPageViewModel : VideoChatWebServiceViewModel
    {
        public string ChatHashFromUrl { get; set; }

        public string Username { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }

        public NewUserSignUpPageViewModel()
        {
        }

        public async Task<bool> SignUpNewUser()
        {
            IsLoading = true;

            var pairs = new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("username", Username),
                new KeyValuePair<string, string>("password", Password),
                new KeyValuePair<string, string>("email", Email)
            };

            var user = await Post<VideoChatUser>(WebServices.PostSignUp, pairs, nameof(SignUpNewUser));

            if (user.IsError)
            {
                VideoChatApp.Error(user.Message);
            }

            IsLoading = false;

            // The result is the inverse of the error flag, so the caller gets true only when the
            // sign-up succeeded.
            return !user.IsError;
        }
    }
}
