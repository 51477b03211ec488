// Stands in for the framework's sharing (kairo.unity.util.SNSShareUtil): nothing is posted; each
// share is recorded in Shared (text and URL), printed on one line as "share text URL", and its
// callback runs at once, as when sharing returns.
using System;
using System.Collections.Generic;

namespace kairo.unity.util {
public static class SNSShareUtil {
    public static readonly List<string[]> Shared = new List<string[]>();

    public static void ShareScreenshot(string text, string url, Action onFinish) {
        Shared.Add(new string[] { text, url });
        System.Console.WriteLine("share " + text.Replace('\n', ' ') + " " + url);
        onFinish();
    }
}
}
