/*
 * Makes sure the app holds both camera and microphone permissions through Xamarin.Essentials,
 * asking the user when either is missing; the callback overload runs its action on success and
 * otherwise reports an error.
 */
using System.Threading.Tasks;
using Xamarin.Essentials;
using Com.BribeRa.VideoChat.Resources;

namespace Com.BribeRa.VideoChat.Permissions
{
    public static class PermissionUtil
    {
        public static async Task<bool> CheckVideoPermission()
        {
            var cameraStatus = await Xamarin.Essentials.Permissions.CheckStatusAsync<Xamarin.Essentials.Permissions.Camera>();
            var microphoneStatus = await Xamarin.Essentials.Permissions.CheckStatusAsync<Xamarin.Essentials.Permissions.Microphone>();

            // If either permission is missing, both are requested again, and the result is true
            // only when both requests end Granted.
            if (cameraStatus != PermissionStatus.Granted || microphoneStatus != PermissionStatus.Granted)
            {
                var cameraResult = await Xamarin.Essentials.Permissions.RequestAsync<Xamarin.Essentials.Permissions.Camera>();
                var resultmicrophone = await Xamarin.Essentials.Permissions.RequestAsync<Xamarin.Essentials.Permissions.Microphone>();

                return cameraResult == PermissionStatus.Granted && resultmicrophone == PermissionStatus.Granted;
            }

            // Both were already granted, so no prompt is shown.
            return true;
        }


        public static async Task CheckVideoPermission(System.Action actionIfPermissionIsGranted)
        {
            var result =  await CheckVideoPermission();
            if (result)
            {
                actionIfPermissionIsGranted();
            }
            else
            {
                // Reached when either permission is denied, and the action is not run.
                VideoChatApp.Error(AppResources.PermissionsError);
            }
        }
    }
}
