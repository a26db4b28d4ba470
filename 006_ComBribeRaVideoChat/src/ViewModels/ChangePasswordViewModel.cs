/*
 * Holds the current and new passwords typed by the user. ChangePassword sends them to the web
 * service in a PUT request, shows any error message and returns whether the change succeeded.
 * ShowPassword and its inverse IsPassword let the view switch between masked and plain text.
 */
using Com.BribeRa.VideoChat.Models.Core;
using Com.BribeRa.VideoChat.Constants;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Com.BribeRa.VideoChat.ViewModels
{
    public class ChangePasswordViewModel : VideoChatWebServiceViewModel
    {
        private bool showPassword;
        public bool ShowPassword
        {
            get => showPassword;
            set
            {
                showPassword = value;
                OnPropertyChanged();
                // IsPassword has no field of its own, so its change is announced here whenever
                // ShowPassword changes.
                OnPropertyChanged(nameof(IsPassword));
            }
        }

        public bool IsPassword
        {
            get => !showPassword;
        }


        private string currentPassword;
        /// <summary>
        /// These setters raise no change notification; the values are only read when ChangePassword
        /// builds its request.
        /// </summary>
        public string CurrentPassword { get => currentPassword; set =>  currentPassword = value; }

        private string newPassword;
        public string NewPassword { get => newPassword; set =>  newPassword = value; }



        public ChangePasswordViewModel()
        {
        }

        public async Task<bool> ChangePassword()
        {
            IsLoading = true;
            var parameters = new[]
            {
                new System.Collections.Generic.KeyValuePair<string, string>("oldPassword", CurrentPassword),
                new System.Collections.Generic.KeyValuePair<string, string>("newPassword", NewPassword)
            };
            var response = await Put<WebServiceError>(WebServices.PutUserPassword, parameters, "ChangePassword");
            if (response.IsError)
            {
                VideoChatApp.Error(response.Message);
            }
            
            IsLoading = false;
            // Returns true when the server reported no error; IsLoading is cleared on both
            // outcomes before returning.
            return !response.IsError;
        }
    }
}
