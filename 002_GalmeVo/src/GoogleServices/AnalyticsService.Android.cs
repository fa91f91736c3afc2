/*
 * Sends analytics events to Firebase on Android. Each method fetches the Firebase instance for the
 * current activity, copies string pairs into an Android Bundle, and then logs an event or sets
 * default parameters. No state is kept between calls.
 */
using Android.OS;
using Firebase.Analytics;
using Microsoft.Maui.ApplicationModel;

namespace GalmeVo.GoogleServices;

public class AnalyticsService : IAnalyticsService
{
    public void Log(string eventName)
    {
        Firebase.Analytics.FirebaseAnalytics firebaseAnalytics = Firebase.Analytics.FirebaseAnalytics.GetInstance(Platform.CurrentActivity);

        firebaseAnalytics.LogEvent(eventName, null);
    }
    /// <summary>
    /// This overload is not declared on IAnalyticsService, so callers must hold the concrete type
    /// to pass parameters.
    /// </summary>
    public void Log(string eventName, Dictionary<string, string> Param)
    {
        Firebase.Analytics.FirebaseAnalytics firebaseAnalytics = Firebase.Analytics.FirebaseAnalytics.GetInstance(Platform.CurrentActivity);
        Bundle bundle = new Bundle();

        // A null Param throws at the foreach, while an empty one logs the event with an empty
        // bundle.
        foreach (var item in Param)
        {
            bundle.PutString(item.Key, item.Value);
        }

        firebaseAnalytics.LogEvent(eventName, bundle);
    }
    public void setDefaultEventParameters(Dictionary<string, string> Param)
    {
        Firebase.Analytics.FirebaseAnalytics firebaseAnalytics = Firebase.Analytics.FirebaseAnalytics.GetInstance(Platform.CurrentActivity);
        Bundle bundle = new Bundle();

        foreach (var item in Param)
        {
            bundle.PutString(item.Key, item.Value);
        }

        // Firebase attaches these defaults to events that are logged afterwards.
        firebaseAnalytics.SetDefaultEventParameters(bundle);
    }
    public void view_item(int VideoCatId, int UserID)
    {
        Firebase.Analytics.FirebaseAnalytics firebaseAnalytics = Firebase.Analytics.FirebaseAnalytics.GetInstance(Platform.CurrentActivity);

        Bundle bundle = new Bundle();
        bundle.PutString("View_Cat", VideoCatId.ToString());
        bundle.PutString("UserID", UserID.ToString());

        firebaseAnalytics.LogEvent("view_item", bundle);
    }
}
