// Stand-in for the Firebase Analytics plug-in (an outside analytics service, not rebuilt): each event is written as one log line.
using System.Globalization;
using UnityEngine;

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name, string parameterName, float parameterValue)
        {
            Debug.Log("Analytics event: " + name + " " + parameterName + "=" + parameterValue.ToString(CultureInfo.InvariantCulture));
        }
    }
}
