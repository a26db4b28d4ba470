/*
 * Platform service that starts and stops the ringtone sound.
 */
namespace Com.BribeRa.VideoChat.Services
{
  public interface IVideoChatNotifier
  {
    void PlayRingtone();

    void StopRingtone();
  }
}
