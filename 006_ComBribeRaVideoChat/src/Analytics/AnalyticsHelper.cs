/*
 * Static entry point through which the app sends events, error reports, log-only lines, the user
 * id and screen names to whatever IAnalyticsTracker is stored in Tracker.
 * AnalyticsProvider.InitializeAnalytics normally sets Tracker. Every call is null-conditional, so
 * calls made before a tracker is set are silently dropped.
 */
using System;
using System.Collections.Generic;

namespace Com.BribeRa.VideoChat.Analytics
{
  public class AnalyticsHelper
  {
    public static IAnalyticsTracker Tracker { get; set; }

    public static void Track(string identifer, Dictionary<string, string> values = null)
    {
      Tracker?.Track(identifer, values);
    }

    public static void Report(string identifer, Exception e, Dictionary<string, string> values = null)
    {
      Tracker?.Report(identifer, e, values);
    }

    public static void JustLog(string identifer, Dictionary<string, string> values = null)
    {
      Tracker?.JustLog(identifer, values);
    }

    public static void SetUserId(string userId)
    {
      Tracker?.SetUserId(userId);
    }

    public static void SetScreenName(string screen, string screenClass)
    {
      Tracker?.SetScreenName(screen, screenClass);
    }

    /// <summary>
    /// Returns true only when a tracker is set and it has a debug Logger; returns false if either
    /// is null.
    /// </summary>
    public static bool LoggerAvailable()
    {
      return Tracker?.Logger != null;
    }
  }
}
