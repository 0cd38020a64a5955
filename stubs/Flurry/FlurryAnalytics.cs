// Stand-in for Prime31's Flurry analytics plug-in (no analytics service here): records each call in Log and prints it.
using System.Collections.Generic;
using System.Linq;

namespace Prime31
{
    public static class FlurryAnalytics
    {
        public static readonly List<string> Log = new List<string>();

        static void Record(string line) { Log.Add(line); UnityEngine.Debug.Log("[Flurry] " + line); }

        public static void startSession(string apiKey, bool enableCrashReporting) => Record("startSession");

        public static void logEvent(string eventName, bool isTimed) => Record("logEvent " + eventName);

        public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed) =>
            Record("logEvent " + eventName + " {" + string.Join(", ", (parameters ?? new Dictionary<string, string>()).Select(p => p.Key + "=" + p.Value)) + "}");
    }
}
