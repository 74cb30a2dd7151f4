/*
 * Sends one analytics event per call: a viewed event carries LayoutManager's active id and
 * duration, a shared event only its share id.
 */
using System.Collections.Generic;
using UnityEngine.Analytics;

/// <summary>
/// Sends usage events with the item they concern, read from LayoutManager.
/// </summary>
public static class AnalyticsManager {
    public enum AnalyticEvent { ContentViewed, ContentShared }

    public static void LogEvent(AnalyticEvent analyticEvent) {
        Dictionary<string, object> data = new Dictionary<string, object>();
        if (analyticEvent == AnalyticEvent.ContentViewed) {
            data["id"] = LayoutManager.ActiveID;
            data["duration"] = LayoutManager.ActiveDuration;
        }
        else {
            data["id"] = LayoutManager.ShareID;
        }
        // The enum value's name becomes the event name, such as "ContentShared".
        Analytics.CustomEvent(analyticEvent.ToString(), data);
    }
}
