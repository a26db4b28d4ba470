// Stand-in for Xam.Plugin.Media (not served): no camera or gallery here, so picking or taking a photo copies the newest image of the folder that the environment variable VC_PHOTOS names (none there: cancelled); size and quality are kept as given, not applied.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new FolderMedia();
    }

    class FolderMedia : IMedia
    {
        static readonly string[] imageExtensions = { ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".webp" };

        public bool IsPickPhotoSupported => true;

        public bool IsTakePhotoSupported => true;

        public Task<bool> Initialize() => Task.FromResult(true);

        public Task<MediaFile> PickPhotoAsync() => Task.FromResult(copyNewestPhoto(""));

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => Task.FromResult(copyNewestPhoto(options.Directory ?? ""));

        /// <summary>
        /// Copies the newest image of VC_PHOTOS into the media folder, so that the app may move or delete its copy.
        /// </summary>
        static MediaFile copyNewestPhoto(string directory)
        {
            var photos = Environment.GetEnvironmentVariable("VC_PHOTOS");
            if (string.IsNullOrEmpty(photos) || !Directory.Exists(photos))
                return null;

            var newest = new DirectoryInfo(photos).GetFiles()
                .Where(f => imageExtensions.Contains(f.Extension.ToLowerInvariant()))
                .OrderByDescending(f => f.LastWriteTimeUtc)
                .FirstOrDefault();
            if (newest == null)
                return null;

            var folder = Path.Combine(Path.GetTempPath(), "Plugin.Media", directory);
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, "IMG_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + newest.Extension);
            newest.CopyTo(path, true);
            return new MediaFile(path);
        }
    }
}
