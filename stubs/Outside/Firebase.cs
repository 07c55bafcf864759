// Stand-in for Firebase's Unity SDK (Firebase.App, Analytics and Remote Config), which no registry
// serves here and which needs Google's servers. Analytics events are printed, one line each. A
// remote config fetch succeeds with the values of the local JSON file that the setting
// FIREBASE_REMOTE_CONFIG names (none when unset); GetValue gives the activated value, else the
// default. ContinueWithOnMainThread runs its continuation in the engine stand-in's frames.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
    public enum DependencyStatus
    {
        Available,
        UnavailableDisabled,
        UnavailableInvalid,
        UnavailableMissing,
        UnavailablePermission,
        UnavailableUpdaterequired,
        UnavailableUpdating,
        UnavailableOther
    }

    public class FirebaseApp
    {
        /// <summary>
        /// Always Available here; on Android the real check can report that Google Play services
        /// are missing or out of date.
        /// </summary>
        public static DependencyStatus CheckDependencies()
        {
            return DependencyStatus.Available;
        }

        /// <summary>
        /// Resolves at once with Available; the real call may first try to install or update Google
        /// Play services.
        /// </summary>
        public static Task<DependencyStatus> FixDependenciesAsync()
        {
            return Task.FromResult(DependencyStatus.Available);
        }
    }
}

namespace Firebase.Extensions
{
    public static class TaskExtension
    {
        public static Task ContinueWithOnMainThread(this Task task, Action<Task> continuation)
        {
            return task.ContinueWith(continuation, Engine.MainThread);
        }
    }
}

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public const string UserPropertySignUpMethod = "sign_up_method";

        /// <summary>
        /// This does nothing here, and neither does SetUserProperty; the real calls switch
        /// analytics collection on or off and set a user property.
        /// </summary>
        public static void SetAnalyticsCollectionEnabled(bool enabled)
        {
        }

        public static void SetUserProperty(string name, string property)
        {
        }

        public static void LogEvent(string name, string parameterName, string parameterValue)
        {
            Engine.Output("analytics: " + name + " " + parameterName + "=" + parameterValue);
        }
    }
}

namespace Firebase.RemoteConfig
{
    public enum LastFetchStatus
    {
        Success,
        Failure,
        Pending
    }

    public enum FetchFailureReason
    {
        Invalid,
        Throttled,
        Error
    }

    public struct ConfigValue
    {
        internal object value;

        public double DoubleValue
        {
            get { return value == null ? 0 : Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture); }
        }

        public string StringValue
        {
            get { return value == null ? string.Empty : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture); }
        }
    }

    public class ConfigInfo
    {
        public LastFetchStatus LastFetchStatus = LastFetchStatus.Pending;
        public DateTime FetchTime;
        public FetchFailureReason LastFetchFailureReason;
        public DateTime ThrottledEndTime;
    }

    public static class FirebaseRemoteConfig
    {
        /// <summary>host: the local JSON file that a fetch reads; none when null.</summary>
        public static string LocalFile = Environment.GetEnvironmentVariable("FIREBASE_REMOTE_CONFIG");

        private static Dictionary<string, object> defaults = new Dictionary<string, object>();
        private static Dictionary<string, object> fetched;
        private static Dictionary<string, object> activated = new Dictionary<string, object>();

        public static ConfigInfo Info { get; private set; } = new ConfigInfo();

        public static void SetDefaults(IDictionary<string, object> defaultsMap)
        {
            defaults = new Dictionary<string, object>(defaultsMap);
        }

        /// <summary>
        /// The file is read before this returns, so the task is already complete; the real fetch
        /// ends later over the network and can fail or be throttled.
        /// </summary>
        public static Task FetchAsync()
        {
            fetched = new Dictionary<string, object>();
            if (!string.IsNullOrEmpty(LocalFile))
            {
                using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(LocalFile)))
                    foreach (JsonProperty property in document.RootElement.EnumerateObject())
                        fetched[property.Name] = property.Value.ValueKind == JsonValueKind.Number
                            ? property.Value.GetDouble()
                            : (object)property.Value.ToString();
            }
            Info = new ConfigInfo { LastFetchStatus = LastFetchStatus.Success, FetchTime = DateTime.Now };
            return Task.CompletedTask;
        }

        public static bool ActivateFetched()
        {
            if (fetched == null)
                return false;
            activated = fetched;
            fetched = null;
            return true;
        }

        public static ConfigValue GetValue(string key)
        {
            if (activated.TryGetValue(key, out object value) || defaults.TryGetValue(key, out value))
                return new ConfigValue { value = value };
            return new ConfigValue();
        }

        internal static void Reset()
        {
            LocalFile = Environment.GetEnvironmentVariable("FIREBASE_REMOTE_CONFIG");
            defaults = new Dictionary<string, object>();
            fetched = null;
            activated = new Dictionary<string, object>();
            Info = new ConfigInfo();
        }
    }
}
