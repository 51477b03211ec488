// Stands in for the framework's analytics (kairo.unity.analytics.AnalyticsTracker): nothing is sent;
// each page view is recorded in PageViews as "id:path" and printed as "analytics id:path".
using System.Collections.Generic;

namespace kairo.unity.analytics {
public static class AnalyticsTracker {
    public static readonly List<string> PageViews = new List<string>();

    public static void TrackPageView(bool packageName, string id, string[] paths) {
        string view = id + ":" + string.Join("/", paths);
        lock (PageViews) {
            PageViews.Add(view);
        }
        System.Console.WriteLine("analytics " + view);
    }
}
}
