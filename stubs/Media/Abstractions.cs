// Stand-in for Xam.Plugin.Media's abstractions (not served): the media service, its photo options and the photo file it returns.
using System.Threading.Tasks;

namespace Plugin.Media.Abstractions
{
    /// <summary>
    /// Only the photo members the app calls; FolderMedia implements them here.
    /// </summary>
    public interface IMedia
    {
        bool IsPickPhotoSupported { get; }

        bool IsTakePhotoSupported { get; }

        Task<bool> Initialize();

        Task<MediaFile> PickPhotoAsync();

        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
    }

    public enum PhotoSize
    {
        Full,
        Medium
    }

    public class StoreCameraMediaOptions
    {
        public string Directory { get; set; }

        public bool SaveToAlbum { get; set; }

        public bool AllowCropping { get; set; }

        public PhotoSize PhotoSize { get; set; }

        public int CompressionQuality { get; set; }
    }

    public class MediaFile
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }
}
