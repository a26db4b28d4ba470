/*
 * Holds the relative name of the directory where photos are kept temporarily.
 */
namespace Com.BribeRa.VideoChat.Constants
{
  public static class PhotoPicker
  {
    public const string PhotoDirectory = "temp_photos";
  }
}
