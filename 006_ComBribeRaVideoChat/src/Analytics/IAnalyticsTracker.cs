/*
 * Contract for an analytics back end behind AnalyticsHelper: events, error reports, log-only
 * messages, screen names and the user id. Logger is an optional sink for debug text, and the value
 * dictionaries may be null.
 */
using System;
using System.Collections.Generic;

namespace Com.BribeRa.VideoChat.Analytics
{
  public interface IAnalyticsTracker
  {
    Action<string> Logger { get; set; }

    void Track(string identifer, Dictionary<string, string> values = null);

    void Report(string identifer, Exception e, Dictionary<string, string> values = null);

		void JustLog(string identifer, Dictionary<string, string> values = null);

    void SetScreenName(string screen, string screenClass);

    void SetUserId(string userId);
  }
}
