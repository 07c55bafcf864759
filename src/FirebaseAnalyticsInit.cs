/*
 * Turns on Firebase Analytics for this app once the Firebase dependencies are usable. Start checks
 * them first; if they are not available it asks Firebase to fix them and checks again when that
 * task ends. Analytics is set up only when the check reports Available, so a failed fix leaves
 * collection untouched and only logs when debug is set.
 */
using UnityEngine;
using Firebase;
using Firebase.Analytics;

public class FirebaseAnalyticsInit : MonoBehaviour
{
    public bool debug = false;

    private DependencyStatus dependencyStatus = DependencyStatus.UnavailableOther;

    void Start()
    {
        dependencyStatus = FirebaseApp.CheckDependencies();
        // Any status other than Available, such as a missing or outdated dependency, goes through
        // the async fix path.
        if (dependencyStatus != DependencyStatus.Available)
        {
            FirebaseApp.FixDependenciesAsync().ContinueWith(task =>
            {
                dependencyStatus = FirebaseApp.CheckDependencies();
                if (dependencyStatus == DependencyStatus.Available)
                {
                    InitializeFirebase();
                }
                else if(debug)
                    Debug.LogError("Could not resolve all Firebase dependencies: " + dependencyStatus);
            });
        }
        else
        {
            InitializeFirebase();
        }
    }

    void InitializeFirebase()
    {
        if (debug) Debug.Log("Enabling data collection.");
        // Collection is enabled before the user property is set, so the property is recorded with
        // collection already on.
        FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);

        if (debug) Debug.Log("Set user properties.");
        FirebaseAnalytics.SetUserProperty(
          FirebaseAnalytics.UserPropertySignUpMethod,
          "Google");
    }
}
