/*
 * Creates the App Center tracker, attaches the optional debug logger and installs the tracker as
 * AnalyticsHelper.Tracker, then returns it. It must run before AnalyticsHelper calls have any
 * effect.
 */
using System;

namespace Com.BribeRa.VideoChat.Analytics
{
  public class AnalyticsProvider
  {

    public static IAnalyticsTracker InitializeAnalytics(Action<string> debugLogger = null)
    {
      AnalyticsTrackerAppCenter analytics = new AnalyticsTrackerAppCenter();
      analytics.Logger = debugLogger;

      AnalyticsHelper.Tracker = analytics;

      return analytics;
    }
  }
}
