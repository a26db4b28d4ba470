/*
 * Implemented by request models that turn themselves into a JSON body string.
 */
namespace Com.BribeRa.VideoChat.Models.Core
{
  public interface IJsonWebServiceContent
  {
    string ToJsonContent();
  }
}
