/*
 * Which device camera is used; Front is the enum's default value, 0.
 */
namespace Com.BribeRa.VideoChat.Controls
{
  public enum CameraDirection
  {
    Front,
    Rear
  }
}
