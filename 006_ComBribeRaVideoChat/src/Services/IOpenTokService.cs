/*
 * Video session service: CreateSession takes a session id and token and returns success
 * asynchronously; Disconnect takes a room id.
 */
using System.Threading.Tasks;

namespace Com.BribeRa.VideoChat.Services
{
  public interface IOpenTokService
  {
    Task<bool> CreateSession(string sessionId, string token);

    void MixAudio();

    void Disconnect(string roomId);
  }
}
