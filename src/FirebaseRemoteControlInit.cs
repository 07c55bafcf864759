/*
 * Loads Remote Config values for the game and tells listeners when fresh values are live. Start
 * checks the Firebase dependencies, trying an async fix if needed, and only then runs
 * InitializeFirebase followed by FetchData; defaults must be registered before the fetch so keys
 * have a value if the fetch fails. FetchComplete logs how the task ended, then decides by the
 * Remote Config fetch info, not the task state, whether to activate the new values and raise
 * FetchCompleteSuccess.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Firebase;
using Firebase.Extensions;
using Firebase.RemoteConfig;
using UnityEngine;

public class FirebaseRemoteControlInit : MonoBehaviour
{
    public bool debug = false;

    /// <summary>
    /// Raised only after a fetch whose last status is Success, once its values have been activated.
    /// </summary>
    public event Action FetchCompleteSuccess;

    private DependencyStatus dependencyStatus = DependencyStatus.UnavailableOther;

    void Start()
    {
        dependencyStatus = FirebaseApp.CheckDependencies();
        if (dependencyStatus != DependencyStatus.Available)
        {
            FirebaseApp.FixDependenciesAsync().ContinueWith(task =>
            {
                dependencyStatus = FirebaseApp.CheckDependencies();
                if (dependencyStatus == DependencyStatus.Available)
                {
                    // Defaults are set before fetching, so "ad_frequency" reads 50 until a
                    // successful fetch is activated.
                    InitializeFirebase();
                    FetchData();
                }
                else if (debug)
                    Debug.LogError(
                      "Could not resolve all Firebase dependencies: " + dependencyStatus);
            });
        }
        else
        {
            InitializeFirebase();
            FetchData();
        }
    }

    void FetchData()
    {
        // Values fetched here are not used until ActivateFetched is called after a successful
        // fetch; the result is handled on the main thread.
        Task fetchTask = FirebaseRemoteConfig.FetchAsync();
        fetchTask.ContinueWithOnMainThread(FetchComplete);
    }

    /// <summary>
    /// The three task checks only feed debug logs; a cancelled or faulted task still falls through
    /// to the fetch info below.
    /// </summary>
    void FetchComplete(Task fetchTask)
    {
        if (fetchTask.IsCanceled)
        {
            if (debug)
                Debug.Log("Fetch canceled.");
        }
        else if (fetchTask.IsFaulted)
        {
            if (debug)
                Debug.Log("Fetch encountered an error.");
        }
        else if (fetchTask.IsCompleted)
        {
            if (debug)
                Debug.Log("Fetch completed successfully!");
        }

        var info = FirebaseRemoteConfig.Info;
        // A status not matched here falls through with no action, and the defaults or previously
        // activated values stay in use.
        switch (info.LastFetchStatus)
        {
            case LastFetchStatus.Success:
                FirebaseRemoteConfig.ActivateFetched();
                if (debug)
                    Debug.Log(String.Format("Remote data loaded and ready (last fetch time {0}).",
                                            info.FetchTime));
                // Subscribers are notified once the fetched values are live.
                if (FetchCompleteSuccess != null) FetchCompleteSuccess();
                break;
            case LastFetchStatus.Failure:
                // Only Error and Throttled are logged; any other failure reason is ignored
                // silently.
                switch (info.LastFetchFailureReason)
                {
                    case FetchFailureReason.Error:
                        if (debug)
                            Debug.Log("Fetch failed for unknown reason");
                        break;
                    case FetchFailureReason.Throttled:
                        if (debug)
                            Debug.Log("Fetch throttled until " + info.ThrottledEndTime);
                        break;
                }
                break;
            case LastFetchStatus.Pending:
                if (debug)
                    Debug.Log("Latest Fetch call still pending.");
                break;
        }
    }

    /// <summary>
    /// Registers the local fallback values; here a single key, "ad_frequency", with value 50.
    /// </summary>
    void InitializeFirebase()
    {
        System.Collections.Generic.Dictionary<string, object> defaults =
          new System.Collections.Generic.Dictionary<string, object>();
        defaults.Add("ad_frequency", 50);

        FirebaseRemoteConfig.SetDefaults(defaults);
    }
}
