/*
 * Drives the app's profile screens through the text screen and checks both what the screen shows
 * and what the stub server returns. Each test starts with OpenProfile, which signs a fresh user up
 * on the server, starts the app on new app data, logs in, waits for the tabs and taps through
 * Settings to the profile editor. Server checks log in again with POST /session and the password
 * "secret1", which Backend.SignUp uses by default, then read fields off the returned User object.
 */
using System;
using System.IO;
using System.Net.Http;
using SkiaSharp;
using Xamarin.Forms.TextScreen;
using Xunit;

namespace Tests.App
{
    public class ProfileTests
    {
        /// <summary>
        /// Returns the new username so tests can log in to the server again. Each WaitFor holds the
        /// next tap until that screen's text is rendered.
        /// </summary>
        private static string OpenProfile()
        {
            var name = AppScreen.NewName("ivy");
            Backend.SignUp(name);
            AppScreen.Start(AppScreen.NewAppData());
            AppScreen.LogIn(name);
            Screen.WaitFor("tabs: *Contacts*");
            AppScreen.Do("tap Settings");
            AppScreen.Do("tap ic_edit_black_24dp");
            Screen.WaitFor("== Profile ==");
            return name;
        }

        [Fact]
        public void TheSavedProfileIsKeptByTheServerAndShownInTheSettingsHeader()
        {
            var name = OpenProfile();
            // Labels are typed as shown. The server keys are the same names with the first letter
            // lowered, so "LinkedIn" is read back as "linkedIn" in the assert below.
            var fields = new[] { ("Name", "Ivy Stone"), ("Phone", "555-0101"), ("Company", "Acme"), ("Role", "Engineer"), ("Website", "https://ivy.example"), ("Facebook", "ivystone"), ("Twitter", "ivys"), ("LinkedIn", "ivy-stone") };
            foreach (var (field, value) in fields)
            {
                AppScreen.Do($"type {field} {value}");
            }
            AppScreen.Do("tap Save");
            // Back is pressed only after the Save button is gone from the toolbar.
            Screen.WaitGone("toolbar: [Save]");
            AppScreen.Do("back");

            Assert.Contains("Ivy Stone", Screen.WaitFor("== Settings =="));
            var user = Backend.Call(HttpMethod.Post, "/session", null, ("username", name), ("password", "secret1"))["User"];
            foreach (var (field, value) in fields)
            {
                // For example, "Company" becomes "company", and that key must hold "Acme".
                Assert.Equal(value, (string)user[char.ToLowerInvariant(field[0]) + field.Substring(1)]);
            }
        }

        [Fact]
        public void APickedAndCroppedPhotoBecomesTheProfilePicture()
        {
            // This fresh app-data path is used only as a folder for the test photo. VC_PHOTOS
            // points at it before OpenProfile starts the app.
            var photos = AppScreen.NewAppData();
            Directory.CreateDirectory(photos);
            // A blank 64x48 bitmap is encoded as PNG, which gives the picker a real image file
            // named beach.png.
            using (var bitmap = new SKBitmap(64, 48))
            using (var image = SKImage.FromBitmap(bitmap))
            using (var png = image.Encode(SKEncodedImageFormat.Png, 100))
            {
                File.WriteAllBytes(Path.Combine(photos, "beach.png"), png.ToArray());
            }
            Environment.SetEnvironmentVariable("VC_PHOTOS", photos);
            var name = OpenProfile();

            AppScreen.Do("tap ic_add_white_24dp");
            AppScreen.Do("tap Choose a picture");
            Screen.WaitFor("== Crop image ==");
            AppScreen.Do("tap Save");

            // The test waits until a URL on the server's port under /files/ is shown. It then
            // checks that this is exactly the profileImageUrl the server stored, in brackets.
            var screen = Screen.WaitFor(new Uri(Backend.Url).Port + "/files/");
            var url = (string)Backend.Call(HttpMethod.Post, "/session", null, ("username", name), ("password", "secret1"))["User"]["profileImageUrl"];
            Assert.Contains("[" + url + "]", screen);
        }

        [Fact]
        public void AWrongCurrentPasswordShowsTheServersMessageAndARightOneChangesIt()
        {
            var name = OpenProfile();
            AppScreen.Do("tap Change password");
            // The wrong current password must be rejected with the server's message. After OK,
            // only the current password is typed again, and the new and confirm fields still hold
            // secret22 for the second Save.
            AppScreen.Do("type CurrentPassword wrong1");
            AppScreen.Do("type NewPassword secret22");
            AppScreen.Do("type ConfirmNewPassword secret22");
            AppScreen.Do("tap Save");
            Screen.WaitFor("The current password is incorrect");
            AppScreen.Do("tap OK");
            AppScreen.Do("type CurrentPassword secret1");
            AppScreen.Do("tap Save");

            Assert.Contains("== Profile ==", Screen.WaitFor("Your password was changed"));
            // A token from logging in with secret22 shows the server took the new password.
            Assert.NotNull(Backend.Call(HttpMethod.Post, "/session", null, ("username", name), ("password", "secret22"))["token"]);
        }
    }
}
