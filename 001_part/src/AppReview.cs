/*
 * Asks once for a store review by opening the Android store page for the app id. A saved
 * preference flag blocks every later request.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using Random = UnityEngine.Random;

public class AppReview : MonoBehaviour
{
    public const string iOSAppId = "YOUR_IOS_APP_ID";
    public const string AndroidAppId = "YOUR_ANDROID_APP_ID";

    public static bool AlreadyRequested {
        get {
            return UserPreferences.GetBool("app_review_requested");
        }
        set {
            UserPreferences.SetBool("app_review_requested", value);
        }
    }

    public static void RequestInAppIfNeeded() {
        if (AlreadyRequested)
            return;

        // The flag is saved before the page opens, so a failed or cancelled open still counts as
        // the one request.
        AlreadyRequested = true;
        OpenStoreUrl();
    }

    private static void OpenStoreUrl() {
        Application.OpenURL("market://details?id=" + AndroidAppId);
    }
}
