/*
 * String values for the three video quality levels.
 */
namespace Com.BribeRa.VideoChat.Constants
{
  public static class VideoQuality
  {
    public const string High = "high";

    public const string Medium = "medium";

    public const string Low = "low";
  }
}
