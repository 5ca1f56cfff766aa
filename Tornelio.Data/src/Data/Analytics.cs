/*
 * Keeps two analytics identifiers in the app's global Android shared preferences and forwards
 * event tracking to the App Center analytics SDK. The identifier getters fall back to fixed
 * placeholder strings when no value is stored, and the setters write and commit at once. A timed
 * event is sent as two separate App Center events with the same name, one carrying a "Started" UTC
 * timestamp and one an "Ended" one, so any duration has to be worked out from the pair where the
 * events are read. Initialize returns true, and the activity lifecycle hooks and Reset have empty
 * bodies.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Microsoft.AppCenter;

namespace Tornelio.Data
{
    public class Analytics
    {
        public static String AppId
        {
            get
            {
                return ((AndroidUserSettings)Tornelio.Shared.UserSettings.Settings).Global.GetString(
                "analyticsappid", "YOUR_ANALYTICS_APP_ID");
            }
            set
            {
                // Commit writes synchronously, so the new value can be read as soon as the setter
                // returns. The cast assumes the shared settings object is the Android
                // implementation and throws InvalidCastException otherwise.
                ISharedPreferencesEditor editor = ((AndroidUserSettings)Tornelio.Shared.UserSettings.Settings).Global.Edit();
                editor.PutString("analyticsappid", value);
                editor.Commit();
            }
        }
        public static String PerformanceReportingId
        {
            get
            {
                return ((AndroidUserSettings)Tornelio.Shared.UserSettings.Settings).Global.GetString(
                "performanceReportingId", "YOUR_PERFORMANCE_REPORTING_ID");
            }
            set
            {
                ISharedPreferencesEditor editor = ((AndroidUserSettings)Tornelio.Shared.UserSettings.Settings).Global.Edit();
                editor.PutString("performanceReportingId", value);
                editor.Commit();
            }
        }
        public static Boolean Initialized { get; private set; }
        static Activity QueuedActivity { get; set; }

        static Analytics()
        {
        }

        public static bool Initialize()
        {
            return true;
        }

        public static void QueueStartActivityForInitialization(Activity activity)
        {
        }

        public static void OnStartActivity(Activity activity)
        {
        }

        public static void OnStopActivity(Activity activity)
        {
        }

        /// <summary>
        /// Runs the action and discards any exception it throws, so the caller gets no sign of
        /// failure.
        /// </summary>
        static void ExceptionSafe(Action action)
        {
            try
            {
                action();
            }
            catch (Exception)
            {
                return;
            }
        }

        public static void TrackEvent(String eventText)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent(eventText);
        }

        public static void TrackTimedEvent(String eventText)
        {
            Dictionary<string, string> properties = new Dictionary<string, string>();
            // DateTime.ToString uses the current culture's format, so the stamp's text depends on
            // the device locale.
            properties.Add("Started", DateTime.UtcNow.ToString());
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent(eventText, properties);
        }

        public static void EndTimedEvent(String eventText)
        {
            Dictionary<string, string> properties = new Dictionary<string, string>();
            properties.Add("Ended", DateTime.UtcNow.ToString());
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent(eventText, properties);
        }

        public static void Reset()
        {
        }
    }
}
