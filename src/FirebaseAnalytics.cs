/*
 * Logs one Firebase Analytics "progress" event with a fixed "percent" parameter whenever NewEvent
 * is called.
 */
using UnityEngine;
using Firebase.Analytics;

public class FirebaseAnalytics : MonoBehaviour
{
    void Start()
    {

    }

    public void NewEvent()
    {
        Firebase.Analytics.FirebaseAnalytics.LogEvent
                    ("progress",
                    "percent",
                    0.4f);
    }
}
