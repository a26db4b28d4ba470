/*
 * Platform service that reports the device's current culture for localization.
 */
using System.Globalization;

namespace Com.BribeRa.VideoChat.Services
{
  public interface ILocalizeService
  {
    CultureInfo GetCurrentCultureInfo();
  }
}
