/*
 * Implements IAnalyticsTracker on App Center. Track sends an analytics event, Report sends a
 * handled error through Crashes, and SetScreenName sends an event named "Screen". JustLog and
 * SetUserId only write to the debug Logger. Whenever Logger is set, each method also echoes its
 * identifier and every key:value pair to it.
 */
using System;
using System.Collections.Generic;
using Com.BribeRa.VideoChat.Constants;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace Com.BribeRa.VideoChat.Analytics
{
  class AnalyticsTrackerAppCenter : IAnalyticsTracker
  {
    public Action<string> Logger { get; set; }

    public void Report(string identifer, Exception e, Dictionary<string, string> values = null)
    {
			if (Logger != null)
			{
				Logger(identifer);
				// e must not be null when Logger is set, because its Message and StackTrace are
				// read here; the prefixes are joined to them with no separator.
				Logger("ExceptionMessage" + e.Message);
				Logger("StackTrace" + e.StackTrace);
				logDictionary(values);
			}
			Crashes.TrackError(e, values);
		}

    /// <summary>
    /// screenClass goes only to the debug log; the event carries just the screen name, under the
    /// key "Name".
    /// </summary>
    public void SetScreenName(string screen, string screenClass)
    {
      Logger?.Invoke("screen: " + screen + "-" + screenClass);

      // This tracks a 'page view' but also allows you to specify the name of the screen/page or section
      Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Screen", new Dictionary<string, string> { { "Name", screen } });
    }

    /// <summary>
    /// The user id is only written to the debug log and is never sent to App Center.
    /// </summary>
    public void SetUserId(string userId)
    {
      Logger?.Invoke("UserId: " + userId);
    }

    public void Track(string identifer, Dictionary<string, string> values = null)
    {
			if (Logger != null)
			{
				Logger(identifer);
				logDictionary(values);
			}
			Microsoft.AppCenter.Analytics.Analytics.TrackEvent(identifer, values);
		}

		public void JustLog(string identifer, Dictionary<string, string> values = null)
		{
			if (Logger != null)
			{
				Logger(identifer);
				logDictionary(values);
			}
		}

		/// <summary>
		/// Writes one "key:value" line per entry; a null dictionary writes nothing.
		/// </summary>
		void logDictionary(Dictionary<string, string> values)
		{
			if (values != null)
			{
				foreach (KeyValuePair<string, string> item in values)
				{
					Logger?.Invoke(item.Key + ":" + item.Value);
				}
			}
		}
	}

}
